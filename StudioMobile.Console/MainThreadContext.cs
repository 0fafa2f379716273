using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

// Stand-in for the phone's main (UI) thread: the queue of work posted to it, by
// Device.BeginInvokeOnMainThread and by awaits through its SynchronizationContext, which the thread
// playing the main thread pumps; and what keeps the app busy: async void methods still running and
// HTTP requests of the app's web service client still in flight.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The main-thread queue and its SynchronizationContext.
    /// </summary>
    public sealed class MainThreadContext : SynchronizationContext
    {
        static readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();
        static readonly AutoResetEvent WorkPosted = new AutoResetEvent(false);
        static Thread _owner;
        static int _asyncOperations;
        static int _httpRequests;

        internal static readonly MainThreadContext Instance = new MainThreadContext();

        /// <summary>
        /// True on the thread that plays the main thread (the last one that pumped or ran a command).
        /// </summary>
        public static bool IsMainThread => Thread.CurrentThread == _owner;

        /// <summary>
        /// Async void methods started on the main thread and not finished yet.
        /// </summary>
        public static int AsyncOperations => Volatile.Read(ref _asyncOperations);

        /// <summary>
        /// HTTP requests sent and not answered yet.
        /// </summary>
        public static int HttpRequestsInFlight => Volatile.Read(ref _httpRequests);

        /// <summary>
        /// Makes the calling thread the main thread and installs this context on it.
        /// </summary>
        internal static void Enter()
        {
            _owner = Thread.CurrentThread;
            SetSynchronizationContext(Instance);
        }

        internal static void Enqueue(Action action)
        {
            Queue.Enqueue(action);
            WorkPosted.Set();
        }

        /// <summary>
        /// Forgets the async operations of an app that is replaced by a new one.
        /// </summary>
        internal static void ForgetAsyncOperations()
        {
            Volatile.Write(ref _asyncOperations, 0);
        }

        /// <summary>
        /// Runs the queued work on the calling thread; returns whether there was any.
        /// </summary>
        internal static bool RunQueued(Action<Exception> report)
        {
            bool blnRan = false;
            while (Queue.TryDequeue(out Action action))
            {
                blnRan = true;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    report(ex);
                }
            }
            return blnRan;
        }

        internal static void WaitForWork(int intMilliseconds)
        {
            WorkPosted.WaitOne(intMilliseconds);
        }

        internal static void CountHttpRequests()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpRequestCounter());
        }

        /// <summary>
        /// Queues the callback for the main thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            Enqueue(() => d(state));
        }

        /// <summary>
        /// There is one main thread, so one context.
        /// </summary>
        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// An async void method started.
        /// </summary>
        public override void OperationStarted()
        {
            Interlocked.Increment(ref _asyncOperations);
        }

        /// <summary>
        /// An async void method finished.
        /// </summary>
        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _asyncOperations);
        }

        /// <summary>
        /// Counts HttpClient's requests through its diagnostic events (the WCF client uses HttpClient).
        /// </summary>
        sealed class HttpRequestCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref _httpRequests);
                }
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref _httpRequests);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
