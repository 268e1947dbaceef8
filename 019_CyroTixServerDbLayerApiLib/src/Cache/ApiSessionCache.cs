/*
 * Defines the event kinds reported for records, a base cache strategy and a static session cache.
 * In the base strategy every lookup answers false, and every load and event hook does nothing.
 * Each lookup returns a bool together with a ref output, and the base leaves that output as it was
 * passed in. The load hooks take the same table number, where text, arguments, order, session and
 * restriction set as the lookups, plus the loaded data. ApiSessionCache's static members keep
 * nothing: Add reports false, Get returns null, GetCount returns zero and Remove does nothing.
 */
using System;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache
{
    public enum EventType
    {
        OnLoaded,
        OnInserted,
        OnUpdated,
        OnDeleted,
        OnStateChanged
    }

    /// <summary>
    /// Subclasses must implement ClearCache. Every other member has a neutral default, so a
    /// subclass overrides only the lookups and hooks it serves.
    /// </summary>
    public abstract class CacheStrategyAdapter
    {
        public abstract void ClearCache();

        /// <summary>
        /// The base never supplies a value: it returns false and does not write to result.
        /// </summary>
        public virtual bool Count(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet set, ref int result)
        {
            return false;
        }

        public virtual bool Exists(int defTblNo, int parentIfTrans, string where, SqlArgSet values, IApiSession session, RestrictionSet set, ref StateTableReader result)
        {
            return false;
        }

        public virtual bool First(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet set, ref StateTableReader result)
        {
            return false;
        }

        public virtual bool All(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet set, ref StateTableReader[] result)
        {
            return false;
        }

        /// <summary>
        /// Takes the All parameters plus start and count. Like the other lookups, the base returns
        /// false.
        /// </summary>
        public virtual bool Page(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order, int start, int count, IApiSession session, RestrictionSet set, ref StateTableReader[] result)
        {
            return false;
        }

        /// <summary>
        /// The load hooks receive a query's parameters together with the record, records or count
        /// it produced. The base ignores all of them.
        /// </summary>
        public virtual void RecordLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet values, FIdOrderSet order, StateTableReader record, IApiSession session, RestrictionSet set)
        {
            
        }

        public virtual void RecordListLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet arguments, FIdOrderSet order, StateTableReader[] records, IApiSession session, RestrictionSet set)
        {
            
        }

        public virtual void RecordCountLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet arguments, int count, IApiSession session, RestrictionSet set)
        {
            
        }

        public virtual void RecordPageLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet arguments, FIdOrderSet order, int start, int count, StateTableReader[] records, IApiSession session, RestrictionSet set)
        {
            
        }

        /// <summary>
        /// Receives a record change along with its ChangeRangeAdapter, the session and one
        /// EventType kind. The base does nothing with it.
        /// </summary>
        public virtual void RecordEvent(ChangeRangeAdapter cr, IApiSession session, IRecord record, EventType eventType)
        {

        }
    }

    public sealed class ApiSessionCache
    {
        public static void Remove(string key)
        {
        }

        /// <summary>
        /// Stores nothing and returns false, so a later Get for the same key still returns null.
        /// </summary>
        public static bool Add(string key, Object value)
        {
            return false;
        }

        public static Object Get(string key, string regionName = null)
        {
            return null;
        }

        public static long GetCount()
        {
            return 0;
        }
    }
}
