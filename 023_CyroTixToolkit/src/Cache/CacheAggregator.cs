/*
 * Keeps a process-wide registry of cache callbacks keyed by CacheType and fires them on demand.
 * Register, Unregister and both invoke paths lock the same dictionary, and callbacks run while
 * that lock is held, so other threads wait until every callback returns.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Session;

namespace CyroTix.Toolkit.Cache
{
    public static class CacheAggregator
    {
        private static readonly Dictionary<CacheType, List<InvokeCacheFunctionDelegate>> Caches = new Dictionary<CacheType, List<InvokeCacheFunctionDelegate>>();

        public static void Register(CacheType type, InvokeCacheFunctionDelegate del)
        {
            lock (Caches)
            {
                if (!Caches.ContainsKey(type))
                    Caches[type] = new List<InvokeCacheFunctionDelegate>();

                // Duplicates are not checked, so a delegate registered twice runs twice per
                // invoke.
                Caches[type].Add(del);
            }
        }

        public static void Unregister(CacheType type, InvokeCacheFunctionDelegate del)
        {
            lock (Caches)
            {
                List<InvokeCacheFunctionDelegate> delegates;
                if (!Caches.TryGetValue(type, out delegates))
                    return;

                // Removes only the first matching entry, and an emptied list stays in the
                // dictionary.
                delegates?.Remove(del);
            }
        }
        
        public static void Invoke(CacheType type, String installId = null)
        {
            // A null installId falls back to the calling thread's token.
            installId = installId ?? SecurityToken.FromThread().InstallId;

            lock (Caches)
            {
                List<InvokeCacheFunctionDelegate> delegates;
                if (!Caches.TryGetValue(type, out delegates))
                {
                    return;
                }

                if (delegates == null)
                {
                    return;
                }

                // Looping over a copy lets a callback unregister itself on the same thread without
                // breaking the loop, since the lock is reentrant.
                foreach (var del in new List<InvokeCacheFunctionDelegate>(delegates))
                {
                    del.Invoke(SecurityToken.FromThread(), installId);
                }
            }
        }

        public static void InvokeAll(SecurityToken securityToken, String installId)
        {
            lock (Caches)
            {
                foreach (var kvp in Caches)
                {
                    foreach (var del in kvp.Value.ToArray())
                    {
                        del.Invoke(securityToken, installId);
                    }
                }
            }
        }
    }
}
