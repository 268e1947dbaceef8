/*
 * Writes info-level trace lines for cache activity, but only while QueryCacheFlags.CacheLogging is
 * set. Both methods return before building any message when logging is off.
 */
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache
{
    public static class QueryCacheLog
    {
        /// <summary>
        /// Takes the installation id from the thread's SecurityToken. Every other value is rendered
        /// through string interpolation, which shows null arguments as empty text.
        /// </summary>
        public static void LogRecordCached(string strategyName, int defTblNo, int ifTransParentTblNo, string where, SqlArgSet values, FIdOrderSet order, StateTableReader record, IApiSession session, RestrictionSet set)
        {
            if (!QueryCacheFlags.CacheLogging)
            {
                return;
            }
            
            LogWrapper.Write($"QueryCache [RecordLoaded/{strategyName}/Insert] ({SecurityToken.FromThread().InstallId};{defTblNo};{ifTransParentTblNo},{where},{values},{order},{record},{session},{set})", LogCategories.Info);
        }

        /// <summary>
        /// Unlike LogRecordCached, the installation id comes from the passed token, and result is
        /// logged in place of a record.
        /// </summary>
        public static void LogFirstCached(string strategyName, SecurityToken securityToken, int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet set, StateTableReader result)
        {
            if (!QueryCacheFlags.CacheLogging)
            {
                return;
            }
            
            LogWrapper.Write($"QueryCache [RecordLoaded/{strategyName}/First] ({securityToken.InstallId};{defTblNo};{parentIfTrans},{where},{values},{order},{result},{session},{set})", LogCategories.Info);
        }
    }
}
