/*
 * Caches the record arrays that All returns for unordered queries that filter on the OtransGuid
 * field, keyed by table number and that guid. RecordListLoaded stores a result, All serves it
 * back, and RecordEvent removes the entry for a changed StateTableUTransReader. The cache is
 * static and shared by all instances; unlike StringSearchStrategy, this class takes no lock of its
 * own.
 */
using System;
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
    /// UIdTRefVal        20003
    /// </summary>
    public sealed class UTransLoadingStrategy : CacheStrategyAdapter
    {
        /// <summary>
        /// Keyed by a GlobalKey of table number and OtransGuid; Get and Replace also receive the
        /// session and the restriction set.
        /// </summary>
        private static readonly QueryCacheDictionary<GlobalKey, StateTableReader[]>
            UTransKeyCache = new QueryCacheDictionary<GlobalKey, StateTableReader[]>("UTransLoadingCache");

        public static bool Disabled;

        public override bool All(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order,
            IApiSession session, RestrictionSet set, ref StateTableReader[] result)
        {
            if (Disabled)
                return false;

            // Ordered queries are neither served nor stored, so cached arrays only stand for
            // unordered results.
            if (order != null)
                return false;

            var argument = QueryCacheHelper.IsArg(where, values, FKenns.OtransGuid);

            // A null argument means the query does not qualify for this cache.
            if (argument == null)
                return false;

            AppStatistics.Increment(AppCounter.UTransLoadingCacheSessionCount);

            var arg = QueryCacheHelper.GuidFromObject(argument.Value);

            // The empty guid is rejected here and in RecordListLoaded, so no entry is ever stored
            // or looked up under it.
            if (arg == Guid.Empty)
                return false;

            if (!UTransKeyCache.Get(session, set, new GlobalKey(defTblNo, arg), out var resultValue))
                return false;

            AppStatistics.Increment(AppCounter.UTransLoadingCacheSessionCount);
            result = resultValue;
            return true;
        }

        public override void RecordListLoaded(int defTblNo, int ifTransParentTblNo, string where,
            SqlArgSet arguments, FIdOrderSet order,
            StateTableReader[] records, IApiSession session, RestrictionSet set)
        {
            if (Disabled)
                return;

            if (order != null)
                return;

            var argument = QueryCacheHelper.IsArg(where, arguments, FKenns.OtransGuid);

            if (argument == null)
                return;

            var arg = QueryCacheHelper.GuidFromObject(argument.Value);

            if (arg == Guid.Empty)
                return;

            // Replace overwrites any earlier array stored for the same key.
            UTransKeyCache.Replace(session, set, new GlobalKey(defTblNo, arg), records);
        }

        public override void RecordEvent(ChangeRangeAdapter cr, IApiSession session, IRecord record, EventType eventType)
        {
            if (Disabled)
                return;

            // Only UTrans records invalidate; other record types leave the cache untouched.
            if (!(record is StateTableUTransReader))
                return;

            // The unboxing cast requires the OtransGuid field to hold a Guid; that value rebuilds
            // the same GlobalKey that was used on load.
            var uniqueId = (Guid) StateTableAccess.GetFieldValue<object>(session, cr, (ReversibleChange) null,
                (int) FKenns.OtransGuid, record);
            // Remove is called without the session or the restriction set.
            UTransKeyCache.Remove(new GlobalKey(record.Key.DefDbTableNo, uniqueId));
        }

        public override void ClearCache()
        {
            UTransKeyCache.Clear();
        }

        public static int CachedSessionCount
        {
            get { return UTransKeyCache.SessionCount; }
        }
    }
}
