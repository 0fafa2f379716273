/*
 * Static helpers shared by the app's pages. They decode and format text, validate service
 * settings, save and load licensing settings, read typed values from dynamic property objects, log
 * errors, resolve icons and colors, and build calendar text lines. Icons are registered lazily:
 * the first LoadImage call runs LoadAllSourceImages, which fills App.CurrentData.ResourceIcons
 * through AddImageSourceToDictionary, and later lookups read that dictionary. Failures in the
 * value readers flow into LogError, which builds an ErrorItem, keeps it in ErrorLogs and sends it
 * to the service in DataServiceInfo, storing it locally when that fails. Calendar text is made in
 * two steps: GetCalendarTemplate splits the format into line templates, then
 * GenerateCalendarTextLines turns each into a CalendarTextLine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using StudioMobile.Models;
using Xamarin.Forms;
using System.Text.RegularExpressions;
using StudioMobile.MobileService;
using EvdaVia.DynamicObjects;

namespace StudioMobile.Helpers
{
    public partial class GlobalFunctions
    {
        #region "Constants"
        /// <summary>
        /// Format for every error timestamp written by LogError. The uppercase F specifiers drop
        /// trailing zero digits of the fraction, so a time with fraction .1200000 prints as .12;
        /// stored timestamps therefore vary in length.
        /// </summary>
        public const string UtcDateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        public const int DefaultPort = 2622;
        public const string EmptyTime = "00:00:00";
        public const string DefaultCustomerAccountNumber = "10536";
        /// <summary>
        /// Calendar line templates separated by '|'. Within a template, ';' separates fields, a
        /// leading '*' entry sets font attributes, and a ',' after a field name introduces a
        /// bracket character. For example "*B;EmployeeName" gives a bold line showing the employee
        /// name; BuildCalendarTextLine does the parsing.
        /// </summary>
        public const string DefaultCalendarFormat = "*B;EmployeeName|WorkOrderNumber;CallType,[|CustomerName|JobNumber;TaskCode,(|JobName|EventDescription|WorkOrderDescription|EventDetail";

        /// <summary>
        /// JSON wrapper whose "fmt" member holds the same template text as DefaultCalendarFormat,
        /// so the two must be edited together to stay consistent.
        /// </summary>
        public const string DefaultCalendarItemDisplay = "{\"type\":\"DEF\", \"ver\":1.6, \"fmt\":\"*B;EmployeeName|WorkOrderNumber;CallType,[|CustomerName|JobNumber;TaskCode,(|JobName|EventDescription|WorkOrderDescription|EventDetail\"}";
        #endregion
        #region "Debug Information"
        /// <summary>
        /// Shared debug log; its ToString output is copied into every ErrorItem that LogError
        /// builds, so whatever it holds at that moment travels with the error report.
        /// </summary>
        public static DebugLog CurrentDebugLogs = new DebugLog();
        /// <summary>
        /// Holds the web service address and port that both string-based LogError overloads use to
        /// construct the MobileDataService that receives error reports.
        /// </summary>
        public static DataService DataServiceInfo = new DataService();
        /// <summary>
        /// In-memory list of every ErrorItem that LogError has built during this run. The failure
        /// paths check Contains before adding, so an item already added before a send failure is
        /// not listed twice.
        /// </summary>
        public static List<ErrorItem> ErrorLogs = new List<ErrorItem>();
        #endregion
        #region "Application Settings"
        public static bool IsDeveloper = false;

        public static bool FramedNodes = true;

        public static string LastManualUserSelection = "";
        public static string CurrentSelectedUser = "";
        #endregion

        /// <summary>
        /// Takes base64 string and converts it to string value.
        /// </summary>
        /// <param name="strB64"></param>
        /// <returns></returns>
        public static string DecodeBase64String(string strB64)
        {
            // Convert.FromBase64String throws FormatException on malformed input, and nothing here
            // catches it, so callers must handle bad input. The resulting bytes are then read as
            // UTF-8 text.
            byte[] b = Convert.FromBase64String(strB64);
            return System.Text.Encoding.UTF8.GetString(b, 0, b.Length);
        }


        /// <summary>
        /// Set only at the end of LoadAllSourceImages; LoadImage checks it to register the icon
        /// table once, on the first lookup.
        /// </summary>
        public static bool imagesLoaded = false;

        /// <summary>
        /// Registers every built-in icon under its name in App.CurrentData.ResourceIcons.
        /// AddImageSourceToDictionary skips names already present, so a second run, or a name
        /// registered earlier by LoadImage's fallback, keeps the first entry.
        /// </summary>
        public static void LoadAllSourceImages()
        {
            AddImageSourceToDictionary("AccessXpertAsDevice", new ImageFileCollection("AccessXpertAsDevice.bmp"));
            AddImageSourceToDictionary("AccessXpertBus", new ImageFileCollection("AccessXpertBus.bmp"));
            AddImageSourceToDictionary("AccessXpertDevice", new ImageFileCollection("AccessXpertDevice.bmp"));
            AddImageSourceToDictionary("Area", new ImageFileCollection("Area.bmp"));
            AddImageSourceToDictionary("AreaExcluded", new ImageFileCollection("AreaExcluded.bmp"));
            AddImageSourceToDictionary("AreaLocked", new ImageFileCollection("AreaLocked.bmp"));
            AddImageSourceToDictionary("AsdBus", new ImageFileCollection("AsdBus.bmp"));
            AddImageSourceToDictionary("AsdDevice", new ImageFileCollection("AsdDevice.bmp"));
            AddImageSourceToDictionary("BacnetBus", new ImageFileCollection("BacnetBus.bmp"));
            AddImageSourceToDictionary("BacnetDevice", new ImageFileCollection("BacnetDevice.bmp"));
            AddImageSourceToDictionary("BrownBus", new ImageFileCollection("BrownBus.bmp"));
            AddImageSourceToDictionary("ButtonMenu", new ImageFileCollection("ButtonMenu.png"));
            AddImageSourceToDictionary("ButtonSelect", new ImageFileCollection("ButtonSelect.png"));
            AddImageSourceToDictionary("Calendar", new ImageFileCollection("Calendar.bmp"));
            AddImageSourceToDictionary("Camera", new ImageFileCollection("Camera.bmp"));
            AddImageSourceToDictionary("CardReader", new ImageFileCollection("CardReader.bmp"));
            AddImageSourceToDictionary("CardReaderBus", new ImageFileCollection("CardReaderBus.bmp"));
            AddImageSourceToDictionary("CellPhone1", new ImageFileCollection("CellPhone1.bmp"));
            AddImageSourceToDictionary("CollapseButton", new ImageFileCollection("CollapseButton.png"));
            AddImageSourceToDictionary("Comment", new ImageFileCollection("Comment.png"));
            AddImageSourceToDictionary("ConfigurationIcon", new ImageFileCollection("ConfigurationIcon.png"));
            AddImageSourceToDictionary("Container", new ImageFileCollection("Container.bmp"));
            AddImageSourceToDictionary("Container_Selected", new ImageFileCollection("Container_Selected.bmp"));
            AddImageSourceToDictionary("ContinuumAcxDevice", new ImageFileCollection("ContinuumAcxDevice.bmp"));
            AddImageSourceToDictionary("ContinuumB4920Device", new ImageFileCollection("ContinuumB4920Device.bmp"));
            AddImageSourceToDictionary("ContinuumBcx1Device", new ImageFileCollection("ContinuumBcx1Device.bmp"));
            AddImageSourceToDictionary("ContinuumBus", new ImageFileCollection("ContinuumBus.bmp"));
            AddImageSourceToDictionary("ContinuumDevice", new ImageFileCollection("ContinuumDevice.bmp"));
            AddImageSourceToDictionary("ContinuumIpDevice", new ImageFileCollection("ContinuumIpDevice.bmp"));
            AddImageSourceToDictionary("ContinuumNc2Device", new ImageFileCollection("ContinuumNc2Device.bmp"));
            AddImageSourceToDictionary("CustomerSite", new ImageFileCollection("CustomerSite.bmp"));
            AddImageSourceToDictionary("DConnectorBus", new ImageFileCollection("DConnectorBus.bmp"));
            AddImageSourceToDictionary("DConnectorDevice", new ImageFileCollection("DConnectorDevice.bmp"));
            AddImageSourceToDictionary("Decoder", new ImageFileCollection("Decoder.bmp"));
            AddImageSourceToDictionary("DefaultIcon", new ImageFileCollection("DefaultIcon.bmp"));
            AddImageSourceToDictionary("Design360", new ImageFileCollection("Design360.bmp"));
            AddImageSourceToDictionary("Design360Shortcut", new ImageFileCollection("Design360Shortcut.bmp"));
            AddImageSourceToDictionary("DesignerSuite", new ImageFileCollection("DesignerSuite.bmp"));
            AddImageSourceToDictionary("DesignerSuiteShortcut", new ImageFileCollection("DesignerSuiteShortcut.bmp"));
            AddImageSourceToDictionary("DevicePart", new ImageFileCollection("DevicePart.bmp"));
            AddImageSourceToDictionary("DiskDrives", new ImageFileCollection("DiskDrives.bmp"));
            AddImageSourceToDictionary("Display", new ImageFileCollection("Display.bmp"));
            AddImageSourceToDictionary("DsFolderSchedules", new ImageFileCollection("DsFolderSchedules.bmp"));
            AddImageSourceToDictionary("DsFolderSystems", new ImageFileCollection("DsFolderSystems.bmp"));
            AddImageSourceToDictionary("DVR", new ImageFileCollection("DVR.bmp"));
            AddImageSourceToDictionary("Encoder", new ImageFileCollection("Encoder.bmp"));
            AddImageSourceToDictionary("EnOceanBus", new ImageFileCollection("EnOceanBus.bmp"));
            AddImageSourceToDictionary("EnvelopeClosed", new ImageFileCollection("EnvelopeClosed.bmp"));
            AddImageSourceToDictionary("EnvelopeOpen", new ImageFileCollection("EnvelopeOpen.png"));
            AddImageSourceToDictionary("EsBus", new ImageFileCollection("EsBus.bmp"));
            AddImageSourceToDictionary("EsDevice", new ImageFileCollection("EsDevice.bmp"));
            AddImageSourceToDictionary("Estimate", new ImageFileCollection("Estimate.bmp"));
            AddImageSourceToDictionary("EstimateLocked", new ImageFileCollection("EstimateLocked.bmp"));
            AddImageSourceToDictionary("EstimateShortcut", new ImageFileCollection("EstimateShortcut.bmp"));
            AddImageSourceToDictionary("ExcelFile", new ImageFileCollection("ExcelFile.bmp"));
            AddImageSourceToDictionary("ExcelFileSmaller", new ImageFileCollection("ExcelFileSmaller.bmp"));
            AddImageSourceToDictionary("ExpandButton", new ImageFileCollection("ExpandButton.png"));
            AddImageSourceToDictionary("FiberBus", new ImageFileCollection("FiberBus.bmp"));
            AddImageSourceToDictionary("FileIcon", new ImageFileCollection("FileIcon.png"));
            AddImageSourceToDictionary("Fire", new ImageFileCollection("Fire.bmp"));
            AddImageSourceToDictionary("Firewall1", new ImageFileCollection("Firewall1.bmp"));
            AddImageSourceToDictionary("FolderClosed", new ImageFileCollection("FolderClosed.bmp"));
            AddImageSourceToDictionary("FolderIcon", new ImageFileCollection("FolderIcon.png"));
            AddImageSourceToDictionary("Form", new ImageFileCollection("Form.bmp"));
            AddImageSourceToDictionary("GcmDevice", new ImageFileCollection("GcmDevice.bmp"));
            AddImageSourceToDictionary("GenericBus", new ImageFileCollection("GenericBus.bmp"));
            AddImageSourceToDictionary("GenericDevice", new ImageFileCollection("GenericDevice.bmp"));
            AddImageSourceToDictionary("IncludeExclude", new ImageFileCollection("IncludeExclude.bmp"));
            AddImageSourceToDictionary("INetBus", new ImageFileCollection("INetBus.bmp"));
            AddImageSourceToDictionary("INetDevice", new ImageFileCollection("INetDevice.bmp"));
            AddImageSourceToDictionary("InfinetBus", new ImageFileCollection("InfinetBus.bmp"));
            AddImageSourceToDictionary("InfinetDevice", new ImageFileCollection("InfinetDevice.bmp"));
            AddImageSourceToDictionary("JaceBus", new ImageFileCollection("JaceBus.bmp"));
            AddImageSourceToDictionary("Job", new ImageFileCollection("Job.bmp"));
            AddImageSourceToDictionary("JobShortcut", new ImageFileCollection("JobShortcut.bmp"));
            AddImageSourceToDictionary("LAN", new ImageFileCollection("LAN.bmp"));
            AddImageSourceToDictionary("Laptop1", new ImageFileCollection("Laptop1.bmp"));
            AddImageSourceToDictionary("LeftArrow", new ImageFileCollection("LeftArrow.png"));
            AddImageSourceToDictionary("Library", new ImageFileCollection("Library.bmp"));
            AddImageSourceToDictionary("Locked", new ImageFileCollection("Locked.png"));
            AddImageSourceToDictionary("LonBus", new ImageFileCollection("LonBus.bmp"));
            AddImageSourceToDictionary("LonDevice", new ImageFileCollection("LonDevice.bmp"));
            AddImageSourceToDictionary("LonRouter", new ImageFileCollection("LonRouter.bmp"));
            AddImageSourceToDictionary("MailFolder", new ImageFileCollection("MailFolder.png"));
            AddImageSourceToDictionary("ModbusBus", new ImageFileCollection("ModbusBus.bmp"));
            AddImageSourceToDictionary("ModbusDevice", new ImageFileCollection("ModbusDevice.bmp"));
            AddImageSourceToDictionary("NetworkRoot", new ImageFileCollection("NetworkRoot.bmp"));
            AddImageSourceToDictionary("Note", new ImageFileCollection("Note.png"));
            AddImageSourceToDictionary("Notebook1", new ImageFileCollection("Notebook1.bmp"));
            AddImageSourceToDictionary("PackageIcon", new ImageFileCollection("PackageIcon.bmp"));
            AddImageSourceToDictionary("Pangaea", new ImageFileCollection("Pangaea.bmp"));
            AddImageSourceToDictionary("PcDevice1", new ImageFileCollection("PcDevice1.bmp"));
            AddImageSourceToDictionary("Pdf", new ImageFileCollection("Pdf.bmp"));
            AddImageSourceToDictionary("PhoneDesktop1", new ImageFileCollection("PhoneDesktop1.bmp"));
            AddImageSourceToDictionary("PhoneHandset1", new ImageFileCollection("PhoneHandset1.bmp"));
            AddImageSourceToDictionary("PlusSign", new ImageFileCollection("PlusSign.png"));
            AddImageSourceToDictionary("Port", new ImageFileCollection("Port.bmp"));
            AddImageSourceToDictionary("Printer2", new ImageFileCollection("Printer2.bmp"));
            AddImageSourceToDictionary("Project", new ImageFileCollection("Project.bmp"));
            AddImageSourceToDictionary("ProjectEdit", new ImageFileCollection("ProjectEdit.bmp"));
            AddImageSourceToDictionary("ProjectEmpty", new ImageFileCollection("ProjectEmpty.bmp"));
            AddImageSourceToDictionary("ProjectIcon", new ImageFileCollection("ProjectIcon.png"));
            AddImageSourceToDictionary("ProjectLocked", new ImageFileCollection("ProjectLocked.bmp"));
            AddImageSourceToDictionary("ProjectOpen", new ImageFileCollection("ProjectOpen.bmp"));
            AddImageSourceToDictionary("RemoteConnection1", new ImageFileCollection("RemoteConnection1.bmp"));
            AddImageSourceToDictionary("RightArrow", new ImageFileCollection("RightArrow.png"));
            AddImageSourceToDictionary("Router1", new ImageFileCollection("Router1.bmp"));
            AddImageSourceToDictionary("Schedule", new ImageFileCollection("Schedule.bmp"));
            AddImageSourceToDictionary("ScheduleGrid", new ImageFileCollection("ScheduleGrid.bmp"));
            AddImageSourceToDictionary("ScheduleGridExcluded", new ImageFileCollection("ScheduleGridExcluded.bmp"));
            AddImageSourceToDictionary("ScheduleGridLocked", new ImageFileCollection("ScheduleGridLocked.bmp"));
            AddImageSourceToDictionary("ScheduleIcon", new ImageFileCollection("ScheduleIcon.png"));
            AddImageSourceToDictionary("Screen", new ImageFileCollection("Screen.bmp"));
            AddImageSourceToDictionary("ScreenContainer", new ImageFileCollection("ScreenContainer.bmp"));
            AddImageSourceToDictionary("Server1", new ImageFileCollection("Server1.bmp"));
            AddImageSourceToDictionary("SignalDevice", new ImageFileCollection("SignalDevice.bmp"));
            AddImageSourceToDictionary("SmartStruxureLiteDevice", new ImageFileCollection("SmartStruxureLiteDevice.bmp"));
            AddImageSourceToDictionary("SnmpBus", new ImageFileCollection("SnmpBus.bmp"));
            AddImageSourceToDictionary("Software", new ImageFileCollection("Software.bmp"));
            AddImageSourceToDictionary("SplashImage", new ImageFileCollection("SplashImage.png"));
            AddImageSourceToDictionary("StruxurewareAsDevice", new ImageFileCollection("StruxurewareAsDevice.bmp"));
            AddImageSourceToDictionary("StruxurewareBus", new ImageFileCollection("StruxurewareBus.bmp"));
            AddImageSourceToDictionary("StruxurewareDevice", new ImageFileCollection("StruxurewareDevice.bmp"));
            AddImageSourceToDictionary("StudioLogo", new ImageFileCollection("StudioLogo.png"));
            AddImageSourceToDictionary("SubmittalCutsheets", new ImageFileCollection("SubmittalCutsheets.bmp"));
            AddImageSourceToDictionary("SubmittalCutsheetsExcluded", new ImageFileCollection("SubmittalCutsheetsExcluded.bmp"));
            AddImageSourceToDictionary("SubmittalDesignPages", new ImageFileCollection("SubmittalDesignPages.bmp"));
            AddImageSourceToDictionary("SubmittalDesignPagesExcluded", new ImageFileCollection("SubmittalDesignPagesExcluded.bmp"));
            AddImageSourceToDictionary("SubmittalDocument", new ImageFileCollection("SubmittalDocument.bmp"));
            AddImageSourceToDictionary("SubmittalFiles", new ImageFileCollection("SubmittalFiles.bmp"));
            AddImageSourceToDictionary("SubmittalFilesExcluded", new ImageFileCollection("SubmittalFilesExcluded.bmp"));
            AddImageSourceToDictionary("SubmittalReports", new ImageFileCollection("SubmittalReports.bmp"));
            AddImageSourceToDictionary("SubmittalReportsExcluded", new ImageFileCollection("SubmittalReportsExcluded.bmp"));
            AddImageSourceToDictionary("SubmittalSection", new ImageFileCollection("SubmittalSection.bmp"));
            AddImageSourceToDictionary("SubmittalSectionExcluded", new ImageFileCollection("SubmittalSectionExcluded.bmp"));
            AddImageSourceToDictionary("SxwEsDevice", new ImageFileCollection("SxwEsDevice.bmp"));
            AddImageSourceToDictionary("SxwServer", new ImageFileCollection("SxwServer.bmp"));
            AddImageSourceToDictionary("SystemContainer", new ImageFileCollection("SystemContainer.bmp"));
            AddImageSourceToDictionary("SystemContainerLocked", new ImageFileCollection("SystemContainerLocked.bmp"));
            AddImageSourceToDictionary("SystemContainer_Excluded", new ImageFileCollection("SystemContainer_Excluded.bmp"));
            AddImageSourceToDictionary("TridiumJace", new ImageFileCollection("TridiumJace.bmp"));
            AddImageSourceToDictionary("TridiumJaceIo", new ImageFileCollection("TridiumJaceIo.bmp"));
            AddImageSourceToDictionary("TriState_False", new ImageFileCollection("TriState_False.png"));
            AddImageSourceToDictionary("TriState_True", new ImageFileCollection("TriState_True.png"));
            AddImageSourceToDictionary("TriState_Unset", new ImageFileCollection("TriState_Unset.png"));
            AddImageSourceToDictionary("UncDevice", new ImageFileCollection("UncDevice.bmp"));
            AddImageSourceToDictionary("USB", new ImageFileCollection("USB.bmp"));
            AddImageSourceToDictionary("User", new ImageFileCollection("User.bmp"));
            AddImageSourceToDictionary("ViconicsBus", new ImageFileCollection("ViconicsBus.bmp"));
            AddImageSourceToDictionary("ViconicsDevice", new ImageFileCollection("ViconicsDevice.bmp"));
            AddImageSourceToDictionary("VisioFile", new ImageFileCollection("VisioFile.bmp"));
            AddImageSourceToDictionary("VisioPage", new ImageFileCollection("VisioPage.bmp"));
            AddImageSourceToDictionary("VMBus", new ImageFileCollection("VMBus.bmp"));
            AddImageSourceToDictionary("VMIcon", new ImageFileCollection("VMIcon.bmp"));
            AddImageSourceToDictionary("VMServer", new ImageFileCollection("VMServer.bmp"));
            AddImageSourceToDictionary("WebsensorDevice", new ImageFileCollection("WebsensorDevice.bmp"));
            AddImageSourceToDictionary("Website", new ImageFileCollection("Website.bmp"));
            AddImageSourceToDictionary("Wireless1", new ImageFileCollection("Wireless1.bmp"));
            AddImageSourceToDictionary("Wireless2", new ImageFileCollection("Wireless2.bmp"));
            AddImageSourceToDictionary("Workstation1", new ImageFileCollection("Workstation1.bmp"));
            AddImageSourceToDictionary("ZigBeeBus", new ImageFileCollection("ZigBeeBus.bmp"));
            AddImageSourceToDictionary("ZigBeeDevice", new ImageFileCollection("ZigBeeDevice.bmp"));
            AddImageSourceToDictionary("ZigBeeIpDevice", new ImageFileCollection("ZigBeeIpDevice.bmp"));
            AddImageSourceToDictionary("ZigBeeRouter", new ImageFileCollection("ZigBeeRouter.bmp"));
            AddImageSourceToDictionary("ZigBeeSensor", new ImageFileCollection("ZigBeeSensor.bmp"));

            // Set after the registrations so LoadImage will not repeat them; if a registration
            // threw before this point, the flag would stay false and the next LoadImage would try
            // again.
            imagesLoaded = true;
        }

        #region "Color Helper Functions"
        /// <summary>
        /// Looks up a named color in the application's resources, falling back to the hex default,
        /// which is white unless the caller passes another.
        /// </summary>
        public static Color GetColorFromResourceDictionary(string strColorName, string defaultColor = "#FFFFFF")
        {
            try
            {
                // FirstOrDefault over the key/value pairs returns a default pair when no key
                // matches, and its Value is null, so a missing name falls through to the default
                // rather than throwing.
                object resColorObject = Application.Current.Resources.FirstOrDefault(o => o.Key == strColorName).Value;
                if (resColorObject != null)
                {
                    // Only an exact Color value is accepted; a resource stored under this name as
                    // any other type, such as a hex string, also yields the default color.
                    if (resColorObject.GetType() == typeof(Color))
                    {
                        return (Color)resColorObject;
                    }
                }
            }
            catch (Exception exInvalid)
            {
                //do nothing
            }
            //default color
            return Color.FromHex(defaultColor);
        }
        #endregion
        #region "Font Helper Functions"
        /// <summary>
        /// Cached result of ReturnSystemFont, computed on the first call and reused after that;
        /// _fontInitialized marks whether the cache is filled.
        /// </summary>
        private static Font _systemFont;
        private static bool _fontInitialized = false;
        /// <summary>
        /// Returns system font based on Android or iOS
        /// </summary>
        /// <returns></returns>
        public static Font ReturnSystemFont()
        {
            if (!_fontInitialized)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // The iOS version is the number before the first dot of SystemVersion; 9 and
                    // later use the San Francisco font.
                    if (int.TryParse(App.CurrentUserInfo.SystemVersion.Split('.')[0], out int intMajorVersion) && intMajorVersion >= 9)
                    {
                        _systemFont = Font.OfSize("San Fransisco", Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
                        _fontInitialized = true;
                    }
                    else
                    {
                        //iOS 8 system font
                        _systemFont = Font.OfSize("Helvetica Neue Interface", Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
                        _fontInitialized = true;
                    }
                }
                else
                {
                    // Any platform other than iOS takes Xamarin's default system font at the
                    // Medium label size.
                    _systemFont = Font.SystemFontOfSize(Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
                    _fontInitialized = true;
                }
            }
            return _systemFont;
        }
        #endregion
        #region "Formatting Functions"

        /// <summary>
        /// Checks for valid string and returns an empty string if not valid.
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        public static string FormatInfo(string strInfo)
        {
            if (!string.IsNullOrEmpty(strInfo))
            {
                return strInfo;
            }
            else
            {
                return "";
            }
            
        }
        #endregion
        #region "Licensing Functions"

        /// <summary>
        /// Called to save licensing information in the database
        /// </summary>
        public static void SaveLicensingInfoToDatabase()
        {
            AppSettings.InsertOrUpdateRecord("LicenseUserName", App.CurrentLicenseInfo.UserName);
            AppSettings.InsertOrUpdateRecord("LicenseUserEmail", App.CurrentLicenseInfo.EmailAddress);
            AppSettings.InsertOrUpdateRecord("LicenseAcctNum", App.CurrentLicenseInfo.AccountNumber);
            AppSettings.InsertOrUpdateRecord("LicenseDeviceID", App.CurrentLicenseInfo.DeviceID);
            AppSettings.InsertOrUpdateRecord("LicenseDeviceName", App.CurrentLicenseInfo.DeviceName);
            AppSettings.InsertOrUpdateRecord("LicenseData", App.CurrentLicenseInfo.LicenseData);
            AppSettings.InsertOrUpdateRecord("LicenseGiveBackCode", App.CurrentLicenseInfo.LastGiveBackCode);
            AppSettings.InsertOrUpdateRecord("LicenseExpires", App.CurrentLicenseInfo.ExpiresOn);
            AppSettings.InsertOrUpdateRecord("LicenseModules", App.CurrentLicenseInfo.Modules);
            // bool.ToString gives "True" or "False"; the loader upper-cases the stored text before
            // comparing with "TRUE", so either case round-trips.
            AppSettings.InsertOrUpdateRecord("LicenseValidated", App.CurrentLicenseInfo.IsValidated.ToString());

        }

        /// <summary>
        /// Called to load any licensing information in the database.
        /// </summary>
        public static void LoadLicensingInfoFromDatabase()
        {
            App.CurrentLicenseInfo.UserName = AppSettings.ReturnSettingValue("LicenseUserName");
            App.CurrentLicenseInfo.EmailAddress = AppSettings.ReturnSettingValue("LicenseUserEmail");
            App.CurrentLicenseInfo.AccountNumber = AppSettings.ReturnSettingValue("LicenseAcctNum");
            App.CurrentLicenseInfo.DeviceID = AppSettings.ReturnSettingValue("LicenseDeviceID");
            App.CurrentLicenseInfo.DeviceName = AppSettings.ReturnSettingValue("LicenseDeviceName");
            App.CurrentLicenseInfo.LicenseData = AppSettings.ReturnSettingValue("LicenseData");
            App.CurrentLicenseInfo.LastGiveBackCode = AppSettings.ReturnSettingValue("LicenseGiveBackCode");
            App.CurrentLicenseInfo.ExpiresOn = AppSettings.ReturnSettingValue("LicenseExpires");
            App.CurrentLicenseInfo.Modules = AppSettings.ReturnSettingValue("LicenseModules");
            // Any stored value other than a case-insensitive "true" makes IsValidated false.
            App.CurrentLicenseInfo.IsValidated = (AppSettings.ReturnSettingValue("LicenseValidated").ToUpper() == "TRUE");        //default false
        }

        #endregion
        #region "Utility Functions"
        /// <summary>
        /// This function takes a string and formats it into a passcode format.
        /// </summary>
        /// <param name="strPasscode"></param>
        /// <returns></returns>
        public static string FormatPasscodeString(string strPasscode)
        {
            string strFormattedPass = "";
            string strNumbersOnly = strPasscode.GetOnlyNumbers();
            if (strNumbersOnly.Length <= 3)
            {
                strFormattedPass = strNumbersOnly;
            }
            else if (strNumbersOnly.Length <= 6)
            {
                strFormattedPass = strNumbersOnly.Substring(0, 3) + "-";
                strFormattedPass += strNumbersOnly.Substring(3, strNumbersOnly.Length - 3);
            }
            else if (strNumbersOnly.Length >= 7)
            {
                //make it 9 digits if more than 9
                if (strNumbersOnly.Length > 9)
                {
                    strNumbersOnly = strNumbersOnly.Substring(0, 9);
                }
                strFormattedPass = strNumbersOnly.Substring(0, 3) + "-";
                strFormattedPass += strNumbersOnly.Substring(3, 3) + "-";
                // For 7 to 9 characters the third block takes whatever remains after six, so
                // "1234567" gives "123-456-7".
                strFormattedPass += strNumbersOnly.Substring(6, strNumbersOnly.Length - 6);
            }
            return strFormattedPass;
        }

        /// <summary>
        /// Validates web service address; the host must contain letters.
        /// </summary>
        /// <param name="pAddress">The address without scheme</param>
        /// <returns></returns>
        public static bool IsValidWebServiceUrl(string pAddress)
        {
            try
            {
                var uriResult = new Uri("http://" + pAddress);

                if (Regex.Match(uriResult.Host, "[A-Za-z]").Length > 0) {
                    return true;
                }
            }
            catch (Exception exUrl)
            {
                
            }
            return false;
        }

        /// <summary>
        /// Validates WebService Port.
        /// </summary>
        /// <param name="pPort"></param>
        /// <returns></returns>
        public static bool IsValidWebServicePort(string pPort)
        {
            try
            {
                int newPort = int.Parse(pPort);
                if (newPort > 0)
                {
                    return true;
                }
            }
            catch (Exception ex2)
            {
                
            }
            return false;
        }

        /// <summary>
        /// Validates entire URI
        /// </summary>
        /// <param name="pAddress">The address without scheme</param>
        /// <param name="pPort">The port (i.e. 6571, 8090)</param>
        /// <returns></returns>
        public static bool IsValidWebServiceUri(string pAddress, string pPort)
        {
            // Both checks must pass. The address check parses only the host text, and the port is
            // validated on its own string.
            return (IsValidWebServiceUrl(pAddress) && IsValidWebServicePort(pPort));
        }

        /// <summary>
        /// Reviews current view and returns list of elements that are bound to data properties
        /// </summary>
        /// <param name="currentView"></param>
        /// <returns></returns>
        public static List<View> ReturnAllDataBoundFields(View currentView)
        {
            List<View> listDataBoundFields = new List<Xamarin.Forms.View>();

            if (currentView.FindByName<BindableProperty>("PropertyName") != null)
            {
                listDataBoundFields.Add(currentView);
            }

            return listDataBoundFields;
        }

        /// <summary>
        /// Flattens a view tree into a list, depth-first with each parent before its children; the
        /// passed view is always the first item.
        /// </summary>
        public static List<object> ReturnAllChildrenFromObject(View currentView)
        {
            List<object> listChildrenObjects = new List<object>();
            listChildrenObjects.Add(currentView);

            Type currentType = currentView.GetType();

            // Exact type matches are used, so subclasses of these layouts, and any other container
            // type, are added without their children being visited.
            if (currentType == typeof(AbsoluteLayout))
            {
                var objLayout = (AbsoluteLayout)currentView;
                if (objLayout.Children != null)
                {
                    if (objLayout.Children.Count > 0)
                    {
                        foreach (View currentAbsoluteLayout in objLayout.Children)
                        {
                            listChildrenObjects.AddRange(ReturnAllChildrenFromObject(currentAbsoluteLayout));
                        }
                    }
                }
            }
            else if (currentType == typeof(StackLayout))
            {
                var objStack = (StackLayout)currentView;
                if (objStack.Children != null)
                {
                    if (objStack.Children.Count > 0)
                    {
                        foreach (View currentStackLayout in objStack.Children)
                        {
                            listChildrenObjects.AddRange(ReturnAllChildrenFromObject(currentStackLayout));
                        }
                    }
                }
            }
            else if (currentType == typeof(ScrollView))
            {
                //assume content is StackLayout
                var objScroll = (ScrollView)currentView;

                //add all of the stack layout items too since it's usually a stacklayout as content
                if (objScroll.Content != null)
                {
                    // A ScrollView has a single Content view, which is walked the same way, so its
                    // nested layouts are flattened too.
                    listChildrenObjects.AddRange(ReturnAllChildrenFromObject(objScroll.Content));
                }
            }

            return listChildrenObjects;
        }
        #endregion
        #region "ListViewItem"

        /// <summary>
        /// Case-insensitive name lookup. An empty list returns -1 without searching, and FindIndex
        /// also returns -1 when no name matches.
        /// </summary>
        public static int ReturnIndexFromName(List<SwQtDynamicPropertyInstance> listProps, string strPropName)
        {
            if (listProps.Count > 0)
            {
                int iIndex = listProps.FindIndex(0, item => item.Name.ToUpper() == strPropName.ToUpper());
                return iIndex;
            }
            return -1;
        }

        /// <summary>
        /// Builds one picker list with every group first, flagged true, followed by every user,
        /// flagged false; ReturnUserQuery reads that flag.
        /// </summary>
        public static List<SelectableUserItem> ReturnGroupListItems()
        {
            List<SelectableUserItem> returnList = new List<SelectableUserItem>();

            foreach (GroupListItem group in App.CurrentAppInfo.AvailableGroupList)
            {
                returnList.Add(new SelectableUserItem(group.GroupID, group.DisplayName, true));
            }
            foreach (UserListItem user in App.CurrentAppInfo.AvailableUserList)
            {
                returnList.Add(new SelectableUserItem(user.UserID, user.DisplayName, false));
            }

            return returnList;
        }

        /// <summary>
        /// Turns a picker selection into a comma-separated id list. A group expands to its members,
        /// for example members "12" and "15" give "12,15". A user gives its own id, and null gives
        /// an empty string.
        /// </summary>
        public static string ReturnUserQuery(SelectableUserItem item)
        {
            string qry = "";
            if (item != null)
            {
                if (item.isGroup)
                {
                    GroupListItem gi = App.CurrentAppInfo.AvailableGroupList.Find(x => x.GroupID == item.itemID);
                    foreach (string u in gi.UsersInGroup)
                    {
                        // A comma is added only once something is already collected, so no leading
                        // comma appears.
                        if (qry.Trim() != string.Empty)
                        {
                            qry += ",";
                        }
                        qry += u;
                    }
                }
                else
                {
                    qry = item.itemID.ToString();   // user id
                }
            }
            else
            {
                qry = "";
            }

            return qry;
        }


        /// <summary>
        /// Returns one property value from a listViewItem object
        /// </summary>
        /// <param name="listProps"></param>
        /// <param name="strPropName"></param>
        /// <returns></returns>
        public static string ReturnDataFromListItem(EvdaVia.DynamicObjects.SwQtDynamicObject listProps, string strPropName, string defaultValue = "")
        {
            try
            {
                var getProp = listProps.Properties.FirstOrDefault(o => o.Name == strPropName);
                if (getProp != null)
                {
                    if (getProp.GetValue() != null)
                    {
                        return getProp.GetValue().ToString().Trim();
                    }
                }
                return defaultValue;
            }
            catch (Exception ex)
            {
                LogError("GlobalFunctions.ReturnDataFromListItem", ex, strPropName);
            }
            return defaultValue;
        }
        
        //calls to return data from listviewitem
        public static long ReturnLongDataFromListItem(EvdaVia.DynamicObjects.SwQtDynamicObject listProps, string strPropName, long defaultValue = 0)
        {
            // The default is passed in as text, so a missing property parses back to defaultValue.
            // A present value that long.Parse rejects, such as "12.5" or empty text, throws, is
            // ignored, and leaves defaultValue.
            string val = GlobalFunctions.ReturnDataFromListItem(listProps, strPropName, defaultValue.ToString());
            long returnValue = defaultValue;
            try
            {
                returnValue = long.Parse(val);
            }
            catch (Exception ex)
            {
                //ignore
            }
            return returnValue;
        }

        /// <summary>
        /// Same scheme as the long reader. Text that int.Parse cannot read, including numbers
        /// outside Int32, leaves defaultValue.
        /// </summary>
        public static int ReturnIntDataFromListItem(EvdaVia.DynamicObjects.SwQtDynamicObject listProps, string strPropName, int defaultValue = 0)
        {
            string val = GlobalFunctions.ReturnDataFromListItem(listProps, strPropName, defaultValue.ToString());
            int returnValue = defaultValue;
            try
            {
                returnValue = int.Parse(val);
            }
            catch (Exception ex)
            {
                //ignore
            }
            return returnValue;
        }

        /// <summary>
        /// double.Parse and the defaultValue.ToString() fallback both use the current culture, so
        /// the default round-trips. Stored text written with another decimal separator may fail to
        /// parse and give the default.
        /// </summary>
        public static double ReturnDoubleDataFromListItem(EvdaVia.DynamicObjects.SwQtDynamicObject listProps, string strPropName, double defaultValue = 0)
        {
            string val = GlobalFunctions.ReturnDataFromListItem(listProps, strPropName, defaultValue.ToString());
            double returnValue = defaultValue;
            try
            {
                returnValue = double.Parse(val);
            }
            catch (Exception ex)
            {
                //ignore
            }
            return returnValue;
        }

        public static bool ReturnBoolDataFromListItem(EvdaVia.DynamicObjects.SwQtDynamicObject listProps, string strPropName, bool defaultValue = false)
        {
            // bool.Parse ignores case and surrounding whitespace, and only "true" or "false"
            // parse; any other stored text leaves defaultValue.
            string val = GlobalFunctions.ReturnDataFromListItem(listProps, strPropName, defaultValue.ToString().ToLower());
            bool returnValue = defaultValue;
            try
            {
                returnValue = bool.Parse(val);
            }
            catch (Exception ex)
            {
                //ignore
            }
            return returnValue;
        }

        /// <summary>
        /// Returns specific data from ObservableCollection Dictionary of properties
        /// </summary>
        /// <param name="listProps"></param>
        /// <param name="strPropName"></param>
        /// <returns></returns>
        public static string ReturnDataFromListItem(ObservableCollection<SwQtDynamicPropertyInstance> listProps, string strPropName, string strDefault = "")
        {
            if (listProps.Count > 0)
            {
                try
                {
                    SwQtDynamicPropertyInstance returnValue = listProps.First(x => x.Name.ToUpper() == strPropName.ToUpper());
                    if (returnValue != null)
                    {
                        return ReturnValueFromItem(returnValue, strDefault);
                    }
                }
                catch (Exception ex)
                {
                    LogError("GlobalFunctions.ReturnDataFromListItem<oc>", ex,  strPropName);
                }
            }
            return strDefault;
        }

        /// <summary>
        /// Returns a property's value as trimmed text, or strDefault when the value is null.
        /// </summary>
        public static string ReturnValueFromItem(SwQtDynamicPropertyInstance prop, string strDefault = "")
        {
            // GetValue is called twice, once for the null check and once for the text.
            return prop.GetValue() != null ? prop.GetValue().ToString().Trim() : strDefault;
        }

        /// <summary>
        /// Updates a value in any ListViewItem from passed in objProperties dictionary.
        /// </summary>
        /// <param name="listProps"></param>
        /// <param name="strPropName"></param>
        /// <param name="strNewValue"></param>
        public static void UpdateValue(EvdaVia.DynamicObjects.SwQtDynamicObject listProps, string strPropName, string strNewValue)
        {
            try
            {
                listProps[strPropName] = strNewValue;
            }
            catch (Exception ex)
            {
                LogError("GlobalFunctions.UpdateValue", ex, strPropName);
            }
        }
        #endregion
        #region "Error Logs"
        /// <summary>
        /// Used to log error to server
        /// </summary>
        /// <param name="ex">The exception that was triggered.</param>
        /// <param name="strLocation">The page/view where this occured.</param>
        public static void LogError(string strLocation, Exception ex, string strData = "")
        {
            LogError(strLocation, ReturnExceptionFullMessage(ex), strData);
        }

        public static void LogError(Page act, string strLocation, Exception ex, string strData = "")
        {
            // Same flattening as above, then the Page overload shows it to the user before storing
            // and sending.
            LogError(act, strLocation, ReturnExceptionFullMessage(ex), strData);
        }

        /// <summary>
        /// async void, so the caller continues before the alert closes or the upload ends and
        /// cannot catch its failures. The error is added to ErrorLogs and sent only after the alert
        /// is dismissed. If the alert, the add or the send throws, the item is written to local
        /// storage and added to ErrorLogs if not already there.
        /// </summary>
        public async static void LogError(Page act, string strLocation, string strMessage, string strData = "")
        {
            //build error item
            ErrorItem newError = new ErrorItem();
            // Each call makes a new id, so logging the same exception twice creates two separate
            // ErrorItems.
            newError.ErrorId = Guid.NewGuid().ToString();
            newError.ErrorTimestamp = DateTime.UtcNow.ToString(GlobalFunctions.UtcDateFormat);
            newError.ErrorInformation = strMessage;
            newError.ErrorDebugLog = GlobalFunctions.CurrentDebugLogs.ToString();
            newError.ErrorExtraData = strData;
            // The device description is taken when the error is built, so the report shows the
            // state at failure time.
            newError.ErrorDeviceInfo = App.CurrentUserInfo.ToString(true);

            try
            {
                await act.DisplayAlert(strLocation, strMessage, "OK");
                ErrorLogs.Add(newError);
                MobileDataService ds = new MobileDataService(DataServiceInfo.WebServiceAddress, DataServiceInfo.WebServicePort);
                await ds.LogError(newError);
            }
            catch (Exception ex2)
            {
                ErrorItem.InsertOrUpdate(newError);
                if (!ErrorLogs.Contains(newError))
                    ErrorLogs.Add(newError);
            }

        }

        /// <summary>
        /// Used to log error to server
        /// </summary>
        /// <param name="strLocation">The page/view where this occured.</param>
        /// <param name="strMessage">The error message.</param>
        public async static void LogError(string strLocation, string strMessage, string strData = "")
        {
            //build error item
            ErrorItem newError = new ErrorItem();
            newError.ErrorId = Guid.NewGuid().ToString();
            newError.ErrorTimestamp = DateTime.UtcNow.ToString(GlobalFunctions.UtcDateFormat);
            newError.ErrorInformation = strMessage;
            newError.ErrorDebugLog = GlobalFunctions.CurrentDebugLogs.ToString();
            newError.ErrorExtraData = strData;
            newError.ErrorDeviceInfo = App.CurrentUserInfo.ToString(true);
            try
            {
                ErrorItem.InsertOrUpdate(newError);
                ErrorLogs.Add(newError);
                MobileDataService ds = new MobileDataService(DataServiceInfo.WebServiceAddress, DataServiceInfo.WebServicePort);
                await ds.LogError(newError);
            }
            catch (Exception ex2)
            {
                ErrorItem.InsertOrUpdate(newError);
                if (!ErrorLogs.Contains(newError))
                    ErrorLogs.Add(newError);
            }

        }

        /// <summary>
        /// Builds a multi-line report of message, source and stack trace for the exception and one
        /// level of inner exception. Deeper inner exceptions are not included. Parts that are null
        /// or empty are left out.
        /// </summary>
        public static string ReturnExceptionFullMessage(Exception ex)
        {
            string strMessage = "";
            try {
                // Set before any member of ex is read. If ex is null, the next access throws, the
                // catch swallows it, and the result is just "Error Message:".
                strMessage = "Error Message:";
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    strMessage = strMessage + Environment.NewLine + ex.Message;
                }
                if (!string.IsNullOrEmpty(ex.Source))
                {
                    strMessage = strMessage + Environment.NewLine + "Source:" + Environment.NewLine + ex.Source;
                }
                if (!string.IsNullOrEmpty(ex.StackTrace))
                {
                    strMessage = strMessage + Environment.NewLine + "Stack Trace:" + Environment.NewLine + ex.StackTrace;
                }
                if (ex.InnerException != null)
                {
                    strMessage = strMessage + Environment.NewLine + Environment.NewLine + "INNER EXCEPTION:";
                    if (!string.IsNullOrEmpty(ex.InnerException.Message))
                    {
                        strMessage = strMessage + Environment.NewLine + ex.InnerException.Message;
                    }
                    if (!string.IsNullOrEmpty(ex.InnerException.Source))
                    {
                        strMessage = strMessage + Environment.NewLine + "Source:" + Environment.NewLine + ex.InnerException.Source;
                    }
                    if (!string.IsNullOrEmpty(ex.InnerException.StackTrace))
                    {
                        strMessage = strMessage + Environment.NewLine + "Stack Trace:" + Environment.NewLine + ex.InnerException.StackTrace;
                    }
                }
            }
            catch (Exception)
            {
            }
            return strMessage;
        }

        /// <summary>
        /// Joins non-empty parts into up to two lines: street lines joined by newlines, then "City,
        /// State Zip". For example A1 "A", Address2 empty, City "C", State "S", Zip "Z" gives "A"
        /// and a newline, then "C, S Z". Only exact empty strings are skipped; whitespace counts as
        /// content.
        /// </summary>
        public static string BuildFormattedAddress(string Address1, string Address2, string City, string State, string Zip)
        {
            string formattedAddress = string.Empty;
            if (Address1 != string.Empty)
            {
                formattedAddress = formattedAddress + Address1;
            }
            if (Address2 != string.Empty)
            {
                if (formattedAddress != string.Empty)
                {
                    formattedAddress = formattedAddress + Environment.NewLine;
                }
                formattedAddress = formattedAddress + Address2;
            }

            // City, state and zip are assembled separately so their separators depend only on one
            // another. The ", " goes in only when a city precedes the state, and the space only
            // when something precedes the zip.
            string strCityStateZip = "";
            if (City != string.Empty)
            {
                strCityStateZip = strCityStateZip + City;
            }
            if (State != string.Empty)
            {
                if (strCityStateZip != string.Empty)
                {
                    strCityStateZip = strCityStateZip + ", ";
                }
                strCityStateZip = strCityStateZip + State;
            }
            if (Zip != string.Empty)
            {
                if (strCityStateZip != string.Empty)
                {
                    strCityStateZip = strCityStateZip + " ";
                }
                strCityStateZip = strCityStateZip + Zip;
            }
            if (strCityStateZip != string.Empty)
            {
                if (formattedAddress != string.Empty)
                {
                    formattedAddress = formattedAddress + Environment.NewLine;
                }
                formattedAddress = formattedAddress + strCityStateZip;
            }

            return formattedAddress;
        }
        #endregion
        #region "Image Functions"
        /// <summary>
        /// Keys are trimmed before both the lookup and the add, so names that differ only in
        /// surrounding spaces share one entry. The first registration for a name wins and later
        /// ones are ignored.
        /// </summary>
        public static void AddImageSourceToDictionary(string strImageName, ImageFileCollection imgColl)
        {
            if (!App.CurrentData.ResourceIcons.ContainsKey(strImageName.Trim()))
            {
                try
                {
                    App.CurrentData.ResourceIcons.Add(strImageName.Trim(), imgColl);
                }
                catch (Exception exInvalidFile)
                {
                    //skip
                }
            }
        }

        /// <summary>
        /// Ensures the built-in icon table is loaded, then resolves a name. A registered name loads
        /// the resource given by its entry's LogicalName from this assembly. An unknown name is
        /// passed straight to ImageSource.FromResource without an assembly and cached, so later
        /// calls take the registered path.
        /// </summary>
        public static ImageSource LoadImage(string strImageName)
        {
            if (!imagesLoaded) { GlobalFunctions.LoadAllSourceImages(); }

            if (App.CurrentData.ResourceIcons.ContainsKey(strImageName.Trim()))
            {
                // Resolving against this class's assembly ties the lookup to resources embedded
                // alongside GlobalFunctions.
                return ImageSource.FromResource(App.CurrentData.ResourceIcons[strImageName.Trim()].LogicalName, typeof(GlobalFunctions).GetTypeInfo().Assembly);
            }
            else
            {
                try
                {
                    ImageSource imgSource = ImageSource.FromResource(strImageName);
                    // Caches the source under the requested name, so the next lookup of this name
                    // goes through the first branch using the entry's LogicalName.
                    AddImageSourceToDictionary(strImageName, new ImageFileCollection(strImageName, imgSource));
                    return imgSource;
                }
                catch (Exception exInvalid)
                {
                    //do nothing
                }
            }
            // Reached only when the fallback load threw, so callers must handle a null source.
            return null;
        }

        /// <summary>
        /// Chooses 1 or 2 for image scaling. On Android, a density of 1.5 or less gives 1 and
        /// anything higher gives 2, so 1.5 gives 1 and 2.0 gives 2. Every other platform gets 2
        /// without asking for the density.
        /// </summary>
        public static double ReturnScaleFactorForImages()
        {
            // Resolved on every call, including on platforms where it is not used; on Android it
            // must be registered or the density call fails.
            IPhoneFunctions iFunc = DependencyService.Get<IPhoneFunctions>();
            if (Device.RuntimePlatform == Device.Android)
            {
                if (iFunc.GetDensity() <= 1.5)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                return 2;
            }
        }

        public static FileImageSource LoadFileImage(string strImageName)
        {
            // A null result, for an unknown image or a failed load, is passed on as null without a
            // cast; so is a source that is not a file image, such as a registered resource icon.
            ImageSource imgSource = LoadImage(strImageName);
            if (imgSource != null)
            {
                return imgSource as FileImageSource;
            }
            return null;
        }

        /// <summary>
        /// Returns false for an empty name or when loading throws, leaving the image's Source
        /// unchanged. It returns true once a source is assigned, even a null one for an unknown
        /// name, so true means only that a load ran.
        /// </summary>
        public static bool LoadImageFileToImage(Image imgRef, string strImageName)
        {
            try
            {
                if (strImageName != string.Empty)
                {
                    imgRef.Source = LoadImage(strImageName);
                    return true;
                }
            }
            catch (Exception exInvalidFile)
            {
                //skip 
            }

            return false;
        }
        #endregion
        #region "Calendar Display Functions"

        /// <summary>
        /// Converts the string template from the server into an enumerable list of strings for the items we will populate in the calendar screens.
        /// This needs to be recalculated any time we get the calendar settings from the server.
        /// </summary>
        public static List<string> GetCalendarTemplate() {
            return App.CurrentAppInfo.CalendarDisplayFormat.Split('|').ToList();
        }

        /// <summary>
        /// This passes back a list of strings that will be displayed on the bottom label in the calendar. Each field name will be replaced with its value in the form. No range checking or error handling is done in this function. See the server form for error handling notes.
        /// </summary>
        /// <param name="cal"></param>
        /// <returns></returns>
        public static void GenerateCalendarTextLines(ref StudioMobile.ViewModels.ItemViewModel cal, List<string> lines) {
            foreach (string s in lines) {
                CalendarTextLine ctl = BuildCalendarTextLine(ref cal, s);
                if (ctl != null) {
                    cal.TextLines.Add(ctl);
                }
            }
        }

        /// <summary>
        /// Parses one template into a styled line. An optional leading '*' entry sets bold, italic
        /// and size. Each remaining ';' entry names a field, optionally followed by ',' and a
        /// bracket character. For example "JobNumber;TaskCode,(" with values J1 and T2 gives "J1
        /// (T2)". Fields with empty values are skipped along with their brackets and spacing.
        /// </summary>
        public static CalendarTextLine BuildCalendarTextLine(ref StudioMobile.ViewModels.ItemViewModel cal, string strLineData) {
            // The line starts at the Medium label size with no font attributes. The third argument
            // tells whether the template mentions EmployeeName.
            CalendarTextLine ctl = new CalendarTextLine("", new LineProperties() { FontSize = SwLabel.ReturnFontSizeFromEnum(SwLabel.eTextSize.Medium) }, strLineData.Contains("EmployeeName"));
            string strReturnLine = string.Empty;
            try
            {                
                List<string> lines = strLineData.Split(';').ToList();

                if (lines.Count == 0)
                {
                    return null;        //don't add this item to the list
                }
                else
                {

                    //check for attributes string
                    if (lines[0].Substring(0, 1) == "*")
                    {
                        string strAttributesLine = lines[0]; //i.e. *I,8, NOTE: If lines[0] does not start with '*' then lines[0] is the employee name.

                        //remove from array
                        lines.RemoveAt(0);

                        List<string> attributesItems = strAttributesLine.Split(',').ToList();
                        if (attributesItems.Count > 0)
                        {
                            // Every character of the whole attribute entry is scanned, including
                            // digits and commas, which match no case; so "*BI,8" sets both bold
                            // and italic.
                            foreach (char attribute in strAttributesLine)
                            {
                                switch (attribute.ToString())
                                {
                                    case "*":
                                        break;
                                    case "B":
                                        ctl.LineProperties.FontAttributes |= FontAttributes.Bold;
                                        break;
                                    case "I":
                                        ctl.LineProperties.FontAttributes |= FontAttributes.Italic;
                                        break;
                                }
                            }
                        }

                        // The text after the first comma is the font size, so "*I,8" gives italic
                        // at size 8. Text that is not a number keeps the Medium size.
                        if (attributesItems.Count > 1)
                        {
                            double iFontSize = 10.0;
                            if (double.TryParse(attributesItems[1], out iFontSize))
                            {
                                ctl.LineProperties.FontSize = iFontSize;
                            }
                        }
                    }

                    string newLine = string.Empty;
                    foreach (string item in lines)
                    {
                        string val = string.Empty;
                        string prefix = string.Empty;
                        string suffix = string.Empty;

                        //so need to check first for square, paren, '*', etc brackets then check for ";"
                        List<string> groupAttributes = item.Split(',').ToList();
                        if (groupAttributes.Count > 0)
                        {
                            val = groupAttributes[0];

                            //get attributes from employee name
                            if (groupAttributes.Count > 1)
                            {
                                // Each character of the text after the comma is checked, and the
                                // last '[' or '(' found sets the bracket pair; any other character
                                // leaves the field unbracketed.
                                foreach (char prefixChar in groupAttributes[1].ToCharArray())
                                {
                                    switch (prefixChar.ToString())
                                    {
                                        case "[":
                                            prefix = "[";
                                            suffix = "]";
                                            break;
                                        case "(":
                                            prefix = "(";
                                            suffix = ")";
                                            break;
                                    }
                                }
                            }
                        }

                        // Field values come from the view model by name. Only a value exactly
                        // equal to empty is dropped, so a field the view model does not resolve
                        // still shows if it returns non-empty text.
                        string reqVal = cal.GetValueFromFieldName(val);
                        if (reqVal != string.Empty)
                        {
                            // A single space separates consecutive shown values, and none goes
                            // before the first one.
                            if (newLine != string.Empty)
                            {
                                newLine += " ";
                            }
                            newLine += prefix + reqVal + suffix;
                        }
                    }
                    strReturnLine += newLine;
                }
            }
            catch (Exception ex)
            {
                //do nothing
            }

            // Any exception above is swallowed, leaving an empty line with whatever font settings
            // were applied before the failure.
            ctl.Text = strReturnLine;
            return ctl;
        }
        #endregion
    }
}
