/*
 * Runs statements directly on the connection pool of the thread's install, with no transaction.
 * Commit and Rollback therefore do nothing, and each statement takes effect as soon as it runs.
 */
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Restricts.Extension;

namespace CyroTix.Server.DbLayer.Lib.Db
{
    public class SqlExecutionHandle : ISqlExecutionHandle
    {
        public void Commit()
        {
        }

        public void Rollback()
        {
        }

        public List<Statement> SqlStatements
        {
            get { return _statements; }
        }

        private readonly List<Statement> _statements = new List<Statement>();

        public bool ExecuteNonQuery(Statement sql, int ifTransTableNo, int ifTransDefDbObjCatTableNo)
        {
            try
            {
                // A nonzero object/category table number swaps in cloned restriction options with
                // that parent option; 0 leaves them as they are. The parameter order here is
                // (transaction table, object/category table), the reverse of ExecuteQuery.
                if (ifTransDefDbObjCatTableNo != 0)
                    sql.RestrictionOptions = sql.RestrictionOptions.CloneAndChangeParentOption(ifTransDefDbObjCatTableNo, ifTransTableNo);
                DbConnectionPool.Pool(SecurityToken.FromThread().InstallId).ExecuteNonQuery(sql, true, false, false, 0, 0);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public DataSetRecordSet ExecuteQuery(Statement sql, int ifTransDefDbObjCatTableNo, int ifTransTableNo)
        {
            DbConnectionPool mtpl = DbConnectionPool.Pool(SecurityToken.FromThread().InstallId);
            if (ifTransDefDbObjCatTableNo != 0)
                sql.RestrictionOptions = sql.RestrictionOptions.CloneAndChangeParentOption(ifTransDefDbObjCatTableNo, ifTransTableNo);
            return mtpl.ExecuteQuery<DataSetRecordSet>(sql, true, false, 0);
        }
    }
}
