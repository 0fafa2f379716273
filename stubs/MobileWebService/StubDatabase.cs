// Stand-in for the app's mobile web service: the SQLite database it answers from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EvdaVia.DynamicObjects;
using Microsoft.Data.Sqlite;

namespace MobileWebService
{
    /// <summary>
    /// Opens connections to the stub's SQLite file, runs SQL files and turns rows into typed
    /// dynamic objects.
    /// </summary>
    public class StubDatabase
    {
        /// <summary>
        /// The text form DATETIME values are stored in.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly string mConnectionString;

        /// <summary>
        /// Uses (and creates when missing) the SQLite file at the path.
        /// </summary>
        public StubDatabase(string databasePath)
        {
            string strFolder = Path.GetDirectoryName(Path.GetFullPath(databasePath));
            Directory.CreateDirectory(strFolder);
            mConnectionString = new SqliteConnectionStringBuilder
            {
                DataSource = databasePath,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false
            }.ToString();
        }

        /// <summary>
        /// Opens a new connection; the caller disposes it.
        /// </summary>
        public SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(mConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Runs every statement of a SQL file.
        /// </summary>
        public void RunFile(string sqlFilePath)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = File.ReadAllText(sqlFilePath);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Makes a command with its values bound as parameters $p0, $p1, ... in order.
        /// </summary>
        public static SqliteCommand Command(SqliteConnection conn, string sql, params object[] values)
        {
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("$p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// Reads every row as a dynamic object whose values are typed by the column's declared
        /// type (BIT/BOOLEAN as bool, DATETIME as DateTime) or else by the value's storage class.
        /// </summary>
        public static List<SwQtDynamicObject> ReadRows(SqliteDataReader reader)
        {
            List<SwQtDynamicObject> rows = new List<SwQtDynamicObject>();
            while (reader.Read())
            {
                SwQtDynamicObject row = new SwQtDynamicObject();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row.Properties.Add(new SwQtDynamicPropertyInstance { Name = reader.GetName(i), Value = TypedValue(reader, i) });
                }
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// One column's value, typed as ReadRows describes.
        /// </summary>
        public static object TypedValue(SqliteDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return null;
            }
            object value = reader.GetValue(ordinal);
            string strDeclared = reader.GetDataTypeName(ordinal).ToUpperInvariant();
            if (strDeclared == "BIT" || strDeclared == "BOOLEAN")
            {
                return ToBool(value);
            }
            if (strDeclared == "DATETIME" && value is string strDate)
            {
                DateTime dt;
                if (DateTime.TryParse(strDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                {
                    return dt;
                }
            }
            return value;
        }

        /// <summary>
        /// A stored flag as bool: non-zero numbers, "1" and "true" (any case) are true.
        /// </summary>
        public static bool ToBool(object value)
        {
            if (value is long lng)
            {
                return lng != 0;
            }
            if (value is double dbl)
            {
                return dbl != 0;
            }
            string strValue = Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim() ?? string.Empty;
            return strValue == "1" || strValue.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A column's text, empty for NULL.
        /// </summary>
        public static string Text(SqliteDataReader reader, int ordinal)
        {
            return reader.IsDBNull(ordinal) ? string.Empty : Convert.ToString(reader.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A DateTime in the stored text form.
        /// </summary>
        public static string FormatDateTime(DateTime dt)
        {
            return dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }
    }
}
