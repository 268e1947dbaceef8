/*
 * Keeps one IAppRuntime per install id and creates it on first request through the Unity
 * container, passing the id as the installId constructor parameter.
 */
using System.Collections.Generic;

using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;

using Unity.Resolution;

namespace ZalroNor
{
    public class AppRuntimeFactory
    {
        /// <summary>
        /// Every read and write goes through a lock on this dictionary.
        /// </summary>
        private static readonly Dictionary<string, IAppRuntime> Runtimes = new Dictionary<string, IAppRuntime>();

        public static IAppRuntime Instance()
        {
            return Instance(SecurityToken.FromThread());
        }

        public static IAppRuntime Instance(SecurityToken token)
        {
            return Instance(token.InstallId);
        }

        public static IAppRuntime Instance(string installId)
        {
            lock (Runtimes)
            {
                // The check and the creation happen under one lock, so calls for a new id made at
                // the same time get the same instance.
                if (Runtimes.ContainsKey(installId)) return Runtimes[installId];
                Runtimes[installId] = UnityBase.Resolve<IAppRuntime>(new ParameterOverride("installId", installId));
                return Runtimes[installId];
            }
        }

        public static bool InstanceExists(string installId)
        {
            lock (Runtimes)
            {
                return Runtimes.ContainsKey(installId);
            }
        }

        public static void ClearRuntimes()
        {
            lock (Runtimes)
            {
                // Later Instance calls resolve fresh runtimes; instances already handed out keep
                // their caches.
                Runtimes.Clear();
            }
        }
    }
}
