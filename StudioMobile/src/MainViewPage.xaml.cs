/*
 * Builds the app's main menu page. After the license check it starts a background fetch of users
 * and groups from the mobile web service. It then fills a table with one tappable row per licensed
 * module, a settings row and, in developer mode, extra debug rows. Each row stores its title as
 * its data object, and ItemSelected compares that title with the same resource strings to choose a
 * page or a permission message. Each time the page appears it may refresh module permissions from
 * server constants, and then it rebuilds the table. Tapping the logo four times toggles developer
 * mode and also rebuilds the table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using EvdaVia.MobileWebService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudioMobile.Helpers;
using StudioMobile.Models;
using StudioMobile.MobileService;

namespace StudioMobile
{
    public partial class MainViewPage : SwContentPage
    {
        //Attributes
        private int _timesTapped;
        /// <summary>
        /// Web service client created in the constructor before either fetch runs; GetPermissions
        /// and GetUserAndGroupListing both use it.
        /// </summary>
        private MobileDataService wsService;
        /// <summary>
        /// Read by LoadContent together with GlobalFunctions.IsDeveloper to decide whether the form
        /// test row is added.
        /// </summary>
        private bool isMobileDevTest;

        //Properties
        private bool _isObtainingUserList = true;

        public MainViewPage()
        {
            InitializeComponent();
            
            //Validate License
            if (!App.CurrentLicenseInfo.IsValidated)
            {
                // When the license is not validated, the login page replaces MainPage, but the
                // rest of this constructor still runs.
                DisplayAlert(Resx.AppResources.titleLicensing, Resx.AppResources.msgNotLicensed, Resx.AppResources.btnOK);
                Application.Current.MainPage = new Views.Login.LoginPage();
            }

            //Obtain Unrestricted Data for Later Use
            wsService = new MobileDataService(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
            // Not awaited, because the method is async void. The constructor continues while the
            // list loads, and _isObtainingUserList stays true until the method finishes, which
            // holds back the schedule entry in ItemSelected.
            GetUserAndGroupListing();

            GlobalFunctions.CurrentDebugLogs.AddRecord("Main Page Loaded");
            imgStudio.Source = GlobalFunctions.LoadImage("StudioLogo");
            imgStudio.ScaleTo(GlobalFunctions.ReturnScaleFactorForImages());
            imgStudio.Margin = new Thickness(0, 8, 0, 15);
            // Every tap on the logo counts toward the four-tap toggle in EnableDeveloperMode.
            imgStudio.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(delegate ()
            {
                EnableDeveloperMode();
            })});
            tblMain.Margin = new Thickness(10, 2);
            // Rows differ in height (the iOS spacer is 15 units, the others are two-line image
            // cells), so uneven rows must be allowed.
            tblMain.HasUnevenRows = true;

            LoadContent();
        }

        /// <summary>
        /// Builds a new TableRoot on a worker thread and only hands it to tblMain on the main
        /// thread. It is called from the constructor, OnAppearing and EnableDeveloperMode, and each
        /// call replaces the whole root instead of patching rows.
        /// </summary>
        private async void LoadContent()
        {
            await Task.Run(() =>
            {
                var root = new TableRoot();
                var section = new TableSection();
                
                // On iOS an empty 15-unit label cell at the top acts as a spacer.
                if (Device.RuntimePlatform == Device.iOS)
                    section.Add(new SwLabelCell { Height = 15 });

                // Module rows follow the license flags (Has...Module); the Can... flags from
                // GetPermissions are checked only when a row is tapped.
                if (App.Permissions.HasScheduleModule)
                    section.Add(generateTableItem("ScheduleIcon", Resx.AppResources.typeSchedule, Resx.AppResources.typeScheduleInfo));
                if (App.Permissions.HasProjectsModule)
                    section.Add(generateTableItem("ProjectIcon", Resx.AppResources.typeProjects, Resx.AppResources.typeProjectsInfo));
                if (App.Permissions.HasEquipmentModule)
                    section.Add(generateTableItem("ProjectIcon", Resx.AppResources.typeEquipment, Resx.AppResources.typeEquipmentInfo));

                // The settings row is added in every case, whatever the permissions.
                section.Add(generateTableItem("ConfigurationIcon", Resx.AppResources.typeSettings, Resx.AppResources.typeSettingsInfo));

                if (GlobalFunctions.IsDeveloper)
                {
                    section.Add(generateTableItem("ConfigurationIcon", Resx.AppResources.typeDebugLogs, Resx.AppResources.typeDebugLogsInfo));
                }

                root.Add(section);

                // The section is already in root, so a row added after root.Add still appears in
                // the table.
                if (isMobileDevTest || GlobalFunctions.IsDeveloper)
                {
                    // This title is also the key that ItemSelected matches as a literal string.
                    section.Add(generateTableItem("ProjectIcon", "Tz Form Test", "Testing form JohnTestView. Make modifications to that one"));
                }


                // Setting Root touches the UI, so it is marshalled back from the Task.Run thread.
                Device.BeginInvokeOnMainThread(delegate
                {
                    tblMain.BackgroundColor = Color.White;
                    tblMain.Root = root;
                });
            });
        }

        /// <summary>
        /// Counts logo taps and acts on every fourth one. It flips GlobalFunctions.IsDeveloper,
        /// shows which way it went, rebuilds the menu and resets the count. Example: taps 1 to 3
        /// only increment, tap 4 toggles on, and tap 8 toggles back off.
        /// </summary>
        public void EnableDeveloperMode()
        {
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

                //Refresh Page Contents
                LoadContent();

                _timesTapped = 0;
            }
        }

        /// <summary>
        /// Permissions are fetched only when the license flags them as updated and no check has
        /// started yet. GetPermissions then sets the status to Checking, so later appearances do
        /// not start another fetch.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            //Need to Update Permissions?
            if (App.Permissions.LicensePermissionsUpdated)
            {
                if (App.Permissions.PermissionsUpdated == AppPermissions.PermissionStatus.NotUpdated)
                {
                    // GetPermissions is async void, so this task completes when it reaches its
                    // first await, not when the flags are stored.
                    await Task.Run(delegate
                    {
                        GetPermissions();
                    });
                }
            }

            LoadContent();
        }

        /// <summary>
        /// Reads the constants whose field name contains Mobile for the user's customer account and
        /// maps three of them onto Can... flags. The status moves from NotUpdated to Checking to
        /// Updated. If no collection comes back or a call throws, the status stays Checking and any
        /// exception is logged.
        /// </summary>
        private async void GetPermissions()
        {
            try
            {
                //Mark check as in progress
                App.Permissions.PermissionsUpdated = AppPermissions.PermissionStatus.Checking;

                var results = await wsService.GetDataTableForSql("SELECT * FROM SwQtConstants WHERE FieldName LIKE '%Mobile%'",
                                                                 App.CurrentUserInfo.CustomerAccountNumberInt());
                // Only the first data collection is read.
                if (results != null && results.DataCollections.Count > 0)
                {
                    foreach (var item in results.DataCollections[0].Data)
                    {
                        string sFieldName = GlobalFunctions.ReturnDataFromListItem(item, "FieldName");
                        string sFieldValue = GlobalFunctions.ReturnDataFromListItem(item, "Value");

                        switch (sFieldName)
                        {
                            // A flag is written only when its module is licensed; otherwise it
                            // keeps its previous value. A value counts as true only if it
                            // uppercases to "TRUE", so "True" gives true, while "yes" or an empty
                            // value gives false.
                            case "MobileEnableSchedule":
                                if (App.Permissions.HasScheduleModule)
                                    App.Permissions.CanViewSchedule = sFieldValue != string.Empty && sFieldValue.ToUpper() == "TRUE";
                                break;
                            case "MobileEnableProjects":
                                if (App.Permissions.HasProjectsModule)
                                    App.Permissions.CanViewProjects = sFieldValue != string.Empty && sFieldValue.ToUpper() == "TRUE";
                                break;
                            case "MobileEnableEquipment":
                                if (App.Permissions.HasEquipmentModule)
                                    App.Permissions.CanViewEquipment = sFieldValue != string.Empty && sFieldValue.ToUpper() == "TRUE";
                                break;
                        }
                    }
                    App.Permissions.PermissionsUpdated = AppPermissions.PermissionStatus.Updated;
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogError("MainViewPage.GetPermissions", ex);
            }
        }

        /// <summary>
        /// Creates a two-line menu row with an icon. DataObject holds strText1, which ItemSelected
        /// uses as the routing key, so rows with the same title route to the same place. The
        /// padding is set on the cell's View, which is treated here as a StackLayout.
        /// </summary>
        private SwImageTextCell generateTableItem(string strImageResource, string strText1, string strText2)
        {
            var newEntry = new SwImageTextCell() 
            {
                CellImageSource = GlobalFunctions.LoadImage(strImageResource),
                DataObject = strText1,
                ItemTapped = ItemSelected,
                TextLine1 = strText1,
                TextLine1Properties = new LineProperties()
                {
                    FontSize = 17,
                    FontAttributes = FontAttributes.Bold
                },
                TextLine2 = strText2,
                TextLines = 2,
            };
            ((StackLayout)newEntry.View).Padding = new Thickness(10, 5, 0, 5);
            return newEntry;
        }

        /// <summary>
        /// Routes a tap by comparing the row's stored title with each resource string in turn.
        /// Module pages also require their Can... flag, and a missing flag shows a no-permission
        /// alert naming the module.
        /// </summary>
        private async void ItemSelected(object sender, EventArgs e)
        {
            var thisEntry = (SwImageTextCell)sender;
            var strType = (string)thisEntry.DataObject;

            GlobalFunctions.CurrentDebugLogs.AddRecord("Main Page '"+ strType + "' Button Clicked");

            if (strType == Resx.AppResources.typeSchedule)
            {
                if (App.Permissions.CanViewSchedule)
                {
                    // The schedule page depends on the user list, so while the background fetch
                    // runs the tap only shows a wait message.
                    if (_isObtainingUserList)
                    {
                        await DisplayAlert(Resx.AppResources.titlePleaseWait, Resx.AppResources.msgRetrievingUserList, Resx.AppResources.btnOK);
                    }
                    else
                    {
                        // Clears cached schedule data first, so the calendar does not start with
                        // data left from an earlier visit.
                        App.CurrentData.ScheduleData.Clear();
                        await Navigation.PushAsync(new Views.Calendar.DailyWeeklyViewPage());
                    }
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.titleNoPermission,
                                       Resx.AppResources.msgNoPermissionToAccess + Resx.AppResources.typeSchedule,
                                       Resx.AppResources.btnOK);
                }
            }
            else if (strType == Resx.AppResources.typeProjects)
            {
                if (App.Permissions.CanViewProjects)
                {
                    await Navigation.PushAsync(new Views.ProjectBrowser.ProjectFileBrowser(PFPageType.Project));
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.titleNoPermission,
                                       Resx.AppResources.msgNoPermissionToAccess + Resx.AppResources.typeProjects,
                                       Resx.AppResources.btnOK);
                }
            }
            else if (strType == Resx.AppResources.typeEquipment)
            {
                if (App.Permissions.CanViewEquipment)
                {
                    await Navigation.PushAsync(new Views.Equipment.EquipmentList());
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.titleNoPermission,
                                       Resx.AppResources.msgNoPermissionToAccess + Resx.AppResources.typeEquipment,
                                       Resx.AppResources.btnOK);
                }
            }
            else if (strType == Resx.AppResources.typeSettings)
            {
                await Navigation.PushAsync(new Views.Settings.MainSettings(false));
            }
            else if (strType == Resx.AppResources.typeDebugLogs)
            {
                await Navigation.PushAsync(new Views.Miscellaneous.DebugLogs());
            }
            else if (strType == "Tz Form Test")
            {
               await Navigation.PushAsync(new Views.Miscellaneous.TzFormTest());
            }
            else
            {
                // Any title that matches no branch is shown back in a plain alert.
                await DisplayAlert("", strType, "OK");
            }
        }

        /// <summary>
        /// Fetches groups with their employees and rebuilds both master lists. Each group keeps its
        /// employee ids as strings, and each employee appears once in the user list with every
        /// group id it belongs to. Example: employee 7 in groups A and B gives one UserListItem
        /// with GroupIDs A and B, and both groups list "7".
        /// </summary>
        private async void GetUserAndGroupListing()
        {
            try
            {
                var results = await wsService.GetUserAndGroupList(App.CurrentUserInfo.CustomerAccountNumberInt());
                try
                {
                    // The lists are replaced only when at least one group comes back; otherwise
                    // the previous lists stay as they were.
                    if (results != null && results.EmployeeGroups.Count() > 0)
                    {
                        App.CurrentAppInfo.AvailableGroupList = new List<GroupListItem>();
                        App.CurrentAppInfo.AvailableUserList = new List<UserListItem>();

                        foreach (SwQtEmployeeGroupContract grp in results.EmployeeGroups)
                        {
                            //Add Employees to the Master User List
                            var theseEmps = new List<string>();
                            foreach (var user in grp.EmployeeList)
                            {
                                theseEmps.Add(user.EmployeeId.ToString());

                                //Add Employee to Master Employee List, if not already present
                                UserListItem thisUser = null;
                                try
                                {
                                    // A match means an earlier group already added this employee,
                                    // so only the group id is appended.
                                    if (App.CurrentAppInfo.AvailableUserList.FindIndex(x => x.UserID == user.EmployeeId) >= 0)
                                        thisUser = App.CurrentAppInfo.AvailableUserList.Find(x => x.UserID == user.EmployeeId);
                                }
                                catch (Exception exFind)
                                {
                                    GlobalFunctions.CurrentDebugLogs.AddRecord(exFind.Message);
                                }

                                if (thisUser != null) //Employee Exists
                                    thisUser.GroupIDs.Add(grp.GroupId);
                                else //Add New Employee
                                {
                                    //Create New Record and Add to Master List
                                    thisUser = new UserListItem(user.EmployeeId, user.FirstName, user.LastName);
                                    thisUser.GroupIDs.Add(grp.GroupId);
                                    App.CurrentAppInfo.AvailableUserList.Add(thisUser);
                                }
                            }

                            //Add Group to the Master Group List
                            App.CurrentAppInfo.AvailableGroupList.Add(new GroupListItem(grp.GroupId, grp.GroupName, theseEmps));
                        }

                        //Sort Group List Alphabetically
                        App.CurrentAppInfo.AvailableGroupList.Sort((grp1, grp2) => grp1.DisplayName.CompareTo(grp2.DisplayName));
                        //Sort User List Alphabetically by Display Name
                        App.CurrentAppInfo.AvailableUserList.Sort((emp1, emp2) => emp1.DisplayName.CompareTo(emp2.DisplayName));
                    }
                }
                finally
                {
                    // The poll time is recorded whenever the service call returns, even if no
                    // groups came back or processing threw.
                    LastDataPoll.usersAndGroups = DateTime.Now;
                }
            }
            catch(Exception ex)
            {
                GlobalFunctions.LogError("MainViewPage.GetUserAndGroupListing", ex);
            }
            finally
            {
                // Cleared on success and on error, so the schedule entry stops showing the wait
                // message even when the list failed to load.
                _isObtainingUserList = false;
            }
        }
    }
}
