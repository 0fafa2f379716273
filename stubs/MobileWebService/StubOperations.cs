// Stand-in for the app's mobile web service: the operations the app calls, answered from SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EvdaVia.DynamicObjects;
using EvdaVia.MobileWebService;
using Microsoft.Data.Sqlite;

namespace MobileWebService
{
    /// <summary>
    /// One public method per operation of IStudioMobileWebService, named as the operation and
    /// taking its parameters; StubServer calls them by name.
    /// </summary>
    public class StubOperations
    {
        /// <summary>
        /// What every licence call answers.
        /// </summary>
        public const string LicenceRefusal = "This stand-in licence server issues no licences.";

        private readonly StubDatabase mDatabase;

        /// <summary>
        /// Answers from the given database.
        /// </summary>
        public StubOperations(StubDatabase database)
        {
            mDatabase = database;
        }

        #region Database Calls

        /// <summary>
        /// The service's version text, with the SQLite version it runs on.
        /// </summary>
        public string GetServiceVersion()
        {
            using (SqliteConnection conn = mDatabase.Open())
            using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT sqlite_version()"))
            {
                return "MobileWebService stand-in 1.0 (SQLite " + cmd.ExecuteScalar() + ")";
            }
        }

        /// <summary>
        /// Runs the app's SQL as written and returns its rows; a failing statement comes back in
        /// ResultError.
        /// </summary>
        public SwQtMobileServiceResult GetDataTableFromSql(string authKey, int userId, string sql, int customerAccountNumber)
        {
            try
            {
                using (SqliteConnection conn = mDatabase.Open())
                using (SqliteCommand cmd = StubDatabase.Command(conn, sql))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    return Result(StubDatabase.ReadRows(reader));
                }
            }
            catch (Exception ex)
            {
                return ErrorResult("The query failed.", ex.Message);
            }
        }

        /// <summary>
        /// Runs the view CalendarEventsEx for a date range and a comma-separated employee list.
        /// </summary>
        public SwQtMobileServiceResult ExecuteTzView(int intCustomerAccountNumber, int intUserId, string strFormName, SwQtDynamicDataVariable ddvViewParams)
        {
            if (strFormName != "CalendarEventsEx")
            {
                return ErrorResult("Unknown view.", $"View '{strFormName}' was not found.");
            }
            DateTime dtStart = ddvViewParams?["DateRangeStart"] is DateTime dtFrom ? dtFrom : DateTime.MinValue;
            DateTime dtEnd = ddvViewParams?["DateRangeEnd"] is DateTime dtTo ? dtTo : DateTime.MaxValue;
            List<object> values = new List<object> { StubDatabase.FormatDateTime(dtStart), StubDatabase.FormatDateTime(dtEnd) };
            foreach (string strId in Convert.ToString(ddvViewParams?["EmployeeIdList"]).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                long lngId;
                if (long.TryParse(strId, NumberStyles.Integer, CultureInfo.InvariantCulture, out lngId))
                {
                    values.Add(lngId);
                }
            }
            string strIds = string.Join(", ", Enumerable.Range(2, values.Count - 2).Select(i => "$p" + i));
            try
            {
                using (SqliteConnection conn = mDatabase.Open())
                using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT * FROM CalendarEventsEx WHERE EventDateTime >= $p0 AND EventDateTime <= $p1 "
                    + $"AND EmployeeID IN ({strIds}) ORDER BY EventDateTime, EventID", values.ToArray()))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    return Result(StubDatabase.ReadRows(reader));
                }
            }
            catch (SqliteException ex)
            {
                return ErrorResult("Failed to query view.", ex.Message);
            }
        }

        /// <summary>
        /// Every employee group with its employees.
        /// </summary>
        public SwQtEmployeeGroupListContract GetEmployeeGroups(int customerAccountNumber, int userId)
        {
            SwQtEmployeeGroupListContract result = new SwQtEmployeeGroupListContract();
            using (SqliteConnection conn = mDatabase.Open())
            using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT G.GroupID, G.GroupName, E.EmployeeID, E.FirstName, E.LastName FROM EmployeeGroups G "
                + "LEFT JOIN EmployeeGroupMembers M ON M.GroupID = G.GroupID LEFT JOIN Employees E ON E.EmployeeID = M.EmployeeID "
                + "ORDER BY G.GroupName, G.GroupID, E.LastName, E.FirstName"))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    int intGroupId = reader.GetInt32(0);
                    SwQtEmployeeGroupContract group = result.EmployeeGroups.LastOrDefault();
                    if (group == null || group.GroupId != intGroupId)
                    {
                        group = new SwQtEmployeeGroupContract { GroupId = intGroupId, GroupName = StubDatabase.Text(reader, 1) };
                        result.EmployeeGroups.Add(group);
                    }
                    if (!reader.IsDBNull(2))
                    {
                        group.EmployeeList.Add(new SwQtEmployeeContract { EmployeeId = reader.GetInt32(2), FirstName = StubDatabase.Text(reader, 3), LastName = StubDatabase.Text(reader, 4) });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Stores an error the app reports and returns its id.
        /// </summary>
        public string LogMobileError(string strErrorId, DateTime dt, string strDeviceInfo, string strErrorMessage, string strDebugLog, string strExtraData, string strParseMethod)
        {
            using (SqliteConnection conn = mDatabase.Open())
            using (SqliteCommand cmd = StubDatabase.Command(conn, "INSERT INTO MobileErrors (ErrorId, ErrorDateTime, DeviceInfo, ErrorMessage, DebugLog, ExtraData, ParseMethod) "
                + "VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6)", strErrorId, StubDatabase.FormatDateTime(dt), strDeviceInfo, strErrorMessage, strDebugLog, strExtraData, strParseMethod))
            {
                cmd.ExecuteNonQuery();
            }
            return strErrorId;
        }

        #endregion

        #region Projects and Files

        /// <summary>
        /// Every project.
        /// </summary>
        public SwQtProjectListContract GetProjectList(int customerAccountNumber, int userId)
        {
            SwQtProjectListContract result = new SwQtProjectListContract();
            using (SqliteConnection conn = mDatabase.Open())
            using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT Id, Name, Type, Status, JobQuote, ViewProjectTree, ViewNetworkTree FROM Projects ORDER BY Name, Id"))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.ProjectList.Add(new SwQtProjectItem
                    {
                        Id = reader.GetInt32(0),
                        Name = StubDatabase.Text(reader, 1),
                        Type = StubDatabase.Text(reader, 2),
                        Status = StubDatabase.Text(reader, 3),
                        JobQuote = StubDatabase.Text(reader, 4),
                        ViewProjectTree = !reader.IsDBNull(5) && StubDatabase.ToBool(reader.GetValue(5)),
                        ViewNetworkTree = !reader.IsDBNull(6) && StubDatabase.ToBool(reader.GetValue(6))
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// The project's project and network trees, each node with its children, properties and
        /// file count; a tree without a root is null.
        /// </summary>
        public SwQtProjectGraphContract GetProjectGraph(int customerAccountNumber, int userId, int projectId)
        {
            SwQtProjectGraphContract result = new SwQtProjectGraphContract();
            using (SqliteConnection conn = mDatabase.Open())
            {
                using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT COUNT(*) FROM Projects WHERE Id = $p0", projectId))
                {
                    if (Convert.ToInt64(cmd.ExecuteScalar()) == 0)
                    {
                        result.ErrorMessage = $"Project {projectId} was not found.";
                        return result;
                    }
                }
                Dictionary<int, SwQtProjectGraphNodeContract> nodes = new Dictionary<int, SwQtProjectGraphNodeContract>();
                List<(SwQtProjectGraphNodeContract Node, long? ParentId, string TreeType)> links = new List<(SwQtProjectGraphNodeContract, long?, string)>();
                using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT N.Qtnid, N.ParentQtnid, N.TreeType, N.Name, N.ImageFileName, "
                    + "(SELECT COUNT(*) FROM Files F WHERE F.Qtnid = N.Qtnid) FROM ProjectNodes N WHERE N.ProjectId = $p0 ORDER BY N.DisplayOrder, N.Qtnid", projectId))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        SwQtProjectGraphNodeContract node = new SwQtProjectGraphNodeContract
                        {
                            Qtnid = reader.GetInt32(0),
                            ProjectId = projectId,
                            Name = StubDatabase.Text(reader, 3),
                            ImageFileName = StubDatabase.Text(reader, 4),
                            FileCount = reader.GetInt32(5)
                        };
                        nodes[node.Qtnid] = node;
                        links.Add((node, reader.IsDBNull(1) ? (long?)null : reader.GetInt64(1), StubDatabase.Text(reader, 2)));
                    }
                }
                foreach (var link in links)
                {
                    if (link.ParentId == null)
                    {
                        if (link.TreeType == "Project" && result.ProjectTreeRoot == null)
                        {
                            result.ProjectTreeRoot = link.Node;
                        }
                        else if (link.TreeType == "Network" && result.NetworkTreeRoot == null)
                        {
                            result.NetworkTreeRoot = link.Node;
                        }
                    }
                    else if (nodes.TryGetValue((int)link.ParentId.Value, out SwQtProjectGraphNodeContract parent))
                    {
                        parent.Children.Add(link.Node);
                    }
                }
                using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT P.Qtnid, P.PropertyCategory, P.PropertyName, P.PropertyValue FROM NodeProperties P "
                    + "JOIN ProjectNodes N ON N.Qtnid = P.Qtnid WHERE N.ProjectId = $p0 ORDER BY P.Qtnid, P.PropertyCategory, P.rowid", projectId))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        nodes[reader.GetInt32(0)].Properties.Add(ReadProperty(reader));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The files of a node of the project, with their properties.
        /// </summary>
        public SwQtFileListContract GetFileList(int customerAccountNumber, int userId, int projectId, int nodeId)
        {
            SwQtFileListContract result = new SwQtFileListContract();
            using (SqliteConnection conn = mDatabase.Open())
            {
                using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT F.FileId, F.FileName, F.FileSize, F.FileLastModified FROM Files F "
                    + "JOIN ProjectNodes N ON N.Qtnid = F.Qtnid WHERE F.Qtnid = $p0 AND N.ProjectId = $p1 ORDER BY F.FileName, F.FileId", nodeId, projectId))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object modified = StubDatabase.TypedValue(reader, 3);
                        result.FileList.Add(new SwQtFileItem
                        {
                            FileId = reader.GetInt32(0),
                            FileName = StubDatabase.Text(reader, 1),
                            FileSizeFormatted = FormatSize(reader.IsDBNull(2) ? 0 : reader.GetInt64(2)),
                            FileLastModified = modified is DateTime dt ? dt : DateTime.MinValue
                        });
                    }
                }
                foreach (SwQtFileItem file in result.FileList)
                {
                    using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT FileId, PropertyCategory, PropertyName, PropertyValue FROM FileProperties "
                        + "WHERE FileId = $p0 ORDER BY PropertyCategory, rowid", file.FileId))
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            file.FileProperties.Add(ReadProperty(reader));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A file's name, bytes and MIME type; an unknown id, or a file without content, sets
        /// ErrorMessage.
        /// </summary>
        public SwQtFileData GetFile(int customerAccountNumber, int intFileId)
        {
            SwQtFileData result = new SwQtFileData();
            using (SqliteConnection conn = mDatabase.Open())
            using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT FileName, MimeType, Content FROM Files WHERE FileId = $p0", intFileId))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                {
                    result.ErrorMessage = $"File {intFileId} was not found.";
                    return result;
                }
                result.FileName = StubDatabase.Text(reader, 0);
                result.MimeType = StubDatabase.Text(reader, 1);
                if (reader.IsDBNull(2))
                {
                    result.ErrorMessage = $"The server cannot find the file '{result.FileName}'.";
                    return result;
                }
                result.Data = (byte[])reader.GetValue(2);
            }
            return result;
        }

        #endregion

        #region Tz Forms

        /// <summary>
        /// A form's layout JSON as base64; an unknown name sets ResultError.
        /// </summary>
        public SwQtTzMobileFormResponse GetTzForm(int intCustomerAccountNumber, int intUserId, string strFormName)
        {
            SwQtTzMobileFormResponse result = new SwQtTzMobileFormResponse();
            using (SqliteConnection conn = mDatabase.Open())
            using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT LayoutJson FROM TzForms WHERE FormName = $p0", strFormName))
            {
                object layout = cmd.ExecuteScalar();
                if (layout == null || layout is DBNull)
                {
                    result.ResultError = new SwQtMobileServiceError { ErrorType = ErrorType.Exception, UserFriendlyMessage = "The form was not found.", DetailedErrorMessage = $"Form '{strFormName}' was not found." };
                }
                else
                {
                    result.FormData = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToString(layout, CultureInfo.InvariantCulture)));
                }
            }
            return result;
        }

        #endregion

        #region Sign-in and Licences

        /// <summary>
        /// Authorized with the user's id when the email and password match the Users table.
        /// </summary>
        public SwQtMobileGlobalLoginResponse GlobalLogin(string strEmailAddress, string strPassword, string deviceId, string devicePushId)
        {
            int intUserId = FindUser(strEmailAddress, strPassword);
            return new SwQtMobileGlobalLoginResponse { IsAuthorized = intUserId > 0, UserID = intUserId };
        }

        /// <summary>
        /// A row holding the UserID when the sign-in matches, else ResultError.
        /// </summary>
        public SwQtMobileServiceResult LocalLogin(int customerAccountNumber, string emailAddress, string password, string deviceId, string devicePushId)
        {
            int intUserId = FindUser(emailAddress, password);
            if (intUserId <= 0)
            {
                return ErrorResult("Invalid email address or password.", "No user matches that email address and password.");
            }
            SwQtDynamicObject row = new SwQtDynamicObject();
            row.Properties.Add(new SwQtDynamicPropertyInstance { Name = "UserID", Value = (long)intUserId });
            return Result(new List<SwQtDynamicObject> { row });
        }

        /// <summary>
        /// The sign-in as GlobalLogin; the licence part always refuses.
        /// </summary>
        public SwQtMobileLoginLicenseResponse GlobalLicenseLogin(int customerAccountNumber, string emailAddress, string password, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            SwQtMobileGlobalLoginResponse login = GlobalLogin(emailAddress, password, deviceInfo?.DeviceID, deviceInfo?.PushNotificationID);
            SwQtMobileLoginLicenseResponse result = new SwQtMobileLoginLicenseResponse(new SwQtMobileLicenseInformation()) { LoginResponse = login };
            if (login.IsAuthorized)
            {
                result.LicenseInformation = Refusal();
                result.DetailedErrorMessage = new SwQtMobileErrorMessage(LicenceRefusal);
            }
            return result;
        }

        /// <summary>
        /// Always refuses.
        /// </summary>
        public SwQtMobileLicenseInformation RegisterLicense(int CustomerAccountNumber, SwQtMobileLicenseRequest licenseRequest, SwQtMobileDeviceInfo deviceInfo)
        {
            return Refusal();
        }

        /// <summary>
        /// Always refuses.
        /// </summary>
        public SwQtMobileLicenseInformation VerifyLicense(int CustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return Refusal();
        }

        /// <summary>
        /// Always refuses.
        /// </summary>
        public SwQtMobileLicenseInformation UpdateLicense(int CustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return Refusal();
        }

        /// <summary>
        /// Always refuses.
        /// </summary>
        public SwQtMobileLicenseInformation GiveBackLicense(int CustomerAccountNumber, int intUserId, SwQtMobileLicenseInformation licenseInfo, SwQtMobileDeviceInfo deviceInfo)
        {
            return Refusal();
        }

        #endregion

        #region Helpers

        private int FindUser(string strEmailAddress, string strPassword)
        {
            using (SqliteConnection conn = mDatabase.Open())
            using (SqliteCommand cmd = StubDatabase.Command(conn, "SELECT UserID FROM Users WHERE EmailAddress = $p0 COLLATE NOCASE AND Password = $p1", strEmailAddress ?? string.Empty, strPassword ?? string.Empty))
            {
                object id = cmd.ExecuteScalar();
                return id == null || id is DBNull ? 0 : Convert.ToInt32(id, CultureInfo.InvariantCulture);
            }
        }

        private static SwQtMobileLicenseInformation Refusal()
        {
            return new SwQtMobileLicenseInformation { IsValidated = false, DetailedErrorMessage = new SwQtMobileErrorMessage(LicenceRefusal) };
        }

        private static SwQtMobileServiceResult Result(List<SwQtDynamicObject> rows)
        {
            SwQtMobileServiceResult result = new SwQtMobileServiceResult();
            result.DataCollections.Add(new SwQtMobileDataCollection { Data = rows });
            return result;
        }

        private static SwQtMobileServiceResult ErrorResult(string strUserMessage, string strDetail)
        {
            return new SwQtMobileServiceResult { ResultError = new SwQtMobileServiceError { ErrorType = ErrorType.Exception, UserFriendlyMessage = strUserMessage, DetailedErrorMessage = strDetail } };
        }

        private static SwQtProperties ReadProperty(SqliteDataReader reader)
        {
            return new SwQtProperties { PropertyCategory = StubDatabase.Text(reader, 1), PropertyName = StubDatabase.Text(reader, 2), PropertyValue = StubDatabase.Text(reader, 3) };
        }

        private static string FormatSize(long lngBytes)
        {
            string[] units = { "bytes", "KB", "MB", "GB" };
            double dblSize = lngBytes;
            int intUnit = 0;
            while (dblSize >= 1024 && intUnit < units.Length - 1)
            {
                dblSize /= 1024;
                intUnit++;
            }
            return intUnit == 0 ? $"{lngBytes} bytes" : dblSize.ToString("0.0", CultureInfo.InvariantCulture) + " " + units[intUnit];
        }

        #endregion
    }
}
