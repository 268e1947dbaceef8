/*
 * Keeps a process-wide, three-level dictionary of cached values (installation id, then package id,
 * then key) shared by all threads. Every method except SetCache takes the installation from the
 * calling thread's security token, so callers only ever see their own installation's entries.
 * WriteToCache builds missing levels on demand, while the read and remove paths just return when a
 * level is absent. Every access, including Count, runs under the single cacheLock.
 */
using System.Collections.Generic;
using CyroTix.Framework.Session;

namespace CyroTix.Server.DbLayer.ApiAdapter {
    /// <summary>
    /// In-memory cache of values, kept per installation and per package.
    /// </summary>
    public static class StorageMemoryCache {

        //InstallId -> PackageId -> Key -> Value
        static Dictionary<string, Dictionary<int, Dictionary<string, object>>> _cachedValues = new Dictionary<string, Dictionary<int, Dictionary<string, object>>>();
        /// <summary>
        /// The inner dictionaries are plain Dictionary instances with no thread safety of their
        /// own, so every method takes this lock for its whole body.
        /// </summary>
        static object cacheLock = new object();

        /// <summary>
        /// Returns quietly when the installation or package level is absent. Removing the last key
        /// leaves an empty package dictionary in place.
        /// </summary>
        public static void RemoveFromCache(int pkgId, string key) {
            lock (cacheLock) {
                Dictionary<int, Dictionary<string, object>> installCachedValues;
                if (!_cachedValues.TryGetValue(SecurityToken.InstallIdFromThread(), out installCachedValues))
                    return;

                Dictionary<string, object> scriptCache;
                if (!installCachedValues.TryGetValue(pkgId, out scriptCache))
                    return;
                scriptCache.Remove(key);
            }
        }

        /// <summary>
        /// Drops the package's whole key dictionary for the current installation in one step. An
        /// unknown installation or package is a no-op.
        /// </summary>
        public static void ClearPackagesValues(int pkgId) {
            lock (cacheLock) {
                Dictionary<int, Dictionary<string, object>> installCachedValues;
                if (!_cachedValues.TryGetValue(SecurityToken.InstallIdFromThread(), out installCachedValues))
                    return;

                installCachedValues.Remove(pkgId);
            }
        }

        /// <summary>
        /// A miss at any of the three levels gives false with ret set to null. A hit can still
        /// return a stored null with true, so callers must test the result and not ret.
        /// </summary>
        public static bool ReadFromCache(int pkgId, string key, out object ret) {
            lock (cacheLock) {
                Dictionary<int, Dictionary<string, object>> installCachedValues;
                if (!_cachedValues.TryGetValue(SecurityToken.InstallIdFromThread(), out installCachedValues)) {
                    ret = null;
                    return false;
                }

                Dictionary<string, object> scriptCache;
                if (!installCachedValues.TryGetValue(pkgId, out scriptCache)) {
                    ret = null;
                    return false;
                }

                object val;
                if (!scriptCache.TryGetValue(key, out val)) {
                    ret = null;
                    return false;
                }

                ret = val;
                return true;
            }
        }

        /// <summary>
        /// Creates the installation and package levels when missing, then sets the key, overwriting
        /// any earlier value. For example, writing (7, "a", 1) to an empty cache leaves install
        /// -&gt; {7 -&gt; {"a" -&gt; 1}}.
        /// </summary>
        public static void WriteToCache(int pkgId, string key, object value) {
            lock (cacheLock) {
                Dictionary<int, Dictionary<string, object>> installCachedValues;
                if (!_cachedValues.TryGetValue(SecurityToken.InstallIdFromThread(), out installCachedValues)) {
                    installCachedValues = new Dictionary<int, Dictionary<string, object>>();
                    _cachedValues[SecurityToken.InstallIdFromThread()] = installCachedValues;
                }

                Dictionary<string, object> scriptCache;
                if (!installCachedValues.TryGetValue(pkgId, out scriptCache)) {
                    scriptCache = new Dictionary<string, object>();
                    installCachedValues[pkgId] = scriptCache;
                }

                scriptCache[key] = value;
            }
        }

        /// <summary>
        /// Swaps in the caller's dictionary object itself as the given installation's level,
        /// discarding what was there. Later WriteToCache calls for that installation then add to
        /// that same object. Unlike the other methods, the installation comes from the argument and
        /// not from the thread.
        /// </summary>
        public static void SetCache(string installId, Dictionary<int, Dictionary<string, object>> values) {
            lock (cacheLock) {
                _cachedValues[installId] = values;
            }
        }

        /// <summary>
        /// Counts leaf keys across all installations, not only the current thread's. For example,
        /// one installation with packages holding 3 and 2 keys plus another holding 4 gives 9.
        /// </summary>
        public static int Count {
            get {
                lock (cacheLock) {
                    var ret = 0;
                    foreach (var dictKv in _cachedValues)
                        foreach (var sndKv in dictKv.Value)
                            ret += sndKv.Value.Count;
                    return ret;
                }
            }
        }
    }

} // end-of namespace CyroTix.Server.DbLayer.ApiAdapter
