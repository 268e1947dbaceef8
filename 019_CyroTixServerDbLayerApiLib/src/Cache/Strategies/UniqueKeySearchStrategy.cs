/*
 * Caches the single record that First returns for queries that filter on the UniqueId field, keyed
 * by table number and that guid. RecordLoaded stores the record, First serves it, and RecordEvent
 * removes the entry that matches the changed record's own UniqueId. Every path first maps the
 * table number through GetRealTableNo, so a mirroring transaction table and its unmirrored table
 * share entries. The cache is static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db;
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
    /// Cached unique key queries based on sessions
    ///
    /// Scope of validity:
    /// ----------------
    /// Guid search        *
    /// </summary>
    public sealed class UniqueKeySearchStrategy : CacheStrategyAdapter
    {
        private static readonly QueryCacheDictionary<GlobalKey, StateTableReader>
            PrimaryKeyCache = new QueryCacheDictionary<GlobalKey, StateTableReader>("UniqueKeySearchCache");

        public static bool Disabled;

        public override bool First(int defTblNo, int parentIfTrans, string where, SqlArgSet values,
            FIdOrderSet order, IApiSession session, RestrictionSet set, ref StateTableReader result)
        {
            if (Disabled)
                return false;

            var argument = QueryCacheHelper.IsArg(where, values, FKenns.UniqueId);

            // A null argument means the query does not qualify for this cache.
            if (argument == null)
                return false;

            AppStatistics.Increment(AppCounter.UniqueKeySearchStrategyCacheSessionCount);

            var arg = QueryCacheHelper.GuidFromObject(argument.Value);

            if (arg == Guid.Empty)
                return false;

            // Normalized before the lookup so the key matches those written by RecordLoaded and
            // removed by RecordEvent, which normalize the same way.
            defTblNo = GetRealTableNo(defTblNo);
            if (!PrimaryKeyCache.Get(session, set, new GlobalKey(defTblNo, arg), out var resultValue))
                return false;

            AppStatistics.Increment(AppCounter.UniqueKeySearchStrategyCacheSessionCount);
            QueryCacheLog.LogFirstCached(GetType().Name, SecurityToken.FromThread(), defTblNo, parentIfTrans, where,
                values,
                order, session, set, resultValue);
            result = resultValue;
            return true;
        }

        public override void RecordLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet values,
            FIdOrderSet order,
            StateTableReader record, IApiSession session,
            RestrictionSet set)
        {
            if (Disabled)
                return;

            var argument = QueryCacheHelper.IsArg(where, values, FKenns.UniqueId);

            if (argument == null)
                return;

            defTblNo = GetRealTableNo(defTblNo);

            QueryCacheLog.LogRecordCached(GetType().Name, defTblNo, ifTransParentTblNo, where, values, order, record,
                session, set);
            // Replace overwrites any earlier record stored under the same table and guid.
            PrimaryKeyCache.Replace(session, set, new GlobalKey(defTblNo, QueryCacheHelper.GuidFromObject(argument.Value)),
                record);
        }

        /// <summary>
        /// Runs even when Disabled is set, so entries stored earlier are still removed.
        /// </summary>
        public override void RecordEvent(ChangeRangeAdapter cr, IApiSession session, IRecord record, EventType eventType)
        {
            var defTblNo = record.Key.DefDbTableNo;
            defTblNo = GetRealTableNo(defTblNo);

            // Uses the key's own UniqueId, so only the entry for this exact record is dropped.
            var uniqueKey = record.Key.UniqueId;
            PrimaryKeyCache.Remove(new GlobalKey(defTblNo, uniqueKey));
        }

        public override void ClearCache()
        {
            PrimaryKeyCache.Clear();
        }

        public static int CachedSessionCount
        {
            get { return PrimaryKeyCache.SessionCount; }
        }

        /// <summary>
        /// Returns the number unchanged for unknown tables, non-transaction tables and
        /// non-mirroring transactions; a mirroring transaction maps to its unmirrored table.
        /// Example: if table 210 mirrors table 110, 210 gives 110 and 110 stays 110.
        /// </summary>
        public static int GetRealTableNo(int tblNo)
        {
            if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tblNo, out var defDb))
                return tblNo;

            if (!(defDb is DefDbTrans trans))
                return tblNo;

            return trans.IsMirroringTrans ? trans.UnmirroredTrans.TableNo : tblNo;
        }
    }
}
