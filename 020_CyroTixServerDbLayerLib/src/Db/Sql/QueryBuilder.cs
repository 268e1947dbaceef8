/*
 * Builds plain SELECT statements for a definition table looked up by number, with one method for
 * object/category tables and one for transaction tables; each first checks the number with
 * DefGuard.
 */
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Toolkit.Util;

namespace CyroTix.Server.DbLayer.Lib.Db.Sql
{
    public static class QueryBuilder
    {
        public static Statement CreateObjCatSelect(int defTblNo, int topCount, int mandantId, string where, string order)
        {
            DefGuard.IsObjCat("defTblNo should be a obj/cat tblno", defTblNo);
            var topString = string.Empty;
            // TOP is added only for positive counts. For example, 10 with where "A=1" gives
            // "SELECT TOP 10 * FROM <table> WHERE A=1", while 0 adds no row limit.
            if (topCount > 0)
                topString = "TOP " + topCount;
            DefDb tableDef = DefDbWorld.CreateDefDbWorld().Tables[defTblNo];

            var whereString = "";
            // Where and order texts are inserted as given; null or whitespace-only text adds no
            // clause.
            if (!Toolkit.Util.Util.IsNullOrWhitespaces(where))
            {
                whereString = " WHERE " + @where;
            }
            var orderbyString = "";
            if (!Toolkit.Util.Util.IsNullOrWhitespaces(order))
            {
                orderbyString = " ORDER BY " + order;
            }

            return new Statement($"SELECT {topString} * FROM {tableDef.DbTable}{whereString}{orderbyString}");
        }
        public static Statement CreateTransSelect(int transTblNo, int topCount, int mandantId, string where, string order)
        {
            DefGuard.IsTrans("transTblNo should be a trans tblno", transTblNo);
            var topString = string.Empty;
            if (topCount > 0)
                topString = "TOP " + topCount;
            // Same assembly as CreateObjCatSelect; only the DefGuard check differs.
            DefDb tableDef = DefDbWorld.CreateDefDbWorld().Tables[transTblNo];

            var whereString = "";
            if (!Toolkit.Util.Util.IsNullOrWhitespaces(where))
            {
                whereString = " WHERE " + @where;
            }
            var orderbyString = "";
            if (!Toolkit.Util.Util.IsNullOrWhitespaces(order))
            {
                orderbyString = " ORDER BY " + order;
            }

            return new Statement($"SELECT {topString} * FROM {tableDef.DbTable}{whereString}{orderbyString}");
        }
    }
}
