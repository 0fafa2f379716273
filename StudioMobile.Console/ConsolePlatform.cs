using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin;
using PushNotification.Plugin.Abstractions;
using StudioMobile.Helpers;
using StudioMobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

// Stand-in for the phone as the app's host: sets up the platform for Xamarin.Forms and the app,
// starts the real App, pumps the main thread until the app is idle, puts the screen as text and
// runs the user's commands (tap, type, pick, toggle, answer, back, tab, push).
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The stand-in platform's entry points, for the console program and for tests.
    /// </summary>
    public static class ConsolePlatform
    {
        static readonly List<string> StepLog = new List<string>();
        static string _strDataFolder;
        static bool _blnInitialized;

        /// <summary>
        /// The device database stand-in.
        /// </summary>
        public static SQLiteStandIn Database { get; } = new SQLiteStandIn();

        /// <summary>
        /// The device functions stand-in (overlay state, device id).
        /// </summary>
        public static PhoneFunctionsStandIn Phone { get; } = new PhoneFunctionsStandIn();

        /// <summary>
        /// The longest a pump waits for the app to become idle.
        /// </summary>
        public static TimeSpan PumpTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// How long nothing may happen before the app counts as idle.
        /// </summary>
        public static TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Exceptions thrown on the main thread (on a phone the app would crash).
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>
        /// Every line the device printed: dialer, files and URIs opened, overlay, camera, errors.
        /// </summary>
        public static List<string> DeviceLog { get; } = new List<string>();

        /// <summary>
        /// The app's data folder: set here, else the STUDIOMOBILE_DATA environment variable, else
        /// StudioMobile under the user's local data folder. Setting it closes the open database.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                string strEnvironment = Environment.GetEnvironmentVariable("STUDIOMOBILE_DATA");
                return _strDataFolder ?? (string.IsNullOrEmpty(strEnvironment) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StudioMobile") : strEnvironment);
            }
            set
            {
                _strDataFolder = value;
                Database.Close();
            }
        }

        /// <summary>
        /// Sets up the platform once: platform services, idiom, the app's platform interfaces, the
        /// dialogs and the HTTP count. Makes the calling thread the main thread.
        /// </summary>
        public static void Init()
        {
            MainThreadContext.Enter();
            if (_blnInitialized)
            {
                return;
            }
            PlatformServices services = new PlatformServices();
            Device.PlatformServices = services;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(services);
            DependencyService.RegisterSingleton<IDispatcherProvider>(new DispatcherStandIn());
            DependencyService.RegisterSingleton<ISQLite>(Database);
            DependencyService.RegisterSingleton<IPhoneFunctions>(Phone);
            DependencyService.RegisterSingleton<IFileSystem>(new FileSystemStandIn());
            DependencyService.RegisterSingleton<IAppPermissions>(new AppPermissionsStandIn());
            RendererStandIn.SubscribeToDialogs();
            MainThreadContext.CountHttpRequests();
            _blnInitialized = true;
        }

        /// <summary>
        /// Creates a new App, shows its main page, starts it, registers its push listener, pumps and
        /// returns what was printed and the screen.
        /// </summary>
        public static string StartApp()
        {
            Init();
            MainThreadContext.ForgetAsyncOperations();
            if (Phone.IsLoadingOverlayOn())
            {
                Phone.HideProgressOverlay();
            }
            App app = new App();
            RendererStandIn.Attach(app);
            app.SendStart();
            CrossPushNotification.Initialize(new CrossPushNotificationListener());
            CrossPushNotification.Register(DeviceType.Android);
            Pump();
            return TakeStepLog() + Screen();
        }

        /// <summary>
        /// Runs queued main-thread work on the calling thread until the app is idle: nothing queued,
        /// no HTTP request in flight, no async void method running (unless a dialog waits for an
        /// answer), and then nothing new for the quiet period. False when the timeout came first.
        /// </summary>
        public static bool Pump(TimeSpan? timeout = null)
        {
            MainThreadContext.Enter();
            Stopwatch overall = Stopwatch.StartNew();
            Stopwatch quiet = Stopwatch.StartNew();
            while (overall.Elapsed < (timeout ?? PumpTimeout))
            {
                if (MainThreadContext.RunQueued(ReportError))
                {
                    RendererStandIn.Enable(Application.Current?.MainPage);
                    quiet.Restart();
                    continue;
                }
                bool blnBusy = MainThreadContext.HttpRequestsInFlight > 0 || (MainThreadContext.AsyncOperations > 0 && !RendererStandIn.HasDialog);
                if (blnBusy)
                {
                    quiet.Restart();
                }
                else if (quiet.Elapsed >= QuietPeriod)
                {
                    return true;
                }
                MainThreadContext.WaitForWork(10);
            }
            Log($"[timeout] the app was still busy after {(timeout ?? PumpTimeout).TotalSeconds} s");
            return false;
        }

        /// <summary>
        /// Runs queued main-thread work until the condition holds; false when the timeout came first.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            MainThreadContext.Enter();
            Stopwatch overall = Stopwatch.StartNew();
            while (!condition())
            {
                if (overall.Elapsed >= timeout)
                {
                    return false;
                }
                if (!MainThreadContext.RunQueued(ReportError))
                {
                    MainThreadContext.WaitForWork(10);
                }
                RendererStandIn.Enable(Application.Current?.MainPage);
            }
            return true;
        }

        /// <summary>
        /// The current screen as text, one element a line.
        /// </summary>
        public static string Screen()
        {
            return ScreenText.Render(Phone.Overlay);
        }

        /// <summary>
        /// Runs one command, pumps, and returns what was printed and the screen; or a one-line error.
        /// </summary>
        public static string Execute(string command)
        {
            Init();
            string[] parts = command.Trim().Split(' ', 2);
            string strRest = parts.Length > 1 ? parts[1].Trim() : "";
            string strError;
            try
            {
                strError = Run(parts[0].ToLowerInvariant(), strRest);
            }
            catch (Exception ex)
            {
                ReportError(ex);
                strError = null;
            }
            if (strError != null)
            {
                return $"[error] {strError}\n";
            }
            Pump();
            return TakeStepLog() + Screen();
        }

        /// <summary>
        /// Prints a line of what the device did (kept in DeviceLog and shown with the next screen).
        /// </summary>
        public static void Log(string strLine)
        {
            lock (StepLog)
            {
                DeviceLog.Add(strLine);
                StepLog.Add(strLine);
            }
        }

        static void ReportError(Exception ex)
        {
            Errors.Add(ex);
            Log($"[error] the app threw {ex.GetType().Name}: {ex.Message}");
        }

        static string TakeStepLog()
        {
            lock (StepLog)
            {
                string strText = string.Concat(StepLog.Select(l => l + "\n"));
                StepLog.Clear();
                return strText;
            }
        }

        #region Commands

        static string Run(string strVerb, string strRest)
        {
            bool blnNeedsScreen = new[] { "tap", "type", "pick", "toggle", "tab" }.Contains(strVerb);
            if (blnNeedsScreen && RendererStandIn.HasDialog)
            {
                return "a dialog is open: answer it first (answer BUTTON) or press back";
            }
            List<Shown> shown = ScreenText.Collect(ScreenText.CurrentPage(out MultiPage<Page> tabs) ?? new ContentPage());
            switch (strVerb)
            {
                case "quit":
                    return null;
                case "tap":
                    Shown target = Find(shown, s => s.Kind != "section", strRest);
                    return target == null ? $"nothing shown called '{strRest}'" : Tap(target);
                case "type":
                    Shown field = FindByPrefix(shown, "entry", strRest, out string strText);
                    if (field == null)
                    {
                        return $"no entry for '{strRest}'";
                    }
                    // As Android's input filter does, text beyond MaxLength is not taken.
                    InputView input = (InputView)field.Element;
                    strText = strText.Length > input.MaxLength ? strText.Substring(0, input.MaxLength) : strText;
                    input.SetValue(field.Element is Entry ? Entry.TextProperty : Editor.TextProperty, strText);
                    return null;
                case "pick":
                    Shown pickerShown = FindByPrefix(shown, "picker", strRest, out string strItem);
                    Picker picker = pickerShown?.Element as Picker;
                    int intIndex = picker == null ? -1 : IndexOf(picker.Items, strItem);
                    if (intIndex < 0)
                    {
                        return picker == null ? $"no picker for '{strRest}'" : $"no item '{strItem}' in the picker";
                    }
                    picker.SelectedIndex = intIndex;
                    return null;
                case "toggle":
                    Shown toggle = Find(shown, s => s.Kind == "switch", strRest);
                    if (toggle == null)
                    {
                        return $"no switch '{strRest}'";
                    }
                    ((Switch)toggle.Element).IsToggled = !((Switch)toggle.Element).IsToggled;
                    return null;
                case "answer":
                    return RendererStandIn.Answer(strRest) ? null : $"no open dialog with the button '{strRest}'";
                case "back":
                    if (!RendererStandIn.CancelTopDialog() && Application.Current?.MainPage?.SendBackButtonPressed() != true)
                    {
                        Log("[back] nothing handled the back button: Android would close the app (it keeps running here)");
                    }
                    return null;
                case "tab":
                    Page page = tabs?.Children.FirstOrDefault(p => p.Title == strRest);
                    if (page == null)
                    {
                        return $"no tab '{strRest}'";
                    }
                    tabs.CurrentPage = page;
                    return null;
                case "push":
                    JObject values;
                    try
                    {
                        values = JObject.Parse(strRest);
                    }
                    catch (Newtonsoft.Json.JsonException ex)
                    {
                        return $"not a JSON object: {ex.Message}";
                    }
                    // The push service hands messages over on a worker thread.
                    Task.Run(() => CrossPushNotification.Deliver(values, DeviceType.Android)).GetAwaiter().GetResult();
                    return null;
                default:
                    return $"unknown command '{strVerb}' (tap, type, pick, toggle, answer, back, tab, push, quit)";
            }
        }

        /// <summary>
        /// Fires what a finger on the element would: a button's click, the nearest tap gesture up
        /// to its cell, else the cell's row tap through its table or list.
        /// </summary>
        static string Tap(Shown target)
        {
            for (Element element = target.Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is Button button)
                {
                    if (!button.IsEnabled)
                    {
                        return $"the button '{button.Text}' is disabled";
                    }
                    ((IButtonController)button).SendClicked();
                    return null;
                }
                TapGestureRecognizer gesture = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (gesture != null)
                {
                    gesture.SendTapped((View)element);
                    return null;
                }
                if (element == target.Cell)
                {
                    break;
                }
            }
            if (target.Owner is ListView list)
            {
                ((IListViewController)list).NotifyRowTapped(list.TemplatedItems.Cast<Cell>().ToList().IndexOf(target.Cell), target.Cell);
                return null;
            }
            if (target.Owner is TableView table)
            {
                ((ITableViewController)table).Model.RowSelected(target.Cell);
                return null;
            }
            return $"'{target.Text ?? target.Name}' does not react to taps";
        }

        /// <summary>
        /// The first shown element whose text, x:Name or caption is the given text (exact case first).
        /// </summary>
        static Shown Find(List<Shown> shown, Func<Shown, bool> filter, string strText)
        {
            foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                Shown found = shown.Where(filter).FirstOrDefault(s => Names(s).Any(n => string.Equals(n, strText, comparison)));
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The element of that kind named by the longest x:Name or caption that starts the line; the
        /// rest of the line is the value.
        /// </summary>
        static Shown FindByPrefix(List<Shown> shown, string strKind, string strLine, out string strValue)
        {
            Shown best = null;
            string strBestName = null;
            foreach (Shown s in shown.Where(s => s.Kind == strKind))
            {
                foreach (string strName in Names(s))
                {
                    bool blnMatches = strLine.Equals(strName, StringComparison.OrdinalIgnoreCase) || strLine.StartsWith(strName + " ", StringComparison.OrdinalIgnoreCase);
                    if (blnMatches && (strBestName == null || strName.Length > strBestName.Length))
                    {
                        best = s;
                        strBestName = strName;
                    }
                }
            }
            strValue = best == null ? null : strLine.Substring(strBestName.Length).TrimStart(' ');
            return best;
        }

        static IEnumerable<string> Names(Shown s)
        {
            return new[] { s.Text, s.Name, s.Caption }.Where(n => !string.IsNullOrEmpty(n));
        }

        static int IndexOf(IList<string> items, string strItem)
        {
            int intIndex = items.IndexOf(strItem);
            return intIndex >= 0 ? intIndex : items.ToList().FindIndex(i => string.Equals(i, strItem, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
