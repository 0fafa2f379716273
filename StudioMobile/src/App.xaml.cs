namespace StudioMobile
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Xamarin.Forms;
    using StudioMobile.Views.Login;
    using StudioMobile.Helpers;
    using StudioMobile.ViewModels;
    using Newtonsoft.Json.Linq;
    using StudioMobile.Models;


    public partial class App : Application
    {
        private static ObservableCollection<GroupedItemViewModel> generatedData = new ObservableCollection<GroupedItemViewModel>();
        /// <summary>
        /// First load empty until data is obtained from the database.  Otherwise if new data is loaded it is refeshed with a request to the web service or a call to the offline database.
        /// </summary>
        public static DataCollection CurrentData = new DataCollection();
        /// <summary>
        /// Define a collection of permissions items..  This will be loaded for each user selection to quickly determined allowable actions.
        /// </summary>
        public static AppPermissions Permissions = new AppPermissions();

        /// <summary>
        /// Current user information stores device specific settings that have been determined when the app is launched.  This needs to be persisted to a database and reloaded each time or loaded after the login procedure.
        /// </summary>
        public static EvdaVia.MobileWebService.SwQtMobileDeviceInfo CurrentUserInfo = new EvdaVia.MobileWebService.SwQtMobileDeviceInfo();

        /// <summary>
        /// This app-wide reference stores any information related to the currently logged in user, what schedules they have assigned and which is active, as well as any calendar view settings they toggle on the UI.
        /// </summary>
        public static AppInfo CurrentAppInfo = new AppInfo();

        /// <summary>
        /// Current licensing information for this user, if the user can access multiple accounts this will be refreshed to current on login.  Elements used to control things like maximum number of users, projects, etc.
        /// </summary>
        public static EvdaVia.MobileWebService.SwQtMobileLicenseInformation CurrentLicenseInfo = new EvdaVia.MobileWebService.SwQtMobileLicenseInformation();

        public App()
        {
            InitializeComponent();

            // Guarantees a resource dictionary exists before the rest of startup runs.
            if (Application.Current.Resources == null)
            {
                Application.Current.Resources = new ResourceDictionary();
            }
            #region Initialize Device
            //Initiailize this Object
            var oPhoneFunc = DependencyService.Get<StudioMobile.Models.IPhoneFunctions>();

            //Load this devices information
            oPhoneFunc.BuildDeviceInfo();
            //Check for network connectivity...  
            oPhoneFunc.IsNetworkAvailable();
            //Load all required images into memory...  
            LoadImages();
            #endregion


            // Stored as is; an empty value is not checked or replaced.
            string strServerSetting = Models.AppSettings.ReturnSettingValue("WebSvcAddress");
            GlobalFunctions.DataServiceInfo.WebServiceAddress = strServerSetting;

            strServerSetting = "";
            strServerSetting = Models.AppSettings.ReturnSettingValue("WebSvcPort");
            // The port ends as whatever this holds, since the assignment after this block always
            // runs. It stays -1 when no setting is stored, becomes 0 when the text fails to parse,
            // and keeps any parsed value, including zero or negatives.
            int intPortResult = -1;
            if (strServerSetting != string.Empty)
            {
                if (int.TryParse(strServerSetting, out intPortResult))
                {
                    if (intPortResult > 0)
                    {
                        GlobalFunctions.DataServiceInfo.WebServicePort = intPortResult;
                    }
                }
            }
            //Reset this every time, just in case it is pointed somewhere else other than default...  
            GlobalFunctions.DataServiceInfo.WebServicePort = intPortResult;


            strServerSetting = "";
            strServerSetting = Models.AppSettings.ReturnSettingValue("CustomerAccountNumber");
            CurrentUserInfo.CustomerAccountNumber = strServerSetting;

            //Load in the last manual user selected...  
            strServerSetting = "";
            strServerSetting = Models.AppSettings.ReturnSettingValue("LastUserSelection");
            long lngTempNumber = 0;
            if (!String.IsNullOrEmpty(strServerSetting))
            {
                if (long.TryParse(strServerSetting, out lngTempNumber))
                {
                    // A zero or negative id leaves the previous selection untouched rather than
                    // clearing it.
                    if (lngTempNumber > 0)
                    {
                        CurrentAppInfo.LastManualUserSelected = lngTempNumber;
                    }
                }
            }


            //Fill in all the "Options" stuff next..
            strServerSetting = "";
            strServerSetting = AppSettings.ReturnSettingValue("StylizedNodes");
            if (String.IsNullOrEmpty(strServerSetting))
            {
                // The default is on for desktop only. It is saved so later launches read the
                // stored value instead of recomputing it.
                CurrentUserInfo.StylizedNodes = (Device.Idiom == TargetIdiom.Desktop ? true : false);
                AppSettings.InsertOrUpdateRecord("StylizedNodes", CurrentUserInfo.StylizedNodes.ToString());
            }
            else
            {
                // Anything other than "true", ignoring case and surrounding spaces, counts as
                // false.
                CurrentUserInfo.StylizedNodes = (strServerSetting.ToUpper().Trim() == "TRUE" ? true : false);
            }

            strServerSetting = "";
            strServerSetting = AppSettings.ReturnSettingValue("ShowSystemProperties");
            // A missing value defaults to true and is saved immediately.
            if (string.IsNullOrEmpty(strServerSetting))
            {
                //Default True
                CurrentUserInfo.ShowSystemProperties = true;
                AppSettings.InsertOrUpdateRecord("ShowSystemProperties", CurrentUserInfo.ShowSystemProperties.ToString());
            }
            else
            {
                CurrentUserInfo.ShowSystemProperties = (strServerSetting.ToUpper().Trim() == "TRUE" ? true : false);
            }


            #region Calendar Settings
            strServerSetting = "";
            strServerSetting = AppSettings.ReturnSettingValue("CalendarItemDisplayFormat");
            if (string.IsNullOrEmpty(strServerSetting))
            {
                // On first run the default is saved and then still parsed below, so the result is
                // its "fmt" part, not the whole JSON.
                strServerSetting = GlobalFunctions.DefaultCalendarItemDisplay;
                AppSettings.InsertOrUpdateRecord("CalendarItemDisplayFormat", strServerSetting);
            }
            try
            {
                JObject oFormat = JObject.Parse(strServerSetting);
                JObject oDefault = JObject.Parse(GlobalFunctions.DefaultCalendarItemDisplay);

                // Only the built-in default ("DEF") is version-checked. Any other type keeps its
                // stored "fmt" whatever its version, so user-defined formats are never replaced
                // here.
                if (oFormat.Value<string>("type") == "DEF")
                {
                    // A stored default older than the current one is overwritten. For example, a
                    // stored ver of 1.5 is below 1.6, so the 1.6 default is written back and used.
                    // A ver of 1.6 or higher keeps the stored "fmt".
                    if (oFormat.Value<float>("ver") < oDefault.Value<float>("ver"))
                    {
                        //We need to update our Database..
                        AppSettings.InsertOrUpdateRecord("CalendarItemDisplayFormat", GlobalFunctions.DefaultCalendarItemDisplay);
                        // DefaultCalendarFormat is the "fmt" of DefaultCalendarItemDisplay; changing
                        // the default means raising its "ver", or older stored defaults will not be
                        // replaced.
                        strServerSetting = GlobalFunctions.DefaultCalendarFormat;
                    }
                    else
                    {
                        strServerSetting = oFormat.Value<string>("fmt");
                    }
                }
                else
                {
                    strServerSetting = oFormat.Value<string>("fmt");
                }
            }
            catch (Exception)
            {
                AppSettings.InsertOrUpdateRecord("CalendarItemDisplayFormat", GlobalFunctions.DefaultCalendarItemDisplay);
                strServerSetting = GlobalFunctions.DefaultCalendarFormat;
            }
            // Holds only the format string, never the JSON wrapper.
            CurrentAppInfo.CalendarDisplayFormat = strServerSetting;
            #endregion


            //Load any Licensing Information That We Have...
            GlobalFunctions.LoadLicensingInfoFromDatabase();

            // Set last, after settings and licence data are loaded, so the login screen starts
            // with them in place.
            MainPage = new LoginPage(); 
        }

        protected override void OnStart() { }


        #region CORE METHODS

        
        /// <summary>
        /// Initializes all images into memory..  This is just a load, which uses the Load Resource Method / Function to place the 
        /// placeholder in the Dictionary which are accessed from the App.
        /// </summary>
        private void LoadImages()
        {
            
            GlobalFunctions.LoadAllSourceImages();
        }

        #endregion

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
