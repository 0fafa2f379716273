using System;
using System.ServiceModel;
using EvdaVia.DynamicObjects;

namespace EvdaVia.MobileWebService
{
    /// <summary>
    /// The studio mobile web service interface
    /// The methods here correspond to the web service methods, see that for more details
    /// </summary>
    [ServiceContract]
    public interface IStudioMobileWebService
    {

        #region Database Calls

        /// <summary>
        /// WCF exposes this Begin/End pair as one operation named GetDataTableFromSql, dropping the
        /// "Begin" prefix from the wire name. The last two parameters must stay AsyncCallback and
        /// object, in that order, or the asynchronous pattern is rejected when the contract loads.
        /// Neither of them is sent. The caller gets asyncState back through
        /// IAsyncResult.AsyncState. Parameter names become message element names, so renaming
        /// authKey, userId, sql or customerAccountNumber breaks existing clients even though the
        /// code still compiles.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetDataTableFromSql(string authKey, int userId, string sql, int customerAccountNumber, AsyncCallback callback, object asyncState);

        /// <summary>
        /// End methods carry no OperationContract, and WCF finds this one by matching its name to
        /// BeginGetDataTableFromSql. Renaming either half on its own makes the contract fail to
        /// load, because the Begin method is left without a matching End. The client receives this
        /// return type as the operation's reply, not the IAsyncResult. It must take only the
        /// IAsyncResult as input.
        /// </summary>
        SwQtMobileServiceResult EndGetDataTableFromSql(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the get service information.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetServiceVersion(AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the get service version.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>System.String.</returns>
        string EndGetServiceVersion(IAsyncResult asyncResult);


        /// <summary>
        /// Begins the global login.
        /// </summary>
        /// <param name="strEmailAddress">The string email address.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="devicePushId"></param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGlobalLogin(string strEmailAddress, string strPassword, string deviceId, string devicePushId, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the global login.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtMobileGlobalLoginResponse.</returns>
        SwQtMobileGlobalLoginResponse EndGlobalLogin(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the local login.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="password">The password.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="devicePushId">The device push id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginLocalLogin(int customerAccountNumber, string emailAddress, string password, string deviceId, string devicePushId, 
            AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the local login.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtMobileServiceResult.</returns>
        SwQtMobileServiceResult EndLocalLogin(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the global license login.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="password">The password.</param>
        /// <param name="licenseInfo">The license information.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGlobalLicenseLogin(int customerAccountNumber, string emailAddress, string password, SwQtMobileLicenseInformation licenseInfo,
            SwQtMobileDeviceInfo deviceInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the global license login.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtMobileLoginLicenseResponse.</returns>
        SwQtMobileLoginLicenseResponse EndGlobalLicenseLogin(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the register license.
        /// </summary>
        /// <param name="CustomerAccountNumber">The customer account number.</param>
        /// <param name="licenseRequest">The license request.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginRegisterLicense(int CustomerAccountNumber, SwQtMobileLicenseRequest licenseRequest,
            SwQtMobileDeviceInfo deviceInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the register license.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtMobileLicenseInformation.</returns>
        SwQtMobileLicenseInformation EndRegisterLicense(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the verify license, this is used in subsequent communications after the device has registered the license
        /// </summary>
        /// <param name="CustomerAccountNumber">The customer account number.</param>
        /// <param name="intUserId">The integer user identifier.</param>
        /// <param name="licenseInfo">The license information.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginVerifyLicense(int CustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, 
            SwQtMobileDeviceInfo deviceInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the verify license.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtMobileLicenseInformation.</returns>
        SwQtMobileLicenseInformation EndVerifyLicense(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the update license.
        /// </summary>
        /// <param name="CustomerAccountNumber">The customer account number.</param>
        /// <param name="intUserId">The integer user identifier.</param>
        /// <param name="licenseInfo">The license information.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdateLicense(int CustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, 
            SwQtMobileDeviceInfo deviceInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the update license.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtMobileLicenseInformation.</returns>
        SwQtMobileLicenseInformation EndUpdateLicense(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the give back license.
        /// </summary>
        /// <param name="CustomerAccountNumber">The customer account number.</param>
        /// <param name="intUserId">The integer user identifier.</param>
        /// <param name="licenseInfo">The license information.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGiveBackLicense(int CustomerAccountNumber, int intUserId, 
            SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the give back license.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtMobileLicenseInformation.</returns>
        SwQtMobileLicenseInformation EndGiveBackLicense(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the get employee groups.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetEmployeeGroups(int customerAccountNumber, int userId, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the get employee groups.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtEmployeeGroupListContract.</returns>
        SwQtEmployeeGroupListContract EndGetEmployeeGroups(IAsyncResult asyncResult);

        /// <summary>
        /// The names and order of these seven values define the request message for LogMobileError.
        /// A new value therefore goes before the callback and state pair, and existing values keep
        /// their names so deployed clients still match. The string result comes back through
        /// EndLogMobileError below. The dt value crosses the wire as a DateTime, so its Kind
        /// travels with it.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginLogMobileError(string strErrorId, DateTime dt, string strDeviceInfo, string strErrorMessage,
            string strDebugLog, string strExtraData, string strParseMethod, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the log mobile error.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>System.String.</returns>
        string EndLogMobileError(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the get file.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="intFileId">The integer file identifier.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetFile(int customerAccountNumber, int intFileId,
            AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the get file.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtFileData.</returns>
        SwQtFileData EndGetFile(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the get project list.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetProjectList(int customerAccountNumber, int userId, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the get project list.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtProjectListContract.</returns>
        SwQtProjectListContract EndGetProjectList(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the get project graph.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetProjectGraph(int customerAccountNumber, int userId, int projectId, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the get project graph.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtProjectGraphContract.</returns>
        SwQtProjectGraphContract EndGetProjectGraph(IAsyncResult asyncResult);

        /// <summary>
        /// Begins the get file list.
        /// </summary>
        /// <param name="customerAccountNumber">The customer account number.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>IAsyncResult.</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetFileList(
            int customerAccountNumber, int userId, int projectId, int nodeId,
            AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends the get file list.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>SwQtFileListContract.</returns>
        SwQtFileListContract EndGetFileList(IAsyncResult asyncResult);


        #endregion

        #region Taskzilla Calls

        /// <summary>
        /// This pairs with EndExecuteTzView further down rather than the method after it. WCF
        /// matches Begin and End by name, so their position in the interface does not matter.
        /// Clients see the operation as ExecuteTzView, with SwQtMobileServiceResult as its reply.
        /// ddvViewParams must be serializable by the service's serializer, or the call fails at
        /// runtime.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteTzView(int intCustomerAccountNumber, int intUserId,
            string strFormName, SwQtDynamicDataVariable ddvViewParams,
            AsyncCallback callback, object asyncState);

        /// <summary>
        /// This pairs with EndGetTzForm below. Unlike GetTzForm on IStudioTzWebFormService, this
        /// version also takes a user id and puts the account number first. The two contracts are
        /// separate, so changing one does not change the other.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetTzForm(int intCustomerAccountNumber, int intUserId,
            string strFormName,
            AsyncCallback callback, object asyncState);

        /// <summary>
        /// This has no OperationContract, and its SwQtTzMobileFormResponse is the reply to the
        /// GetTzForm operation started above. Keep its name in step with BeginGetTzForm so WCF can
        /// pair them.
        /// </summary>
        SwQtTzMobileFormResponse EndGetTzForm(IAsyncResult asyncResult);

        /// <summary>
        /// This completes BeginExecuteTzView. If the name drifts from that Begin method, loading
        /// the contract fails.
        /// </summary>
        SwQtMobileServiceResult EndExecuteTzView(IAsyncResult asyncResult);


        #endregion


    }
}
