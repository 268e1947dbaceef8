/*
 * Delegate signatures for rewriting a DbCommand or an SQL string.
 */
using System.Data.Common;

namespace CyroTix.Db.Connectionlib.Pool
{
    public delegate DbCommand TransformQueryCommandDelegate(DbCommand input);

    public delegate void TransformQueryDelegate(string sql, out string transformedQuery);
}
