using System.IO;
using SQLite;
using StudioMobile.Models;

// Stand-in for the phone's SQLite database (ISQLite): one file, StudioMobile.db3, in the data
// folder, opened with sqlite-net and FullMutex since pages use it from worker threads. When the data
// folder changes the old file is closed and the new one opened.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The app's device database.
    /// </summary>
    public sealed class SQLiteStandIn : ISQLite
    {
        readonly object _lock = new object();
        SQLiteConnection _connection;

        /// <summary>
        /// The connection to the database file in the current data folder.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            lock (_lock)
            {
                string strPath = Path.Combine(ConsolePlatform.DataFolder, "StudioMobile.db3");
                if (_connection == null || _connection.DatabasePath != strPath)
                {
                    _connection?.Close();
                    Directory.CreateDirectory(ConsolePlatform.DataFolder);
                    _connection = new SQLiteConnection(strPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
                }
                return _connection;
            }
        }

        /// <summary>
        /// Closes the database file, if open.
        /// </summary>
        public void Close()
        {
            lock (_lock)
            {
                _connection?.Close();
                _connection = null;
            }
        }
    }
}
