/*
 * Pools GatewayCommunicationChannel instances in static queues keyed by host. GetChannel takes an
 * idle channel from that host's queue. If the queue is empty, it builds a channel for the host,
 * stamps it with the current process name, id and machine name, and starts it. FreeChannel puts a
 * channel back into the queue of the host it was created with. Channels built from a raw stream
 * have no host and go to the shared queue, which GetChannel(null) also draws from.
 */
using System.Collections.Concurrent;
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

        /// <summary>
        /// Null for channels built from a stream; FreeChannel uses it to pick the pool.
        /// </summary>
        private readonly string _host;

        public GatewayCommunicationChannel(string host) : base(host)
        {
            _host = host;
        }

        #region static

        /// <summary>
        /// Idle channels returned by FreeChannel that have no known host. GetChannel reuses a pooled
        /// channel only for the host it was opened to.
        /// </summary>
        private static readonly ThreadSafeQueue<GatewayCommunicationChannel> GatewayCommunicationChannels =
            new ThreadSafeQueue<GatewayCommunicationChannel>();

        /// <summary>
        /// One queue per host, created on first use by GetOrAdd; keys compare as exact strings, so
        /// differently spelled host names get separate pools.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ThreadSafeQueue<GatewayCommunicationChannel>> GatewayChannelsByHost =
            new ConcurrentDictionary<string, ThreadSafeQueue<GatewayCommunicationChannel>>();

        private static ThreadSafeQueue<GatewayCommunicationChannel> QueueFor(string host)
        {
            return host == null
                ? GatewayCommunicationChannels
                : GatewayChannelsByHost.GetOrAdd(host, _ => new ThreadSafeQueue<GatewayCommunicationChannel>());
        }

        /// <summary>
        /// The channel is queued as it is; the caller must not keep using it after freeing it.
        /// </summary>
        public static void FreeChannel(GatewayCommunicationChannel channel)
        {
            QueueFor(channel._host).Enqueue(channel);
        }

        public static GatewayCommunicationChannel GetChannel(string host)
        {
            return QueueFor(host).DequeueOrCreate(() =>
            {
                var currentProcess = System.Diagnostics.Process.GetCurrentProcess();

                var client = new GatewayCommunicationChannel(host)
                {
                    SenderProcess = currentProcess.ProcessName,
                    SenderProcessId = currentProcess.Id,
                    SenderMachineName = currentProcess.MachineName
                };
                // Started before being handed out, so a new channel is as ready as a reused one.
                client.Start();

                return client;
            });
        }

        #endregion
    }
}
