using System;
using CyroTix.Server.Network.Lib.Message.Impl;

namespace CyroTix.Server.Network.Lib
{
    /// <summary>
    /// Process wide switches of the network layer. They are read on every use, so switching one at run time takes effect at once.
    /// </summary>
    public static class NetworkFlags
    {
        /// <summary>
        /// Old api behaviour: client calls skip the newer server side checks.
        /// </summary>
        public static bool OldApi { get; set; }

        /// <summary>
        /// Call messages carry the current client rule (for rule debugging on the server).
        /// </summary>
        public static bool UseRuleDebugging { get; set; }

        /// <summary>
        /// Locking log lines are written.
        /// </summary>
        public static bool LockLogging { get; set; }

        /// <summary>
        /// Channels keep sent messages until the peer confirms them, so they can be resent after a reconnect.
        /// </summary>
        public static bool ClientReconnect { get; set; }

        /// <summary>
        /// Optional hook that adjusts every outgoing call message before it is sent.
        /// </summary>
        public static Func<TransportCallMessage, TransportCallMessage> CallMessagePreparer { get; set; }

        /// <summary>
        /// Optional hook that adjusts every outgoing return message before it is sent.
        /// </summary>
        public static Func<TransportReturnMessage, TransportReturnMessage> ReturnMessagePreparer { get; set; }

        /// <summary>
        /// Hands the call message to the registered preparer; without one the message goes out as it is.
        /// </summary>
        public static TransportCallMessage PrepareCallMessage(TransportCallMessage message)
        {
            var preparer = CallMessagePreparer;
            return preparer == null ? message : preparer(message);
        }

        /// <summary>
        /// Hands the return message to the registered preparer; without one the message goes out as it is.
        /// </summary>
        public static TransportReturnMessage PrepareReturnMessage(TransportReturnMessage message)
        {
            var preparer = ReturnMessagePreparer;
            return preparer == null ? message : preparer(message);
        }
    }
}
