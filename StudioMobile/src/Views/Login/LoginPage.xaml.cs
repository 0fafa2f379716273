/*
 * Shows the sign-in screen and signs the user in through a mobile web service. The constructor
 * shows one of three panels: a device-integrity warning on jailbroken or rooted phones, an
 * unlicensed notice, or the credential form. ContinueLoading then fills in the saved email and
 * decrypted password, and builds the data service if the address, port and account number are all
 * set. The login handler checks the input and calls the service. For an authorized user with a
 * validated license, it fills App.Permissions, saves the credentials and replaces the
 * application's main page. wsService, App.CurrentUserInfo and App.Permissions are shared across
 * these steps.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using StudioMobile.Helpers;
using StudioMobile.MobileService;
using EvdaVia;
using EvdaVia.DynamicObjects;
using EvdaVia.MobileWebService;
using StudioMobile.Resx;
using StudioMobile.Models;
using System.Threading.Tasks;
using StudioMobile.Views;
using StudioMobile.Views.Settings;
using StudioMobile.Views.Miscellaneous;

namespace StudioMobile.Views.Login
{
    public partial class LoginPage : SwContentPage
    {
        /// <summary>
        /// Counts taps toward toggling developer mode; it goes back to zero each time the toggle
        /// fires, so every fourth tap flips the flag.
        /// </summary>
        private int _timesTapped;
        /// <summary>
        /// Created in ContinueLoading when address, port and account number are all set, otherwise
        /// in loginClicked on the first attempt; GetPermissions uses it as it stands.
        /// </summary>
        private MobileDataService wsService;
        /// <summary>
        /// Replaced with a fresh result at the start of each login attempt.
        /// </summary>
        private SwQtMobileServiceResult loginResponse = new SwQtMobileServiceResult();

        public LoginPage()
        {
            PageName = "Login Page";
            GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("{0}: Initialization", PageName));
            InitializeComponent();
            // On rooted or jailbroken devices only the warning panel is shown and the settings and
            // debug-log tap handlers are never attached; ContinueLoading also hides those labels.
            if (PhoneFunctions.IsJailbrokenOrRooted())
            {
                slJBRooted.IsVisible = true;
                slUnlicensed.IsVisible = false;
                grdUserInfo.IsVisible = false;
                // The resource text holds literal backslash-n sequences, which are turned into
                // real line breaks here.
                lblJBRooted.Text = AppResources.msgJailbrokenRooted.Replace(@"\n", Environment.NewLine);
            }
            else
            {
                GlobalFunctions.CurrentDebugLogs.AddRecord("License check");
                slJBRooted.IsVisible = false;
                // The credential grid is visible exactly when the unlicensed notice is hidden, so
                // only one of the two appears.
                slUnlicensed.IsVisible = !App.CurrentLicenseInfo.IsValidated;
                grdUserInfo.IsVisible = !slUnlicensed.IsVisible;
                lblSettings.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => OpenSettings())
                });
                lblDebugLogs.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => OpenDebugLogs())
                });
            }
            // Runs on both branches; ContinueLoading repeats the device check itself to choose
            // what to show.
            ContinueLoading();
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so all layout and prefilling is done
        /// before the logged-out alert is raised; the flag value itself is never read.
        /// </summary>
        public LoginPage(bool wasLoggedOut) : this()
        {
            PageName = "Login Page";
            GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("{0}: Initialization (Logged Out)", PageName));

            GlobalFunctions.CurrentDebugLogs.AddRecord("Login Page Loaded. User was logged in from other device");

            // Not awaited, since a constructor cannot await; the alert is queued while the page is
            // being displayed.
            DisplayAlert(AppResources.titleLoggedOut, AppResources.msgAccountLoggedOut, AppResources.btnOK);
        }

        private void ContinueLoading()
        {
            if (!PhoneFunctions.IsJailbrokenOrRooted())
            {
                lblDebugLogs.IsVisible = GlobalFunctions.IsDeveloper;
                // A non-empty address, a positive port and a positive account number are all
                // required; if any is missing, a missing-information alert is shown and wsService
                // stays null until a login attempt creates it.
                if (GlobalFunctions.DataServiceInfo.WebServiceAddress != string.Empty && GlobalFunctions.DataServiceInfo.WebServicePort > 0 && App.CurrentUserInfo.CustomerAccountNumberInt() > 0)
                {
                    wsService = new MobileDataService(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
                }
                else
                {
                    DisplayAlert(AppResources.titleErrorOccurred, AppResources.msgMissingInformation, AppResources.btnOK);
                }
                textEmailAddress.Text = AppSettings.ReturnSettingValue("EmailAddress");
                var savedPass = AppSettings.ReturnSettingValue("Password");
                // loginClicked stores the password encrypted; if decryption throws, the field is
                // left empty instead of stopping the page from loading.
                if (!string.IsNullOrEmpty(savedPass))
                {
                    // try to descrypt
                    try
                    {
                        savedPass = EvdaViaCryptoFunctions.DecryptData(savedPass);
                    }
                    catch (Exception)
                    {
                        savedPass = "";
                    }
                }
                textPassword.Text = savedPass;
            }
            else
            {
                lblDebugLogs.IsVisible = false;
                lblSettings.IsVisible = false;
            }
            imgLogo.Source = GlobalFunctions.LoadImage("StudioLogo");
            // ScaleTo is an animation on a view, so it is posted to the main thread.
            Device.BeginInvokeOnMainThread(() => imgLogo.ScaleTo(GlobalFunctions.ReturnScaleFactorForImages()));
            ForceLayout();
        }


        /// <summary>
        /// Being async void, it returns to its caller at its first await. The status is Checking
        /// while the query runs. It becomes Updated only when at least one result table comes back;
        /// on an exception or an empty result it stays Checking.
        /// </summary>
        private async void GetPermissions()
        {
            try
            {
                App.Permissions.PermissionsUpdated = AppPermissions.PermissionStatus.Checking;
                // Reads every constants row whose FieldName contains "Mobile", for the current
                // customer account number.
                var results = await wsService.GetDataTableForSql("SELECT * FROM SwQtConstants WHERE FieldName LIKE '%Mobile%'", App.CurrentUserInfo.CustomerAccountNumberInt());
                if (results != null && results.DataCollections.Count > 0)
                {
                    foreach (SwQtDynamicObject obj in results.DataCollections[0].Data)
                    {
                        var fieldName = GlobalFunctions.ReturnDataFromListItem(obj, "FieldName", "");
                        var fieldValue = GlobalFunctions.ReturnDataFromListItem(obj, "Value", "");
                        // A view permission is only changed if the license already grants that
                        // module, which BuildFromLicense sets before this runs; unrecognized field
                        // names are ignored.
                        switch (fieldName)
                        {
                            case "MobileEnableSchedule":
                                if (App.Permissions.HasScheduleModule)
                                {
                                    // The match ignores case through ToUpper: "true" or "True"
                                    // enable the view, while any other value, such as "Yes" or an
                                    // empty string, disables it.
                                    App.Permissions.CanViewSchedule = (fieldValue != string.Empty && fieldValue.ToUpper() == "TRUE");
                                }
                                break;
                            case "MobileEnableProjects":
                                if (App.Permissions.HasProjectsModule)
                                {
                                    App.Permissions.CanViewProjects = (fieldValue != string.Empty && fieldValue.ToUpper() == "TRUE");
                                }
                                break;
                            case "MobileEnableEquipment":
                                if (App.Permissions.HasEquipmentModule)
                                {
                                    App.Permissions.CanViewEquipment = (fieldValue != string.Empty && fieldValue.ToUpper() == "TRUE");
                                }
                                break;
                        }
                    }
                    App.Permissions.PermissionsUpdated = AppPermissions.PermissionStatus.Updated;
                }
            }
            catch (Exception ex)
            {
                // After a failure the status stays Checking and the existing permission flags are
                // left as they were.
                GlobalFunctions.LogError("LoginPage.GetPermissions", ex, "");
            }
        }

        /// <summary>
        /// Does nothing on rooted or jailbroken devices. Taps one to three only add to the count.
        /// The fourth tap toggles IsDeveloper, shows an alert, matches the debug-log label to the
        /// new flag and resets the count. The count lives only as long as this page instance.
        /// </summary>
        public void EnableDeveloperMode(object sender, EventArgs e)
        {
            if (PhoneFunctions.IsJailbrokenOrRooted())
            {
                return;
            }
            _timesTapped++;
            if (_timesTapped >= 4)
            {
                if (!GlobalFunctions.IsDeveloper)
                {
                    GlobalFunctions.IsDeveloper = true;
                    DisplayAlert("", "Developer Mode Enabled", "OK");
                }
                else
                {
                    GlobalFunctions.IsDeveloper = false;
                    DisplayAlert("", "Developer Mode Disabled", "OK");
                }
                lblDebugLogs.IsVisible = GlobalFunctions.IsDeveloper;
                _timesTapped = 0;
            }
        }
        public void OpenSettings()
        {
            // Replaces the root page instead of pushing onto a stack, so there is no back
            // navigation to this login page.
            Application.Current.MainPage = new MainSettings(true);
        }
        public void OpenDebugLogs()
        {
            Application.Current.MainPage = new SwNavigationPage(new DebugLogs(true));
        }

        private async void loginClicked(object sender, EventArgs e)
        {
            if (CheckIfWebServiceSet(true))
            {
                // Covers the case where ContinueLoading skipped creating the service because a
                // value was missing when the page loaded.
                if (wsService == null)
                {
                    wsService = new MobileDataService(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
                }
                loginResponse = new SwQtMobileServiceResult();

                GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("Login Page - Login Button Clicked"));

                // Both empty checks run before any network call, and each one returns after moving
                // focus to the empty field.
                if (string.IsNullOrEmpty(textEmailAddress.Text))
                {
                    await DisplayAlert(AppResources.titleInvalidInformation, AppResources.msgEnterEmailAddress, AppResources.btnOK);
                    textEmailAddress.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(textPassword.Text))
                {
                    await DisplayAlert(AppResources.titleInvalidInformation, AppResources.msgEnterPassword, AppResources.btnOK);
                    textPassword.Focus();
                    return;
                }

                // Its return value is discarded; it finishes before the progress bar is shown.
                await wsService.GetServiceVersion();

                ShowProgressBar(AppResources.titlePleaseWait, AppResources.lblLoggingIn);
                var result = await wsService.LoginLicenseUser(textEmailAddress.Text, textPassword.Text, App.CurrentLicenseInfo, App.CurrentUserInfo);
                // Three outcomes: a missing or unauthorized response gives the generic failure
                // alert; an authorized response with a UserID that is not positive gives the
                // invalid-information alert; a positive UserID goes on to the license check.
                if (result != null && result.LoginResponse != null && result.LoginResponse.IsAuthorized)
                {
                    if (result.LoginResponse.UserID > 0)
                    {
                        GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("Login OK, Check License"));
                        if (result.LicenseInformation != null && result.LicenseInformation.IsValidated)
                        {
                            // License permissions are built before GetPermissions runs, because
                            // that method only adjusts modules the license enables.
                            App.Permissions.BuildFromLicense(result.LicenseInformation);

                            App.CurrentUserInfo.UserID = result.LoginResponse.UserID;
                            GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("Login Successful"));
                            await Task.Run(() =>
                            {
                                GetPermissions();
                            });
                            App.Permissions.LicensePermissionsUpdated = true;
                            // The UI changes, saves and navigation are posted to the main thread
                            // as one block, so the progress bar is hidden before the page is
                            // replaced.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                HideProgressBar();

                                // on Success, save data

                                AppSettings.InsertOrUpdateRecord("EmailAddress", textEmailAddress.Text);

                                App.CurrentUserInfo.Username = textEmailAddress.Text;
                                // Only the encrypted form is saved; ContinueLoading decrypts it on
                                // the next visit to this page.
                                AppSettings.InsertOrUpdateRecord("Password", EvdaViaCryptoFunctions.EncryptData(textPassword.Text));

                                AppSettings.InsertOrUpdateRecord("CustomerAccountNumber", App.CurrentUserInfo.CustomerAccountNumber);
                                AppSettings.InsertOrUpdateRecord("LocalUserID", App.CurrentUserInfo.UserID.ToString());

                                // Replaces the root with the main view inside a new navigation
                                // page, leaving the login page out of the stack.
                                Application.Current.MainPage = new SwNavigationPage(new MainViewPage());
                            });
                        }
                        else
                        {
                            GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("Login Failed - Licensing Error"));
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                HideProgressBar();
                                // Uses the service's detailed message when one is set, and
                                // otherwise the generic license-error text.
                                DisplayAlert(AppResources.titleLicensing, result.LicenseInformation != null && result.DetailedErrorMessage.IsSet() ? result.DetailedErrorMessage.DisplayMessage : AppResources.msgLicenseError, AppResources.btnOK);
                            });
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HideProgressBar();
                            DisplayAlert(AppResources.titleInvalidInformation, result != null && result.DetailedErrorMessage.IsSet() ? result.DetailedErrorMessage.DisplayMessage : AppResources.msgInvalidEmailPassword, AppResources.btnOK);
                        });
                    }
                }
                else
                {
                    // Reached when the result is null, its login response is null, or the user is
                    // not authorized.
                    GlobalFunctions.CurrentDebugLogs.AddRecord(string.Format("Login Failed"));
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HideProgressBar();
                        DisplayAlert(AppResources.titleInvalidInformation, result != null && result.DetailedErrorMessage.IsSet() ? result.DetailedErrorMessage.DisplayMessage : AppResources.msgInvalidEmailPassword, AppResources.btnOK);
                    });
                }
            }
        }
    }
}
