/*
 * Supplies an sqlite-net SQLiteConnection for local database access.
 */
using SQLite;

namespace StudioMobile.Models
{
    public interface ISQLite 
    {
        SQLiteConnection GetConnection();
    }
}
