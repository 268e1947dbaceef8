/*
 * Hands out RestrictsDbLayer instances made by the Unity-resolved factory and caches one per
 * install id and column-error flag in a concurrent dictionary. The static constructor creates the
 * singleton factory wrapper and the cache, and registers a callback with CacheAggregator. That
 * callback clears the whole cache when given no install id. Otherwise it removes both flag
 * variants of that install.
 */
using System.Collections.Concurrent;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Toolkit.Cache;

namespace CyroTix.Restricts.Restriction
{
    public class UnityRestrictsDbLayerFactory : UnityBasedFactory<IRestrictsDbLayerFactory>
    {
        private static readonly UnityRestrictsDbLayerFactory Instance;

        private static readonly ConcurrentDictionary<string, RestrictsDbLayer> Cache;

        static UnityRestrictsDbLayerFactory()
        {
            Instance = new UnityRestrictsDbLayerFactory();

            // create cache
            Cache = new ConcurrentDictionary<string, RestrictsDbLayer>();

            // create cache invoke function
            CacheAggregator.Register(CacheType.Other, (SecurityToken token, string installId) =>
            {
                if (string.IsNullOrEmpty(installId))
                {
                    Cache.Clear();
                }
                else
                {
                    RestrictsDbLayer oldValue;
                    // These keys match the ones Create builds, because bool.ToString returns
                    // TrueString or FalseString. For example, install "abc" yields "abc_False" and
                    // "abc_True".
                    Cache.TryRemove(installId + "_" + bool.FalseString, out oldValue);
                    Cache.TryRemove(installId + "_" + bool.TrueString, out oldValue);
                }
            });
        }

        public UnityRestrictsDbLayerFactory() : base(null)
        {
        }

        public static RestrictsDbLayer Create(string installId, bool ignoreColumnErrors = false)
        {
            // create reproducable key
            var key = installId + "_" + ignoreColumnErrors.ToString();
            
            // Under concurrent first calls, GetOrAdd may run the factory more than once, but only
            // one layer is stored and returned for the key.
            return Cache.GetOrAdd(key, (newkey) =>
            {
                return Instance.Factory.Create(installId, ignoreColumnErrors);
            });
        }
    }
}
