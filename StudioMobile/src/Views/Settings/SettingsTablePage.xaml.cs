/*
 * A settings page that edits the web service address, port and customer account number, plus two
 * project tree display switches and a licensing button. Text entries are held in private fields by
 * their TextChanged handlers and only written to GlobalFunctions.DataServiceInfo,
 * App.CurrentUserInfo and AppSettings when the page disappears or back is pressed. The switches
 * instead apply and persist their value at once. When the page is opened from login, back replaces
 * the app's MainPage with a new LoginPage.
 */
using System;
using System.Threading.Tasks;
using StudioMobile.Helpers;
using StudioMobile.Models;
using StudioMobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvdaVia;

namespace StudioMobile.Views.Settings
{
	public partial class SettingsTablePage : SwContentPage
    {
        /// <summary>
        /// Set only by the FromLogin constructor; it shows the back label and makes back navigation
        /// open a new LoginPage instead of the base behaviour.
        /// </summary>
        bool _fromLogin = false;
        private bool hasChanged;
        /// <summary>
        /// These buffers are seeded from current app state in InitializePage, replaced by the
        /// TextChanged handlers, and written out by OnDisappearing and OnBackButtonPressed.
        /// </summary>
        private string _currentWebServiceValue = "";
        private string _currentWebServicePort = "";
        private string _currentCustomerAccountNumber = "";
        private bool _validWSA = true;

        #region Constructors

        public SettingsTablePage ()
		{
            // PageName is set before InitializeComponent and is used later in the debug log record
            // written during initialization.
            PageName = "App Settings";
            InitializeComponent ();

            InitializePage();
        }

        /// <summary>
        /// The chained constructor runs InitializePage before _fromLogin is set. InitializePage
        /// posts its work to the main thread, so that work runs after this constructor returns.
        /// </summary>
        public SettingsTablePage(bool FromLogin) : this()
        {
            _fromLogin = FromLogin;

            if (_fromLogin)
            {
                // The back label's tap gesture, added in InitializePage, calls
                // OnBackButtonPressed.
                lblBack.IsVisible = true;
            }
            hasChanged = false;
        }
        #endregion

        private void InitializePage()
        {
            // Data gathering, cell building and the labels and tab grid it sets run on the main
            // thread, posted so the page is constructed first.
            Device.BeginInvokeOnMainThread(() => {
                GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("{0}: Page Initialization", PageName));

                // These snapshots seed the entry cells, so an untouched field is saved back with
                // the value it started with.
                _currentCustomerAccountNumber = App.CurrentUserInfo.CustomerAccountNumber;
                _currentWebServiceValue = GlobalFunctions.DataServiceInfo.WebServiceAddress;
                _currentWebServicePort = GlobalFunctions.DataServiceInfo.WebServicePort.ToString();

                //Set Back button
                lblBack.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Calling the override directly means a tap on the label runs the same
                        // saving and navigation as a hardware back press.
                        OnBackButtonPressed();
                    })
                });

                MainSettings.CreateAndSetTabGridView(grdTabsForIOS, true, SwitchPage);

                TableRoot root = new TableRoot();
                TableSection table1 = new TableSection();

                //Web Service
                table1.Add(new SwHeaderCell(AppResources.titleWebServiceSettings.ToUpper(), SwHeaderCell.eHeaderSize.ShortText));
                table1.Add(new SwHeaderCell(AppResources.msgServiceInfo, SwHeaderCell.eHeaderSize.LongText));
                table1.Add(new SwTextEntryCell(AppResources.lblAddress + ":", _currentWebServiceValue, StackOrientation.Horizontal)
                {
                    TextChanged = EdtWebServiceAddr_TextChanged,
                    Keyboard = Keyboard.Url
                });

                //Web Service Port
                table1.Add(new SwTextEntryCell(AppResources.lblWebServicePort, _currentWebServicePort, StackOrientation.Horizontal)
                {
                    MaxLength = 6,
                    TextChanged = EdtWebServicePort_TextChanged,
                    Keyboard = Keyboard.Numeric
                });

                table1.Add(new SwTextEntryCell(AppResources.lblCustomerAccountNum, _currentCustomerAccountNumber, StackOrientation.Horizontal)
                {
                    MaxLength = 6,
                    TextChanged = EdtCustomerAccountNumber_TextChanged,
                    Keyboard = Keyboard.Numeric
                });

                //ProjectTree
                table1.Add(new SwHeaderCell(AppResources.titleProjectTreeSettings.ToUpper(), SwHeaderCell.eHeaderSize.ShortText));
                table1.Add(new SwSwitchCell(AppResources.lblNodeDisplayBox, SwLabel.eTextSize.Standard)
                {
                    Toggled = OnStylizedChanged,
                    SwitchValue = !App.CurrentUserInfo.StylizedNodes ? SwSwitchCell.eSwitchValue.False : SwSwitchCell.eSwitchValue.True
                });
                table1.Add(new SwSwitchCell(AppResources.lblShowSystemProperties, SwLabel.eTextSize.Standard)
                {
                    Toggled = OnSystemPropChanged,
                    SwitchValue = !App.CurrentUserInfo.ShowSystemProperties ? SwSwitchCell.eSwitchValue.False : SwSwitchCell.eSwitchValue.True
                });
                table1.Add(new SwHeaderCell(string.Empty, SwHeaderCell.eHeaderSize.ShortText));
                // The licensing button reuses SwitchPage, the same callback given to the tab grid.
                table1.Add(new SwButtonCell()
                {
                    ButtonText = AppResources.btnLicensing,                    
                    ButtonTapped = SwitchPage
                });

                root.Add(table1);

                // This nested post is queued behind the current main-thread work, so the table
                // root is assigned after lblVersion has been set.
                Device.BeginInvokeOnMainThread(() => {
                    tblSettings.HasUnevenRows = true;
                    tblSettings.BackgroundColor = Color.White;
                    tblSettings.Root = root;
                });

                lblVersion.Text = AppResources.lblVersion + PhoneFunctions.GetAppVersion();
            });
        }

        private void SwitchPage(Object sender, EventArgs e)
        {
            // The page must sit in a TabbedPage with at least two children. If it does not, parent
            // is null or the index fails.
            TabbedPage parent = Parent as TabbedPage;
            parent.CurrentPage = parent.Children[1];
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The buffered values are written every time the page leaves view, including tab
            // switches, not only when hasChanged is set.
            GlobalFunctions.DataServiceInfo.WebServiceAddress = _currentWebServiceValue;
            AppSettings.InsertOrUpdateRecord("WebSvcAddress", _currentWebServiceValue);

            // An empty or non-numeric port entry becomes 0 in memory, while the text itself is what
            // gets persisted. For example, clearing the field stores "" under WebSvcPort and sets
            // WebSvcPort in memory to 0.
            GlobalFunctions.DataServiceInfo.WebServicePort = int.TryParse(_currentWebServicePort, out int intPort) ? intPort : 0;
            AppSettings.InsertOrUpdateRecord("WebSvcPort", _currentWebServicePort);

            App.CurrentUserInfo.CustomerAccountNumber = _currentCustomerAccountNumber;
            AppSettings.InsertOrUpdateRecord("CustomerAccountNumber", _currentCustomerAccountNumber);
        }

        #region Events

        private void EdtWebServicePort_TextChanged(object sender, EventArgs e)
        {
            // The cast relies on the entry cell raising this handler with TextChangedEventArgs.
            TextChangedEventArgs a = (TextChangedEventArgs)e;

            // The value is stored only when the text really differs. For example, "8080" to "808"
            // stores "808", while an event with equal old and new text changes nothing.
            if (a.OldTextValue != a.NewTextValue)
            {
                this._currentWebServicePort = a.NewTextValue;
                this.hasChanged = true;
            }
        }

        private void EdtCustomerAccountNumber_TextChanged(object sender, EventArgs e)
        {
            TextChangedEventArgs a = (TextChangedEventArgs)e;

            if (a.OldTextValue != a.NewTextValue)
            {
                _currentCustomerAccountNumber = a.NewTextValue;
                hasChanged = true;
            }
        }

        private void EdtWebServiceAddr_TextChanged(object sender, EventArgs e)
        {
            TextChangedEventArgs a = (TextChangedEventArgs)e;

            if (a.OldTextValue != a.NewTextValue)
            {
                this._currentWebServiceValue = a.NewTextValue;
                this.hasChanged = true;
            }
        }

        private void OnStylizedChanged(object sender, EventArgs e)
        {
            // The exact type comparison means only an SwSwitchCell itself is handled, not a
            // subclass of it.
            if (sender.GetType() == typeof(SwSwitchCell))
            {
                App.CurrentUserInfo.StylizedNodes = ((SwSwitchCell)sender).SwitchValue == SwSwitchCell.eSwitchValue.True;
                // The setting is stored as bool.ToString(), so the record holds "True" or "False".
                AppSettings.InsertOrUpdateRecord("StylizedNodes", (((SwSwitchCell)sender).SwitchValue == SwSwitchCell.eSwitchValue.True).ToString());
                hasChanged = true;
            }
        }

        private void OnSystemPropChanged(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(SwSwitchCell))
            {
                // This mirrors OnStylizedChanged for the ShowSystemProperties setting and its
                // record.
                App.CurrentUserInfo.ShowSystemProperties = ((SwSwitchCell)sender).SwitchValue == SwSwitchCell.eSwitchValue.True;
                AppSettings.InsertOrUpdateRecord("ShowSystemProperties", (((SwSwitchCell)sender).SwitchValue == SwSwitchCell.eSwitchValue.True).ToString());
                hasChanged = true;
            }
        }


        #endregion

        protected override bool OnBackButtonPressed()
        {
            // The address and port are written only while _validWSA holds. The account number
            // below is written in either case.
            if (this._validWSA)
            {
                GlobalFunctions.DataServiceInfo.WebServiceAddress = this._currentWebServiceValue;
                AppSettings.InsertOrUpdateRecord("WebSvcAddress", this._currentWebServiceValue);
                GlobalFunctions.DataServiceInfo.WebServicePort = int.TryParse(this._currentWebServicePort, out int intPort) ? intPort : 0;
                AppSettings.InsertOrUpdateRecord("WebSvcPort", this._currentWebServicePort);
            }

            App.CurrentUserInfo.CustomerAccountNumber = this._currentCustomerAccountNumber;
            AppSettings.InsertOrUpdateRecord("CustomerAccountNumber", this._currentCustomerAccountNumber);

            if (_fromLogin)
            {
                // Replacing MainPage and returning true marks the back press as handled, so the
                // base navigation does not also run.
                Application.Current.MainPage = new Login.LoginPage();
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
