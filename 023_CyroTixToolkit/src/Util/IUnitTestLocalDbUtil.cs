/*
 * Declares operations on named databases of a local server: counting a table's records, checking
 * that databases and tables exist, dropping a database and running SQL.
 */
using CyroTix.MultiLang;

namespace CyroTix.Toolkit.Util
{
    public interface IUnitTestLocalDbUtil
    {
        string LocalServer { get; }
        int CountRecords(string dbName, string tblName, string where = "");
        bool DbExists(string dbName);
        bool TableExists(string dbName, string tblName);
        void DropLocalDb(string dbName);
        /// <summary>
        /// T is the type the single returned value is given as.
        /// </summary>
        T ExecuteScalar<T>(string dbName, string sql);
        void ExecuteNonQuery(string dbName, string sql);
    }
}
