using SQLite;
using Xamarin.Forms;

namespace StudioMobile.Models
{
    /// <summary>
    /// The app's stored settings, one key/value row each, in the device database.
    /// </summary>
    public class AppSettings
    {
        [PrimaryKey]
        public string SettingName { get; set; }

        public string SettingValue { get; set; }

        /// <summary>
        /// Returns the device database with the table for T in place.
        /// </summary>
        internal static SQLiteConnection OpenTable<T>()
        {
            SQLiteConnection db = DependencyService.Get<ISQLite>().GetConnection();
            db.CreateTable<T>();
            return db;
        }

        /// <summary>
        /// A missing setting, or one stored as null, reads as "".
        /// </summary>
        public static string ReturnSettingValue(string strSettingName)
        {
            return OpenTable<AppSettings>().Find<AppSettings>(strSettingName)?.SettingValue ?? "";
        }

        public static void InsertOrUpdateRecord(string strSettingName, string strSettingValue)
        {
            OpenTable<AppSettings>().InsertOrReplace(new AppSettings { SettingName = strSettingName, SettingValue = strSettingValue });
        }
    }
}
