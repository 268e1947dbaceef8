/*
 * Collects per-session changes to totals kept in columns of parent records for their child tables,
 * then writes them to the database and to the StateTableManager cache. AddInfo nets repeated
 * changes for the same parent record and child table into one delta. Commit runs the updates
 * through the session's execution handle, while CommitNoTransaction sends them straight to the
 * connection pool. Both generate one UPDATE per pending item, push the grouped deltas to
 * StateTableManager, then mark the items committed so a later commit skips them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Lib.Db
{
    internal static class SpeedupColumnManager
    {
        internal static void AddInfo(IApiSession session, StateTableKey key, int childTblNo, int count)
        {
            var apiSession = session as ApiSession;
            // Only an ApiSession carries the pending list; any other session type throws.
            if (apiSession == null) throw new InvalidOperationException("Falsche Session, darf nicht passieren");
            if (apiSession.SpeedupColumns == null) apiSession.SpeedupColumns = new List<SpeedupColumnItem>();
            SpeedupColumnItem found = apiSession.SpeedupColumns.FirstOrDefault(sc => sc.Key.UniqueId == key.UniqueId && sc.ChildTblNo == childTblNo);
            if (found == null)
            {
                apiSession.SpeedupColumns.Add(new SpeedupColumnItem(key, childTblNo, count));
                return;
            }
            // Deltas net out: adding +1 and later -1 for the same record and child table leaves 0,
            // and the item is dropped so no UPDATE is generated.
            found.Delta += count;
            if (found.Delta == 0)
                apiSession.SpeedupColumns.Remove(found);
        }

        internal static void CommitNoTransaction(List<SpeedupColumnItem> speedupColumns)
        {
            var itemsToUpdateSpeedupColumns = speedupColumns.FindAll(sc => sc.Committed == false);
            foreach (var sql in GenerateSqls(itemsToUpdateSpeedupColumns))
            {
                try
                {
                    // A failing statement is only logged, and the remaining statements still run.
                    DbConnectionPool.Pool(SecurityToken.FromThread().InstallId).ExecuteNonQuery(sql, true, false, false, 0, 2);
                }
                catch (Exception)
                {
                    LogWrapper.Write("unable to execute speedup column: " + sql, LogCategories.Error);
                }
            }
            UpdateStatetableManager(itemsToUpdateSpeedupColumns);
            foreach (var speedupColumnItem in itemsToUpdateSpeedupColumns)
            {
                speedupColumnItem.Committed = true;
            }
        }

        internal static void Commit(IApiSession session)
        {
            var apiSession = session as ApiSession;
            if (apiSession == null) throw new InvalidOperationException("Falsche Session, darf nicht passieren");
            if (apiSession.SpeedupColumns == null) return;
            var itemsToUpdateSpeedupColumns = apiSession.SpeedupColumns.FindAll(sc => sc.Committed == false);
            foreach (var statement in GenerateSqls(itemsToUpdateSpeedupColumns))
            {
                try
                {
                    // Any failure is logged and rethrown as ArgumentException, which stops the
                    // loop before the cache update and before the items are marked committed.
                    apiSession.SqlExecutionHandle.ExecuteNonQuery(statement, 0, 0);
                }
                catch (Exception e)
                {
                    LogWrapper.Write("unable to execute speedup column: " + statement, LogCategories.Error);
                    throw new ArgumentException("unable to execute speedup column: " + statement, e);
                }
            }
            UpdateStatetableManager(itemsToUpdateSpeedupColumns);
            foreach (var speedupColumnItem in itemsToUpdateSpeedupColumns)
            {
                speedupColumnItem.Committed = true;
            }
        }

        private static List<Statement> GenerateSqls(List<SpeedupColumnItem> items)
        {
            var sqls = new List<Statement>();
            foreach (var item in items)
            {
                // IsUc items adjust column 100001; others adjust 100000 plus the child table
                // number, so child table 7 gives column 100007. isnull treats an empty column as 0
                // before the delta is added, and the row is chosen by G matching the record id
                // passed as @f999.
                var leftSide = item.IsUc
                    ? $"#column({@item.ParentTblNo},100001)# = isnull(#Column({@item.ParentTblNo},100001)#,0) + {@item.Delta}"
                    : $"#column({item.ParentTblNo},{100000 + item.ChildTblNo})# = isnull(#Column({item.ParentTblNo},{100000 + item.ChildTblNo})#,0) + {item.Delta}";
                var sqlString = $"UPDATE #Table({@item.ParentTblNo})# SET {leftSide} WHERE G=@f999";
                sqls.Add(new Statement(sqlString, new Dictionary<string, object> { { "@f999", @item.RecordId } }));
            }
            return sqls;
        }

        private static void UpdateStatetableManager(List<SpeedupColumnItem> items)
        {
            var deltas = GetDeltas(items);
            StateTableManager.Instance().UpdateSpeedupColumns(deltas);
        }

        /// <summary>
        /// Groups deltas by parent record UniqueId and sums them per column. For example, two items
        /// for the same record and child table 7 with deltas 2 and -1 yield {100007: 1}.
        /// </summary>
        private static List<Tuple<StateTableKey, Dictionary<int, int>>> GetDeltas(List<SpeedupColumnItem> items)
        {
            var retVal = new List<Tuple<StateTableKey, Dictionary<int, int>>>();
            foreach (var item in items)
            {
                var id = item.Key.UniqueId;
                var column = item.IsUc ? 100001 : 100000 + item.ChildTblNo;
                var tuple =
                    retVal.FirstOrDefault(t => t.Item1.UniqueId == id);

                if (tuple == null)
                {
                    tuple = new Tuple<StateTableKey, Dictionary<int, int>>(item.Key,
                        new Dictionary<int, int> { { column, item.Delta } });
                    retVal.Add(tuple);
                }
                else
                {
                    int currentAmount;
                    if (tuple.Item2.TryGetValue(column, out currentAmount))
                        tuple.Item2[column] = currentAmount + item.Delta;
                    else
                        tuple.Item2[column] = item.Delta;
                }
            }
            return retVal;
        }
    }
}
