using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

// Stand-in for Xamarin.Forms' Android platform services (IPlatformServices): runtime platform
// Android, work for the main thread goes to the main-thread queue, plain font sizes, a light theme,
// a ticker that ticks for animations, and URIs are printed instead of opened. Also the stand-in for
// the platform's system resources (ISystemResourcesProvider), which has none.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The platform services Xamarin.Forms calls.
    /// </summary>
    public sealed class PlatformServices : IPlatformServices, ISystemResourcesProvider
    {
        /// <summary>
        /// Only the main thread may touch the screen.
        /// </summary>
        public bool IsInvokeRequired => !MainThreadContext.IsMainThread;

        /// <summary>
        /// The platform this stand-in plays.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The phone's theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Queues the action for the main thread.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            MainThreadContext.Enqueue(action);
        }

        /// <summary>
        /// The ticker that drives animations.
        /// </summary>
        public Ticker CreateTicker()
        {
            return new ConsoleTicker();
        }

        /// <summary>
        /// The loaded assemblies, where Xamarin.Forms looks for registrations.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>
        /// Android's font sizes, in plain numbers.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// No named platform colours here.
        /// </summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// A fixed size for any view that is measured.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(100, 40));
        }

        /// <summary>
        /// Prints the URI the phone would open.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            ConsolePlatform.Log($"[open uri] {uri}");
        }

        /// <summary>
        /// Prints that the app asked to quit.
        /// </summary>
        public void QuitApplication()
        {
            ConsolePlatform.Log("[quit] the app asked to quit");
        }

        /// <summary>
        /// Not used by the app.
        /// </summary>
        public string GetHash(string input)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not used by the app.
        /// </summary>
        public string GetMD5Hash(string input)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not used by the app.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not used by the app.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not used by the app.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No system styles on this platform.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }

        /// <summary>
        /// Ticks about 60 times a second while animations run, on the main thread.
        /// </summary>
        sealed class ConsoleTicker : Ticker
        {
            Timer _timer;
            int _tickQueued;

            protected override void EnableTimer()
            {
                _timer?.Dispose();
                _timer = new Timer(_ => Tick(), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }

            void Tick()
            {
                // One tick at a time in the queue, however slowly the main thread pumps.
                if (Interlocked.Exchange(ref _tickQueued, 1) == 0)
                {
                    MainThreadContext.Enqueue(() =>
                    {
                        _tickQueued = 0;
                        SendSignals();
                    });
                }
            }
        }
    }
}
