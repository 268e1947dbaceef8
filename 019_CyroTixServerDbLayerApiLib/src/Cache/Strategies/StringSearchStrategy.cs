/*
 * Caches the records that First returns for object-catalog tables when a query has no where text
 * and exactly one string argument on a string field. IsObjCatalogSearch decides whether a query
 * qualifies; RecordLoaded stores the loaded record and First serves it back, both under a key
 * built by CreateKey. The state is static, so all instances share one cache, and every access goes
 * through ObjCatCacheLock. A record event drops the whole table's entries, not single keys.
 */
using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache.Strategies
{
    /// <summary>
    /// Cached string-search query results
    ///
    /// Scope of validity:
    /// ObjCatalog                 String search
    /// </summary>
    public sealed class StringSearchStrategy : CacheStrategyAdapter
    {
        /// <summary>
        /// Maps a table number to an inner dictionary from CreateKey strings to records; lookups
        /// here pass null as the session argument.
        /// </summary>
        private static readonly QueryCacheDictionary<int, Dictionary<string, StateTableReader>>
            ObjCatalogCache = new QueryCacheDictionary<int, Dictionary<string, StateTableReader>>("StringSearchCache");
        
        /// <summary>
        /// Guards the outer cache and the inner Dictionary objects, which are only read and written
        /// under this lock.
        /// </summary>
        private static readonly object ObjCatCacheLock = new object();

        /// <summary>
        /// Stops only First and RecordLoaded; RecordEvent and ClearCache still run while it is set,
        /// so invalidation continues.
        /// </summary>
        public static bool Disabled;
        public static bool SessionsDisabled;

        public override bool First(int defTblNo, int parentIfTrans, string where, SqlArgSet values,
            FIdOrderSet order, IApiSession session, RestrictionSet set, ref StateTableReader result)
        {
            if (Disabled)
                return false;

            FIdArg argument = IsObjCatalogSearch(defTblNo, where, values);

            if (argument == null)
                return false;

            // Counted before the lookup, so each qualifying query is counted whether it hits or
            // not.
            AppStatistics.Increment(AppCounter.StringSearchCacheSessionCount);

            lock (ObjCatCacheLock)
            {
                // No inner dictionary means nothing has been stored for this table since it was
                // last removed or cleared.
                if (!ObjCatalogCache.Get(null, set, defTblNo, out var innerDict))
                    return false;

                // The cast cannot fail because IsObjCatalogSearch only returns arguments whose
                // value is a string.
                if (!innerDict.TryGetValue(CreateKey(order, argument.FId, (string) argument.Value), out var resultValue))
                    return false;

                AppStatistics.Increment(AppCounter.StringSearchCacheSessionCount);
                QueryCacheLog.LogFirstCached(GetType().Name, SecurityToken.FromThread(), defTblNo, parentIfTrans, where,
                    values, order, null, set, resultValue);
                result = resultValue;
                return true;
            }
        }

        public override void RecordLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet values,
            FIdOrderSet order,
            StateTableReader record, IApiSession session, RestrictionSet set)
        {
            if (Disabled)
                return;

            var argument = IsObjCatalogSearch(defTblNo, where, values);

            if (argument == null)
                return;

            lock (ObjCatCacheLock)
            {
                var innerDict = ObjCatalogCache.GetOrCreate(null, set, defTblNo,
                    () => new Dictionary<string, StateTableReader>());

                QueryCacheLog.LogRecordCached(GetType().Name, defTblNo, ifTransParentTblNo, where, values, order, record,
                    null, set);

                var key = CreateKey(order, argument.FId, (string) argument.Value);
                // The indexer overwrites, so a repeated load of the same key keeps the latest
                // record.
                innerDict[key] = record;
            }
        }

        /// <summary>
        /// Returns the single argument when the query qualifies, otherwise null: the where text
        /// must be null or empty, values must hold exactly one FIdArg with a string value, the
        /// table and field definitions must exist, and the table must be an object catalog whose
        /// field is typed as string.
        /// </summary>
        private static FIdArg IsObjCatalogSearch(int defTblNo, string where, SqlArgSet values)
        {
            if (!string.IsNullOrEmpty(where))
                return null;

            if (values == null || values.Count != 1 || !(values[0] is FIdArg argument && argument.Value is string))
                return null;

            var defDb = DefUtils.DefDb(defTblNo);

            if (defDb == null)
                return null;

            var field = defDb.FieldsFId(argument.FId);

            if (field == null)
                return null;

            // Object catalog tables qualify on any string field.
            if (defDb is DefDbObjCat && field.FieldType == FieldType.String)
                return argument;

            return null;
        }

        public override void RecordEvent(ChangeRangeAdapter cr, IApiSession session, IRecord record, EventType eventType)
        {
            if (QueryCacheFlags.CacheLogging)
                LogWrapper.Write($"QueryCache [RecordLoaded/StringSearchStrategy/Clear] ({record.Key.DefDbTableNo})",
                    LogCategories.Info);

            lock (ObjCatCacheLock)
            {
                // Drops every cached search for the changed record's table, whatever the event
                // type, because a changed record can affect the results of any string search on
                // that table.
                ObjCatalogCache.Remove(record.Key.DefDbTableNo);
            }
        }

        public static string CreateKey(FIdOrderSet order, int fkenn, string value)
        {
            // Example: field 12, no order and value "abc" give "12__abc"; with an order, its
            // string hash fills the middle slot.
            return fkenn + "_" + (order == null ? "" : order.GetStringHash()) + "_" + value;
        }

        public override void ClearCache()
        {
            lock (ObjCatCacheLock)
            {
                ObjCatalogCache.Clear();
            }
        }

        public static int CachedSessionCount
        {
            get
            {
                lock (ObjCatCacheLock)
                {
                    return ObjCatalogCache.SessionCount;
                }
            }
        }
    }
}
