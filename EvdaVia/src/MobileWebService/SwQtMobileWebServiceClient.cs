/*
 * Calls the remote mobile web service over HTTPS with WCF, exposing each service operation as an
 * awaitable method. Every public method packs its operation name and arguments into an
 * AsyncState<T> and hands it to ExecuteMethod, which starts the call through the private
 * MobileWebServiceChannel and waits until the completion callback fills in a result or an
 * exception and pulses the state's lock. That AsyncState object is the only state shared between
 * the calling side and the callback thread, guarded by its Lock. GetProjectGraph also links each
 * tree node to its parent once the reply arrives.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace EvdaVia.MobileWebService
{
    public class SwQtMobileWebServiceClient : System.ServiceModel.ClientBase<IStudioMobileWebService>
    {
        private static BasicHttpBinding CreateBinding()
        {
            // Transport security means the endpoint must be HTTPS; message size and buffer limits
            // are lifted to int.MaxValue, opening and closing may take up to one minute, and
            // sending or receiving up to ten.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                OpenTimeout = new System.TimeSpan(0, 1, 0),
                CloseTimeout = new System.TimeSpan(0, 1, 0),
                ReceiveTimeout = new System.TimeSpan(0, 10, 0),
                SendTimeout = new System.TimeSpan(0, 10, 0)
            };
            return binding;
        }

        /// <summary>
        /// One channel per client instance, created in the constructor and used by every call.
        /// </summary>
        private MobileWebServiceChannel Channel { get; }

        public static SwQtMobileWebServiceClient CreateServiceClient(string serviceAddressAndPort)
        {
            // The argument becomes the host part of the address, so it may carry a port as
            // "host:port"; the fixed service path is appended after it.
            return new SwQtMobileWebServiceClient(CreateBinding(), new System.ServiceModel.EndpointAddress($"https://{serviceAddressAndPort}/AldenorStudio/MobileWebService"));
        }

        public static SwQtMobileWebServiceClient CreateServiceClient(string serviceAddress, int port)
        {
            // For example ("srv", 8443) becomes "srv:8443" before the path is added.
            return CreateServiceClient($"{serviceAddress}:{port}");
        }

        /// <summary>
        /// Private, so instances are built only through CreateServiceClient.
        /// </summary>
        private SwQtMobileWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress endpointAddress) :
                base(binding, endpointAddress)
        {
            Channel = new MobileWebServiceChannel(this);
        }

        private async Task<T> ExecuteMethod<T>(AsyncState<T> asyncState)
        {
            // The IAsyncResult returned here is not kept; completion is signalled only through the
            // callback stored on asyncState.
            Channel.BeginMethod(asyncState);
            // A thread-pool thread blocks on the monitor so the awaiting caller itself is not
            // blocked.
            await Task.Run(() =>
            {
                lock (asyncState.Lock)
                {
                    // Looping on IsCompleted covers a callback that finishes before this wait
                    // starts and any wake-up before completion is recorded.
                    while (!asyncState.IsCompleted)
                        System.Threading.Monitor.Wait(asyncState.Lock);
                }
            });

            // Errors recorded by the callback, such as a service fault or a failed EndInvoke, are
            // rethrown to the awaiting caller here.
            if (asyncState.Exception != null)
            {
                throw asyncState.Exception;
            }

            // Result stays default(T) on failure, but that case has already thrown above.
            return asyncState.Result;
        }

        // Mobile User Web Services
        public async Task<SwQtMobileGlobalLoginResponse> GlobalLogin(string strEmailAddress, string strPassword, string deviceId, string devicePushId)
        {
            // nameof ties the operation name to this method's name, so each wrapper must keep the
            // same name as the service operation it calls, and its argument array must follow that
            // operation's parameter order.
            return await ExecuteMethod(new AsyncState<SwQtMobileGlobalLoginResponse>(nameof(GlobalLogin), new object[] { strEmailAddress, strPassword, deviceId, devicePushId }, Channel));
        }

        public async Task<SwQtMobileServiceResult> LocalLogin(int intCustomerAccountNumber, string emailAddress, string password, string deviceId, string devicePushId)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileServiceResult>(nameof(LocalLogin), new object[] { intCustomerAccountNumber, emailAddress, password, deviceId, devicePushId }, Channel));
        }

        // Mobile License Web Services
        public async Task<SwQtMobileLoginLicenseResponse> GlobalLicenseLogin(int intCustomerAccountNumber, string strEmailAddress, string strPassword, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileLoginLicenseResponse>(nameof(GlobalLicenseLogin), new object[] { intCustomerAccountNumber, strEmailAddress, strPassword, licenseInfo, deviceInfo }, Channel));
        }

        public async Task<SwQtMobileLicenseInformation> VerifyLicense(int intCustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileLicenseInformation>(nameof(VerifyLicense), new object[] { intCustomerAccountNumber, intUserId, licenseInfo, deviceInfo }, Channel));
        }

        public async Task<SwQtMobileLicenseInformation> RegisterLicense(int intCustomerAccountNumber, SwQtMobileLicenseRequest licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileLicenseInformation>(nameof(RegisterLicense), new object[] { intCustomerAccountNumber, licenseInfo, deviceInfo }, Channel));
        }

        public async Task<SwQtMobileLicenseInformation> UpdateLicense(int intCustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileLicenseInformation>(nameof(UpdateLicense), new object[] { intCustomerAccountNumber, intUserId, licenseInfo, deviceInfo }, Channel));
        }

        public async Task<SwQtMobileLicenseInformation> GiveBackLicense(int intCustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileLicenseInformation>(nameof(GiveBackLicense), new object[] { intCustomerAccountNumber, intUserId, licenseInfo, deviceInfo }, Channel));
        }

        // Employee Group Web Services
        public async Task<SwQtEmployeeGroupListContract> GetEmployeeGroups(int customerAccountNumber, int userId)
        {
            return await ExecuteMethod(new AsyncState<SwQtEmployeeGroupListContract>(nameof(GetEmployeeGroups), new object[] { customerAccountNumber, userId }, Channel));
        }

        // File Management Web Services
        public async Task<string> LogMobileError(string strErrorId, System.DateTime dt, string strDeviceInfo, string strErrorMessage, string strDebugLog, string strExtraData, string strParseMethod)
        {
            return await ExecuteMethod(new AsyncState<string>(nameof(LogMobileError), new object[] { strErrorId, dt, strDeviceInfo, strErrorMessage, strDebugLog, strExtraData, strParseMethod }, Channel));
        }

        public async Task<SwQtFileData> GetFile(int customerAccountNumber, int intFileId)
        {
            return await ExecuteMethod(new AsyncState<SwQtFileData>(nameof(GetFile), new object[] { customerAccountNumber, intFileId }, Channel));
        }

        public async Task<SwQtFileListContract> GetFileList(int customerAccountNumber, int userId, int projectId, int nodeId)
        {
            return await ExecuteMethod(new AsyncState<SwQtFileListContract>(nameof(GetFileList), new object[] { customerAccountNumber, userId, projectId, nodeId }, Channel));
        }

        public async Task<SwQtProjectListContract> GetProjectList(int customerAccountNumber, int userId)
        {
            return await ExecuteMethod(new AsyncState<SwQtProjectListContract>(nameof(GetProjectList), new object[] { customerAccountNumber, userId }, Channel));
        }

        public async Task<SwQtProjectGraphContract> GetProjectGraph(int customerAccountNumber, int userId, int projectId)
        {
            // Parent links are set locally for both trees before the graph is returned, so callers
            // can walk upward from any node.
            var graph = await ExecuteMethod(new AsyncState<SwQtProjectGraphContract>(nameof(GetProjectGraph), new object[] { customerAccountNumber, userId, projectId }, Channel));
            BuildParentChildRelationship(graph.ProjectTreeRoot);
            BuildParentChildRelationship(graph.NetworkTreeRoot);
            return graph;
        }

        /// <summary>
        /// Walks the tree depth-first, pointing every child at its parent; recursion depth equals
        /// tree depth, and a null root is left alone.
        /// </summary>
        private static void BuildParentChildRelationship(SwQtProjectGraphNodeContract parent)
        {
            if (parent != null)
            {
                foreach (var child in parent.Children)
                {
                    child.Parent = parent;
                    BuildParentChildRelationship(child);
                }
            }
        }

        // Mobile API Web Services
        public async Task<SwQtMobileServiceResult> GetDataTableFromSql(string authKey, int userId, string sql, int customerAccountNumber)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileServiceResult>(nameof(GetDataTableFromSql), new object[] { authKey, userId, sql, customerAccountNumber }, Channel));
        }

        // TruePoint Form Integration
        // **** For the User
        public async Task<SwQtMobileServiceResult> ExecuteTzView(int intCustomerAccountNumber, int intUserId, string strViewName, DynamicObjects.SwQtDynamicDataVariable ddvViewParams)
        {
            return await ExecuteMethod(new AsyncState<SwQtMobileServiceResult>(nameof(ExecuteTzView), new object[] { intCustomerAccountNumber, intUserId, strViewName, ddvViewParams }, Channel));
        }

        public async Task<SwQtTzMobileFormResponse> GetTzForm(int intCustomerAccountNumber, int intUserId, string strFormName)
        {
            return await ExecuteMethod(new AsyncState<SwQtTzMobileFormResponse>(nameof(GetTzForm), new object[] { intCustomerAccountNumber, intUserId, strFormName }, Channel));
        }

        public async Task<string> GetServiceVersion()
        {
            // The operation takes no parameters, so EndInvoke later gets an empty output array as
            // well.
            return await ExecuteMethod(new AsyncState<string>(nameof(GetServiceVersion), new object[] { }, Channel));
        }

        /// <summary>
        /// Used to asynchronously make calls to the web service.
        /// </summary>
        private class AsyncState
        {
            /// <summary>
            /// Captures everything the channel needs to start and finish one call; the same object
            /// travels as the IAsyncResult's AsyncState.
            /// </summary>
            public AsyncState(string methodName, object[] args, MobileWebServiceChannel channel)
            {
                MethodName = methodName;
                Args = args;
                Channel = channel;
            }

            /// <summary>
            /// Gets the web service method name.
            /// </summary>
            public string MethodName { get; }

            /// <summary>
            /// Gets the arguments passed to the web service method.
            /// </summary>
            public object[] Args { get; }

            /// <summary>
            /// Gets the service channel.
            /// </summary>
            protected MobileWebServiceChannel Channel { get; }

            /// <summary>
            /// Gets or sets an error that occurred while invoking the method.
            /// </summary>
            public System.Exception Exception { get; protected set; }

            /// <summary>
            /// Gets or sets the lock object.
            /// </summary>
            public object Lock { get; } = new object();

            /// <summary>
            /// Gets or sets whether the call has completed; the waiter checks it, so a callback that
            /// pulses before the wait begins is not missed.
            /// </summary>
            public bool IsCompleted { get; protected set; }

            /// <summary>
            /// Completes the async method call.
            /// </summary>
            /// <param name="asyncResult">The async result.</param>
            public virtual void AsyncCallback(System.IAsyncResult asyncResult)
            {
                // Runs on the thread that completes the WCF call; holding Lock while setting
                // IsCompleted and pulsing keeps the waiter in ExecuteMethod from missing the
                // signal.
                lock (Lock)
                {
                    try
                    {
                        // This base version discards any return value and only records success or
                        // failure.
                        Channel.EndMethod(asyncResult);
                    }
                    catch (System.Exception ex)
                    {
                        // The exception is stored instead of thrown because it must reach the
                        // awaiting caller, not the callback thread.
                        Exception = ex;
                    }
                    IsCompleted = true;
                    System.Threading.Monitor.Pulse(Lock);
                }
            }
        }

        /// <summary>
        /// Used to asynchronously make calls to the web service.
        /// </summary>
        /// <typeparam name="T">The result type.</typeparam>
        private class AsyncState<T> : AsyncState
        {
            /// <summary>
            /// Every public call uses this subclass, and BeginMethod passes state.AsyncCallback, so
            /// virtual dispatch runs the override below, which also keeps the typed result.
            /// </summary>
            public AsyncState(string methodName, object[] args, MobileWebServiceChannel channel)
                : base(methodName, args, channel) { }

            /// <summary>
            /// Gets or sets the async method call result.
            /// </summary>
            public T Result { get; private set; }

            /// <summary>
            /// Completes the async method call.
            /// </summary>
            /// <param name="asyncResult">The async result.</param>
            public override void AsyncCallback(System.IAsyncResult asyncResult)
            {
                lock (Lock)
                {
                    try
                    {
                        // EndMethod<T> casts the returned object to T, so a reply of another type
                        // ends up in Exception as an InvalidCastException.
                        Result = Channel.EndMethod<T>(asyncResult);
                    }
                    catch (System.Exception ex)
                    {
                        Exception = ex;
                    }
                    IsCompleted = true;
                    // Pulse wakes the single thread waiting in ExecuteMethod for this state.
                    System.Threading.Monitor.Pulse(Lock);
                }
            }
        }

        /// <summary>
        /// Used to provide asynchronously support in Mono.
        /// </summary>
        private class MobileWebServiceChannel : ChannelBase<IStudioMobileWebService>
        {
            /// <summary>
            /// Wraps the client so operations can be invoked by name through ChannelBase's
            /// BeginInvoke and EndInvoke.
            /// </summary>
            public MobileWebServiceChannel(SwQtMobileWebServiceClient client) : base(client) { }

            public System.IAsyncResult BeginMethod(AsyncState state)
            {
                // The state object is passed as the call's async state, which is how both
                // EndMethod overloads find the operation name and argument count again.
                return BeginInvoke(state.MethodName, state.Args, state.AsyncCallback, state);
            }

            public void EndMethod(System.IAsyncResult asyncResult)
            {
                AsyncState state = (AsyncState)asyncResult.AsyncState;
                // EndInvoke needs an array sized to the operation's arguments to receive out
                // values; it is created fresh here and then dropped.
                EndInvoke(state.MethodName, new object[state.Args.Length], asyncResult);
            }

            public T EndMethod<T>(System.IAsyncResult asyncResult)
            {
                AsyncState<T> state = (AsyncState<T>)asyncResult.AsyncState;
                return (T)EndInvoke(state.MethodName, new object[state.Args.Length], asyncResult);
            }
        }
    }
}
