/*
 * Holds process-wide cache switches as mutable static fields. EvalCommandLine sets them, together
 * with the disable flags of three strategies, from command-line arguments and then logs the
 * results. QueryCache reads CacheEnabled on each lookup and load notification, and QueryCacheLog
 * reads CacheLogging.
 */
using CyroTix.Framework.Logging;
using CyroTix.Server.DbLayer.Api.Lib.Cache.Strategies;
using CyroTix.Toolkit;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache
{
    public static class QueryCacheFlags
    {
        public const string DisableCacheArg = "disablequerycache";
        public const string StringSearchStrategyDisabled = "DisableStringSearchCache";
        public const string StringSearchStrategySessionDisabled = "DisableStringSearchSessions";
        public const string UniqueKeySearchStrategyDisabled = "DisableUniqueKeySearchStrategy";
        public const string UTransLoadingStrategyDisabled = "DisableUTransLoadingStrategy";
        public const string LogCache = "logcache";

        /// <summary>
        /// EvalCommandLine changes neither this value nor MaximumKeepAliveTime.
        /// </summary>
        public static int MaximumCacheItems = 500;

        public static int MaximumKeepAliveTime = 100000;

        public static bool CacheEnabled = true;

        public static bool CacheLogging = false;

        /// <summary>
        /// Each flag depends only on whether ArgExist finds its argument, so a second call resets
        /// any flag whose argument is missing. For example, args without "disablequerycache" leave
        /// CacheEnabled true.
        /// </summary>
        public static void EvalCommandLine(string[] args)
        {
            CacheLogging = CommonString.ArgExist(args, LogCache);
            CacheEnabled = !CommonString.ArgExist(args, DisableCacheArg);
            StringSearchStrategy.Disabled = CommonString.ArgExist(args, StringSearchStrategyDisabled);
            StringSearchStrategy.SessionsDisabled = CommonString.ArgExist(args, StringSearchStrategySessionDisabled);
            UTransLoadingStrategy.Disabled = CommonString.ArgExist(args, UTransLoadingStrategyDisabled);
            UniqueKeySearchStrategy.Disabled = CommonString.ArgExist(args, UniqueKeySearchStrategyDisabled);

            // Logging runs after every flag is set, so the messages show the final values.
            LogWrapper.Write("Query Cache is enabled: " + CacheEnabled.ToString(), LogCategories.Info);
            LogWrapper.Write("[Flag] StringSearchStrategy Disabled: " + StringSearchStrategy.Disabled.ToString(), LogCategories.Info);
            LogWrapper.Write("[Flag] StringSearchStrategySessionCache Disabled: " + StringSearchStrategy.SessionsDisabled.ToString(), LogCategories.Info);
            LogWrapper.Write("[Flag] UniqueKeySearchStrategy Disabled: " + UniqueKeySearchStrategy.Disabled.ToString(), LogCategories.Info);
            LogWrapper.Write("[Flag] UTransLoadingStrategy Disabled: " + UTransLoadingStrategy.Disabled.ToString(), LogCategories.Info);
        }
    }
}
