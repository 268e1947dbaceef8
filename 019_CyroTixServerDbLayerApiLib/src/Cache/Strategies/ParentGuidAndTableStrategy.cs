/*
 * Caches single rows for queries with an empty where and exactly two FIdArg arguments, the first
 * with FId 999 and the second with FId 4. Rows are kept per context and table number in a
 * QueryCacheDictionary, whose value is an inner dictionary keyed by the two argument values.
 * RecordLoaded fills that dictionary and First reads it. Any insert, update or delete on a table
 * drops that table's entry in every context. DictLock guards the inner dictionaries, which are
 * used outside QueryCacheDictionary's own lock.
 */
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache.Strategies
{
    public sealed class ParentGuidAndTableStrategy : CacheStrategyAdapter
    {        
        private static readonly QueryCacheDictionary<int, Dictionary<string, StateTableReader>> GuidAndParentTblCache = new QueryCacheDictionary<int, Dictionary<string, StateTableReader>>("ParentGuidAndTable");
        /// <summary>
        /// Get hands out the inner dictionary itself, so reads and writes on it have to be
        /// serialised by this lock.
        /// </summary>
        private static readonly object DictLock = new object();
        
        public override bool First(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet set, ref StateTableReader result)
        {
            var args = ParentGuidAndTblArgs(where, values);
            if (args == null)
            {
                return false;
            }

            lock (DictLock)
            {
                Dictionary<string, StateTableReader> guidAndParentDict;
                if (!GuidAndParentTblCache.Get(session, set, defTblNo, out guidAndParentDict))
                {
                    return false;
                }

                // Argument values "a" and 7 give the key "a_7"; RecordLoaded builds its key the
                // same way.
                var key2 = args[0].Value + "_" + args[1].Value;
                return guidAndParentDict.TryGetValue(key2, out result);
            }
        }

        public override void RecordLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet values, FIdOrderSet order, StateTableReader record, IApiSession session, RestrictionSet set)
        {
            var args = ParentGuidAndTblArgs(where, values);
            if (args == null)
            {
                return;
            }

            lock (DictLock)
            {
                Dictionary<string, StateTableReader> guidAndParentDict;
                // On first use in this context, an empty inner dictionary for the table is created
                // and registered.
                if (!GuidAndParentTblCache.Get(session, set, defTblNo, out guidAndParentDict))
                {
                    guidAndParentDict = new Dictionary<string, StateTableReader>();
                    GuidAndParentTblCache.Replace(session, set, defTblNo, guidAndParentDict);
                }

                var key2 = args[0].Value + "_" + args[1].Value;
                // A later load with the same two values overwrites the stored row.
                guidAndParentDict[key2] = record;
            }
        }

        public override void RecordEvent(ChangeRangeAdapter cr, IApiSession session, IRecord record, EventType eventType)
        {
            lock (DictLock)
            {
                // Invalidation is per table, whatever the event type or the changed row; Remove
                // clears the entry in all contexts.
                GuidAndParentTblCache.Remove(record.Key.DefDbTableNo);
            }
        }

        public override void ClearCache()
        {
            lock (DictLock)
            {
                GuidAndParentTblCache.Clear();
            }
        }

        /// <summary>
        /// Returns both arguments in order when the query matches the shape, and null otherwise.
        /// Swapped order, a third argument or a non-empty where does not match.
        /// </summary>
        public static FIdArg[] ParentGuidAndTblArgs(string @where, SqlArgSet values)
        {
            if (!string.IsNullOrEmpty(@where))
            {
                return null;
            }

            if (values == null || values.Count != 2 || !(values[0] is FIdArg sqlArg1) || !(values[1] is FIdArg sqlArg2))
            {
                return null;
            }

            const int val1Guid = 999;
            const int val2TableNo = 4;
            var fid1 = sqlArg1.FId;
            var fid2 = sqlArg2.FId;            
            
            if (fid1 != val1Guid || fid2 != val2TableNo)
            {
                return null;
            }

            return new[] {sqlArg1, sqlArg2};
        }
    }
}
