/*
 * Routes cached-query lookups and load notifications through a fixed, ordered chain of cache
 * strategies. All, Page and First ask each strategy in turn and stop at the first one that fills
 * the ref result. The Record*Loaded methods run after a database load and reach every strategy, so
 * each can store what it recognises. Insert, update and delete events and ClearCache also reach
 * every strategy, so stale entries can be dropped. The shared state is the static StrategyList,
 * built once in the static constructor. QueryCacheFlags.CacheEnabled gates lookups and load
 * notifications, but not change events or clearing.
 */
using System;
using CyroTix.DefLib.Access.Struct.Db;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Cache.Strategies;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache
{
    public static class QueryCache
    {
        /// <summary>
        /// Order matters: lookups return the first strategy's hit, so earlier entries take
        /// precedence over later ones.
        /// </summary>
        private static readonly CacheStrategyAdapter[] StrategyList;
        
        /// <summary>
        /// Static constructor to initialize all cache strategies
        /// </summary>
        static QueryCache()
        {
            // The sequencer strategy is loaded at runtime by its assembly-qualified name rather
            // than referenced directly. An exception thrown here surfaces as a
            // TypeInitializationException on the first use of QueryCache, and the class then stays
            // unusable for the rest of the application domain.
            var sequencerStrategyType = Type.GetType("CyroTix.Server.DbLayer.Lib.Db.Sequence.SequencerCacheStrategy, cyrotix.server.dblayer.lib");
            if (sequencerStrategyType == null)
            {
                throw new ArgumentException("SequenceCacheStrategy type not found");
            }
            // Because of the as cast, the loaded type must derive from CacheStrategyAdapter to
            // give a usable entry.
            var sequencer = Activator.CreateInstance(sequencerStrategyType) as CacheStrategyAdapter;
            
            StrategyList = new CacheStrategyAdapter[]
            {
                sequencer,
                new UniqueKeySearchStrategy(), 
                new UTransLoadingStrategy(), 
                new StringSearchStrategy(),
                new ParentGuidAndTableStrategy()
            };
        }

        /// <summary>
        /// Returns true only when a strategy answered with the full result set in result. Returns
        /// false when caching is off or no strategy recognised the query shape.
        /// </summary>
        public static bool All(int defTblNo, int parentIfTrans, string where, SqlArgSet arguments, FIdOrderSet order, IApiSession session, RestrictionSet set, ref StateTableReader[] result)
        {
            if (!QueryCacheFlags.CacheEnabled)
            {
                return false;
            }

            // Stops at the first hit, so later strategies are not consulted once one returns true.
            foreach (var strategy in StrategyList)
            {
                if (strategy.All(defTblNo, parentIfTrans, where, arguments, order, session, set, ref result))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Same first-hit search as All, but for the row window given by start and count.
        /// </summary>
        public static bool Page(int defTblNo, int parentIfTrans, string where, SqlArgSet arguments, FIdOrderSet order, int start, int count, IApiSession session, RestrictionSet set, ref StateTableReader[] result)
        {
            if (!QueryCacheFlags.CacheEnabled)
            {
                return false;
            }

            foreach (var strategy in StrategyList)
            {
                if (strategy.Page(defTblNo, parentIfTrans, where, arguments, order, start, count, session, set, ref result))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Single-row variant: result receives one reader instead of an array.
        /// </summary>
        public static bool First(int defTblNo, int parentIfTrans, string where, SqlArgSet arguments, FIdOrderSet order, IApiSession session, RestrictionSet set, ref StateTableReader result)
        {
            if (!QueryCacheFlags.CacheEnabled)
            {
                return false;
            }

            foreach (var strategy in StrategyList)
            {
                if (strategy.First(defTblNo, parentIfTrans, where, arguments, order, session, set, ref result))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Called after a row has come from the database. Every strategy sees it and decides on its
        /// own whether the query shape is one it caches; no strategy stops the others.
        /// </summary>
        public static void RecordLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet arguments, FIdOrderSet order, StateTableReader record, IApiSession session, RestrictionSet set)
        {
            if (!QueryCacheFlags.CacheEnabled)
            {
                return;
            }

            foreach (var strategy in StrategyList)
            {
                strategy.RecordLoaded(defTblNo, ifTransParentTblNo, where, arguments, order, record, session, set);
            }
        }

        /// <summary>
        /// Broadcasts a loaded row count to all strategies, under the same CacheEnabled gate as the
        /// other load notifications.
        /// </summary>
        public static void RecordCountLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet arguments, int count, IApiSession session, RestrictionSet set)
        {
            if (!QueryCacheFlags.CacheEnabled)
            {
                return;
            }

            foreach (var strategy in StrategyList)
            {
                strategy.RecordCountLoaded(defTblNo, ifTransParentTblNo, where, arguments, count, session, set);
            }
        }

        /// <summary>
        /// Broadcasts a fully loaded result list to all strategies.
        /// </summary>
        public static void RecordListLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet arguments, FIdOrderSet order, StateTableReader[] records, IApiSession session, RestrictionSet set)
        {
            if (!QueryCacheFlags.CacheEnabled)
            {
                return;
            }

            foreach (var strategy in StrategyList)
            {
                strategy.RecordListLoaded(defTblNo, ifTransParentTblNo, where, arguments, order, records, session, set);
            }
        }
        
        /// <summary>
        /// Broadcasts a loaded page; start and count are passed along so a strategy can key the
        /// page by its window.
        /// </summary>
        public static void RecordPageLoaded(int defTblNo, int ifTransParentTblNo, string where, SqlArgSet arguments, FIdOrderSet order, int start, int count, StateTableReader[] records, IApiSession session, RestrictionSet set)
        {
            if (!QueryCacheFlags.CacheEnabled)
            {
                return;
            }

            foreach (var strategy in StrategyList)
            {
                strategy.RecordPageLoaded(defTblNo, ifTransParentTblNo, where, arguments, order, start, count, records, session, set);
            }
        }
        
        /// <summary>
        /// Runs whether or not CacheEnabled is set, so entries cached earlier are still invalidated
        /// after the cache is switched off at runtime.
        /// </summary>
        public static void InsertChange(IRecord record, ChangeRangeAdapter cr, IApiSession session)
        {
            foreach (var strategy in StrategyList)
            {
                strategy.RecordEvent(cr, session, record, EventType.OnInserted);
            }
        }
        
        /// <summary>
        /// Same broadcast as InsertChange, tagged as an update.
        /// </summary>
        public static void UpdateChange(IRecord record, ChangeRangeAdapter cr, IApiSession session)
        {
            foreach (var strategy in StrategyList)
            {
                strategy.RecordEvent(cr, session, record, EventType.OnUpdated);
            }
        }
        
        /// <summary>
        /// Same broadcast as InsertChange, tagged as a delete.
        /// </summary>
        public static void DeleteChange(IRecord record, ChangeRangeAdapter cr, IApiSession session)
        {
            foreach (var strategy in StrategyList)
            {
                strategy.RecordEvent(cr, session, record, EventType.OnDeleted);
            }
        }

        /// <summary>
        /// Also ignores CacheEnabled; each strategy empties its own store.
        /// </summary>
        public static void ClearCache()
        {
            foreach (var strategy in StrategyList)
            {
                strategy.ClearCache();
            }
        }
    }
}
