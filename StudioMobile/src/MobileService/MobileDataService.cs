/*
 * Wraps the mobile web service client with one async method per remote call: login, license
 * handling, error logging, SQL and view queries, employee groups, projects, files and forms. Most
 * calls fill in the customer account number and user ID from App.CurrentUserInfo, so that user
 * info must be set first. Each client call except the one in GetServiceVersion sits in a try block
 * whose catch returns an object of the method's own result type carrying the exception message.
 * Callers therefore check error fields rather than catch exceptions. DataFunctions builds a fresh
 * instance for each load, and each instance holds one client plus the platform phone functions.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using StudioMobile;
using StudioMobile.Models;
using EvdaVia;
using EvdaVia.MobileWebService;
using EvdaVia.DynamicObjects;

namespace StudioMobile.MobileService
{
    internal class MobileDataService
    {
        /// <summary>
        /// Client used for every remote call, created once per instance in the constructor.
        /// </summary>
        SwQtMobileWebServiceClient mServiceClient;
        /// <summary>
        /// Platform service resolved through DependencyService. LoginUser reads the device ID and
        /// type from it, and a failed read lands in that method's error result.
        /// </summary>
        IPhoneFunctions mPhoneFunctions;

        //Default web service destination
        public const string MobileWebSvcServerAddress = "mws.example";

        //Constructor using just an Address:Port combined string
        public MobileDataService (string serviceAddressAndPort)
        {
            // Both constructors create the client for the given endpoint and then fetch the phone
            // functions.
            mServiceClient = SwQtMobileWebServiceClient.CreateServiceClient (serviceAddressAndPort);
            mPhoneFunctions = DependencyService.Get<IPhoneFunctions> ();
        }

        //Constructor using address and port (integer)
        public MobileDataService (string serviceAddress, int port)
        {
            mServiceClient = SwQtMobileWebServiceClient.CreateServiceClient (serviceAddress, port);
            mPhoneFunctions = DependencyService.Get<IPhoneFunctions> ();
        }
        /************************************
        MWS operational functions
    ************************************/
        public async Task<SwQtMobileServiceResult> LoginUser (string userName, string password)
        {
            try
            {
                // Sends the current user's account number along with the device ID and type. On
                // failure, ResultError carries the exception message as both the detailed and the
                // user-friendly text.
                return await mServiceClient.LocalLogin (App.CurrentUserInfo.CustomerAccountNumberInt (), userName, password, mPhoneFunctions.ReturnDeviceID (), mPhoneFunctions.ReturnDeviceType ().ToString ());
            }
            catch (Exception e)
            {
                return new SwQtMobileServiceResult { ResultError = new SwQtMobileServiceError { DetailedErrorMessage = e.Message, UserFriendlyMessage = e.Message, ErrorType = ErrorType.Exception } };
            }
        }

        public async Task<SwQtMobileLoginLicenseResponse> LoginLicenseUser (string strEmailAddress, string strPassword, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            try
            {
                return await mServiceClient.GlobalLicenseLogin (App.CurrentUserInfo.CustomerAccountNumberInt (), strEmailAddress, strPassword, licenseInfo, deviceInfo);
            }
            catch (Exception e)
            {
                // On failure the response still wraps the passed licenseInfo, but its
                // LicenseInformation is replaced by an empty one and the message goes in
                // DetailedErrorMessage.
                return new SwQtMobileLoginLicenseResponse (licenseInfo) { LicenseInformation = new SwQtMobileLicenseInformation (), DetailedErrorMessage = new SwQtMobileErrorMessage (e.Message) };
            }
        }

        public async Task<SwQtMobileLicenseInformation> VerifyLicense (int intCustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            try
            {
                // The license calls take the account number and user ID as parameters instead of
                // reading App.CurrentUserInfo. Each failure returns a new license object that
                // holds only the error message.
                return await mServiceClient.VerifyLicense (intCustomerAccountNumber, intUserId, licenseInfo, deviceInfo);
            }
            catch (Exception e)
            {
                return new SwQtMobileLicenseInformation { DetailedErrorMessage = new SwQtMobileErrorMessage (e.Message) };
            }
        }

        public async Task<SwQtMobileLicenseInformation> RegisterLicense (int intCustomerAccountNumber, SwQtMobileLicenseRequest licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            try
            {
                return await mServiceClient.RegisterLicense (intCustomerAccountNumber, licenseInfo, deviceInfo);
            }
            catch (Exception e)
            {
                return new SwQtMobileLicenseInformation { DetailedErrorMessage = new SwQtMobileErrorMessage (e.Message) };
            }
        }

        public async Task<SwQtMobileLicenseInformation> UpdateLicense (int intCustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            try
            {
                return await mServiceClient.UpdateLicense (intCustomerAccountNumber, intUserId, licenseInfo, deviceInfo);
            }
            catch (Exception e)
            {
                return new SwQtMobileLicenseInformation { DetailedErrorMessage = new SwQtMobileErrorMessage (e.Message) };
            }
        }

        public async Task<SwQtMobileLicenseInformation> GiveBackLicense (int intCustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            try
            {
                return await mServiceClient.GiveBackLicense (intCustomerAccountNumber, intUserId, licenseInfo, deviceInfo);
            }
            catch (Exception e)
            {
                return new SwQtMobileLicenseInformation { DetailedErrorMessage = new SwQtMobileErrorMessage (e.Message) };
            }
        }

        public async Task<string> LogError (ErrorItem error)

        {
            try
            {
                // The error is stamped with the UTC time of sending, not the time it happened. Any
                // exception here, including one from reading the error's fields, yields an empty
                // string, so a failed log attempt does not throw to the caller.
                return await mServiceClient.LogMobileError (error.ErrorId, DateTime.UtcNow, error.ErrorDeviceInfo, error.ErrorInformation, error.ErrorDebugLog, error.ErrorExtraData, string.Empty);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public async Task<SwQtMobileServiceResult> GetDataTableForSql (string strSql, int intCustomerAccountNumber)
        {
            try
            {
                // The account number comes in as a parameter, while the user ID is read from
                // App.CurrentUserInfo. DataFunctions passes CustomerAccountNumberInt() here.
                return await mServiceClient.GetDataTableFromSql (string.Empty, App.CurrentUserInfo.UserID, strSql, intCustomerAccountNumber);
            }
            catch (Exception e)
            {
                return new SwQtMobileServiceResult { ResultError = new SwQtMobileServiceError { DetailedErrorMessage = e.Message, UserFriendlyMessage = e.Message, ErrorType = ErrorType.Exception } };
            }
        }

        public async Task<SwQtEmployeeGroupListContract> GetUserAndGroupList (int customerAccountNumber)
        {
            try
            {

                // On failure the contract's ErrorMessage holds the exception text; the file,
                // project and graph calls below follow the same pattern.
                return await mServiceClient.GetEmployeeGroups (customerAccountNumber, App.CurrentUserInfo.UserID);
            }
            catch (Exception e)
            {
                return new SwQtEmployeeGroupListContract { ErrorMessage = e.Message };
            }
        }

        public async Task<SwQtFileData> GetFile (int fileId)
        {
            try
            {
                // These calls parse CustomerAccountNumber with Int32.Parse inside the try. A
                // non-numeric or null account number therefore comes back as an error result, not
                // an exception.
                return await mServiceClient.GetFile (Int32.Parse (App.CurrentUserInfo.CustomerAccountNumber), fileId);
            }
            catch (Exception e)
            {
                return new SwQtFileData { ErrorMessage = e.Message };
            }
        }

        //Gets a list of available projects
        public async Task<SwQtProjectListContract> GetProjectList ()
        {
            try
            {
                return await mServiceClient.GetProjectList (Int32.Parse (App.CurrentUserInfo.CustomerAccountNumber), App.CurrentUserInfo.UserID);
            }
            catch (Exception e)
            {
                return new SwQtProjectListContract { ErrorMessage = e.Message };
            }
        }

        //Gets a graph of the passed project
        public async Task<SwQtProjectGraphContract> GetProjectGraph (int projectId)
        {
            try
            {
                return await mServiceClient.GetProjectGraph (Int32.Parse (App.CurrentUserInfo.CustomerAccountNumber), App.CurrentUserInfo.UserID, projectId);
            }
            catch (Exception e)
            {
                return new SwQtProjectGraphContract { ErrorMessage = e.Message };
            }
        }

        //Gets a list of files attached to an node or an empty list
        public async Task<SwQtFileListContract> GetFileList (int projectId, int nodeId)
        {
            try
            {
                return await mServiceClient.GetFileList (Int32.Parse (App.CurrentUserInfo.CustomerAccountNumber), App.CurrentUserInfo.UserID, projectId, nodeId);
            }
            catch (Exception e)
            {
                return new SwQtFileListContract { ErrorMessage = e.Message };
            }
        }

        public async Task<SwQtMobileServiceResult> ExecuteTzView (string viewName, SwQtDynamicDataVariable viewParams)
        {
            try
            {
                return await mServiceClient.ExecuteTzView (Int32.Parse (App.CurrentUserInfo.CustomerAccountNumber), App.CurrentUserInfo.UserID, viewName, viewParams);
            }
            catch (Exception e)
            {
                // A failed view query returns an exception-type error with a fixed friendly text
                // and a detailed message naming the view. For example, a failure in
                // CalendarEventsEx gives 'Failed to query view "CalendarEventsEx": ' followed by
                // the exception message.
                var result = new SwQtMobileServiceResult ();
                result.ResultError.ErrorType = ErrorType.Exception;
                result.ResultError.UserFriendlyMessage = "Failed to query view";
                result.ResultError.DetailedErrorMessage = String.Format ("Failed to query view \"{0}\": {1}", viewName, e.Message);
                return result;
            }
        }

        public async Task<SwQtTzMobileFormResponse> GetTzForm (string strFormName)
        {
            try
            {
                return await mServiceClient.GetTzForm (Int32.Parse (App.CurrentUserInfo.CustomerAccountNumber), App.CurrentUserInfo.UserID, strFormName);
            }
            catch (Exception e)
            {
                // Same error shape as ExecuteTzView, naming the form instead of the view.
                var result = new SwQtTzMobileFormResponse ();
                result.ResultError.ErrorType = ErrorType.Exception;
                result.ResultError.UserFriendlyMessage = "Failed to query form";
                result.ResultError.DetailedErrorMessage = String.Format ("Failed to query form \"{0}\": {1}", strFormName, e.Message);
                return result;
            }
        }

        public async Task<SwQtMobileServiceResult> ExecuteCalendarEventsExView (string employeeList, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime), long eventId = 0)
        {
            // Builds the parameter schema the CalendarEventsEx view takes: a start date, an end
            // date and an employee ID list. It then fills those values in.
            var dynamicClass = new SwQtDynamicClass ();
            dynamicClass.CreateProperty<DateTime> ("DateRangeStart");
            dynamicClass.CreateProperty<DateTime> ("DateRangeEnd");
            dynamicClass.CreateProperty<string> ("EmployeeIdList");
            var viewParams = new SwQtDynamicDataVariable (dynamicClass);
            viewParams["DateRangeStart"] = startDate;
            // An unset end date becomes DateTime.MaxValue and an unset start stays
            // DateTime.MinValue. A call with only employeeList therefore passes the widest
            // possible range.
            viewParams["DateRangeEnd"] = endDate == default(DateTime) ? DateTime.MaxValue : endDate;
            viewParams["EmployeeIdList"] = employeeList;
            // Request failures come back through ExecuteTzView's error result, not as exceptions.
            return await ExecuteTzView ("CalendarEventsEx", viewParams);
        }

        public async Task<string> GetServiceVersion ()
        {
            // Unlike the other calls, this one has no try block, so service failures reach the
            // caller as exceptions.
            return await mServiceClient.GetServiceVersion ();
        }
    }
}
