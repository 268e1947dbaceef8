/*
 * Saves and restores the script cache as a serialized file in a file store. Both operations use a
 * file named after the install id plus a fixed suffix. Persist writes with the thread's current
 * install id, and Load reads with the id the caller gives. Both catch every exception and log it,
 * so a failure never reaches the caller. Load signals a missing or unreadable file by returning
 * null.
 */
using System;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Process.Lib.Cache;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter;
using CyroTix.Toolkit.FileStore;
using Unity.Resolution;

namespace CyroTix.Mobile.Service
{
    public class ScriptCacheService : ILocalScriptCachePersister
    {
        public const string CacheFileName = "scriptcache.dat";

        public const string ScriptCacheUnityName = "ScriptCache";

        private static volatile IFileStore Store;

        #region ILocalScriptCachePersister Members

        public void Persist(ScriptCache cache)
        {
            try
            {
                // Writes to "installId_" plus the file name, the same path that Load reads.
                using (var stream = ScriptStore().LoadFileStreamForWriteAsync(SecurityToken.FromThread().InstallId + "_" + CacheFileName))
                {
                    // WaveFormatter writes the whole cache object graph into the stream, and
                    // disposing the stream ends the write.
                    WaveFormatter.Serialize(stream, cache);
                }
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "something went wrong during persisting script cache, Method: Persist");
            }
        }

        public ScriptCache Load(string installId)
        {
            try
            {
                var scriptStore = ScriptStore();
                var file = installId + "_" + CacheFileName;
                // A missing file skips deserialization and falls through to return null, just like
                // a failed read.
                if (scriptStore.Exists(file))
                {
                    using (var stream = scriptStore.LoadFileStreamForReadAsync(file))
                    {
                        // The cast throws if the file holds some other type; that exception is
                        // caught below and yields null.
                        return (ScriptCache) WaveFormatter.Deserialize(stream);
                    }
                }
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to load file scriptcache, Method: Load");
            }
            return null;
        }

        /// <summary>
        /// The store is resolved once and then cached in a static field. It is built with the
        /// install id of the first calling thread, and later calls reuse that same store even under
        /// a different install id.
        /// </summary>
        public static IFileStore ScriptStore()
        {
            if (Store == null)
            {
                Store = UnityBase.Resolve<IFileStore>(ScriptCacheUnityName,
                    new ParameterOverride("installId", SecurityToken.FromThread().InstallId));
            }
            return Store;
        }


        #endregion
    }
}
