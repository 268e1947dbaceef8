/*
 * Declares a provider of a SQLite SQLiteConnection for data access.
 */
using SQLite;
namespace CyroTix.Mobile.Interface.Service
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
