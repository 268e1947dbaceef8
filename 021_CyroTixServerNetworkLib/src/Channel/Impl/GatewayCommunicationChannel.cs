using System.Diagnostics;
using System.IO;
using CyroTix.Framework.Collection;

namespace CyroTix.Server.Network.Lib.Channel.Impl
{
    /// <summary>
    /// keeps a pool of stream channels to a gateway host
    /// </summary>
    public class GatewayCommunicationChannel : StreamBasedCommunicationChannel
    {
        public GatewayCommunicationChannel(Stream stream) : base(stream)
        {
        }

        public GatewayCommunicationChannel(string host) : base(host)
        {
        }

        #region static

        /// <summary>
        /// Idle channels returned by FreeChannel. GetChannel reuses any pooled channel regardless
        /// of the host it was opened to.
        /// </summary>
        private static readonly ThreadSafeQueue<GatewayCommunicationChannel> GatewayCommunicationChannels =
            new ThreadSafeQueue<GatewayCommunicationChannel>();

        public static void FreeChannel(GatewayCommunicationChannel channel)
        {
            GatewayCommunicationChannels.Enqueue(channel);
        }

        public static GatewayCommunicationChannel GetChannel(string host)
        {
            return GatewayCommunicationChannels.DequeueOrCreate(() =>
            {
                // Only newly created channels get the sender identity and are started. Pooled ones
                // are returned as they are.
                var currentProcess = System.Diagnostics.Process.GetCurrentProcess();

                var client = new GatewayCommunicationChannel(host)
                {
                    SenderProcess = currentProcess.ProcessName,
                    SenderProcessId = currentProcess.Id,
                    SenderMachineName = currentProcess.MachineName
                };
                client.Start();

                return client;
            });
        }

        #endregion
    }
}
