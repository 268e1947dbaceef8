/*
 * Writes a lock-related message to the log under the lock category, prefixed with "[Locking] ",
 * only while the network lock-logging flag is on; otherwise the message is dropped.
 */
using System.Runtime.CompilerServices;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.DbLayer.Api.Locking;
using CyroTix.Framework.Logging;
using CyroTix.Toolkit;

namespace CyroTix.Server.DbLayer.Api.Locking {
    public static class LockLogWrapper {

        public static void Write(string message)
        {
            if (NetworkFlags.LockLogging)
            {
                LogWrapper.Write("[Locking] " + message, LogCategories.Lock);
            }
        }
    }
}
