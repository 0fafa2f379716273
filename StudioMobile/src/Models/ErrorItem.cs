/*
 * Keeps logged errors as rows of an ErrorItem table keyed by ErrorId. Each call goes through
 * AppSettings.OpenTable, which creates the table when it is missing, so every method works on a
 * new database.
 */
using System.Collections.Generic;
using SQLite;

namespace StudioMobile.Models
{
    /// <summary>
    /// An error the app logged, kept in the device database until the logs are cleared.
    /// </summary>
    public class ErrorItem
    {
        [PrimaryKey]
        public string ErrorId { get; set; }

        public string ErrorTimestamp { get; set; }

        public string ErrorInformation { get; set; }

        public string ErrorDebugLog { get; set; }

        public string ErrorExtraData { get; set; }

        public string ErrorDeviceInfo { get; set; }

        public static void InsertOrUpdate(ErrorItem error)
        {
            // An existing row with the same ErrorId is replaced, so reusing an id overwrites the
            // earlier error.
            AppSettings.OpenTable<ErrorItem>().InsertOrReplace(error);
        }

        public static List<ErrorItem> GetAllRecords()
        {
            return AppSettings.OpenTable<ErrorItem>().Table<ErrorItem>().ToList();
        }

        public static void ClearRecords()
        {
            // Removes every row but keeps the table.
            AppSettings.OpenTable<ErrorItem>().DeleteAll<ErrorItem>();
        }
    }
}
