using System;
using System.Collections.Generic;
using System.Diagnostics;
using CyroTix.Server.Network.Lib.Message;

namespace CyroTix.Server.Network.Lib.Channel.Impl
{
    [DebuggerDisplay("ServerChannel: {SenderProcess}/{SenderProcessId}/{SenderMachineName} -> {ReceiverProcess}/{ReceiverProcessId}/{ReceiverMachineName}")]
    public class ServerCommunicationChannel : ICommunicationChannel
    {
        /// <summary>
        /// Shared instance describing the current process as both sender and receiver.
        /// </summary>
        public static ServerCommunicationChannel ServerChannel;

        static ServerCommunicationChannel()
        {
            ServerChannel = new ServerCommunicationChannel();
        }

        /// <summary>
        /// Sender and receiver are both the current process. Send, Close and Reconnect do nothing,
        /// and it never reports itself closed.
        /// </summary>
        public ServerCommunicationChannel()
        {
            Payload = new Dictionary<string, object>();
            Id = Guid.NewGuid();
            var process = System.Diagnostics.Process.GetCurrentProcess();

            SenderMachineName =  process.MachineName;
            SenderProcess = process.ProcessName;
            SenderProcessId =  process.Id;
            
            ReceiverMachineName = process.MachineName;
            ReceiverProcess = process.ProcessName;
            ReceiverProcessId = process.Id;
        }

        public long Send(TransportMessage msg)
        {
            return 0;
        }

#pragma warning disable CS0067
        public event OnChannelClosed OnClose;

        public event OnChannelClosed OnClosePost;

        public event OnMessageHandler OnMessageReceived;
#pragma warning restore CS0067

        public void Close()
        {
        }

        public void Start(Action postInit = null)
        {
            postInit?.Invoke();
        }

        public void Reconnect(Action<ICommunicationChannel> channelInit = null)
        {
            
        }

        public TransportMessage ReadUntil(Guid msgId)
        {
            return null;
        }

        public bool IsClosed => false;

        public IDictionary<string, object> Payload { get; }

        public Guid Id { get; }

        /// <summary>
        /// the process name of the sender to decide in cluster environments to which process send data
        /// </summary>
        public string SenderProcess { get; set; }

        /// <summary>
        /// the process id of the sender to decide in cluster environments to which process send data
        /// </summary>
        public int SenderProcessId { get; set; }

        /// <summary>
        /// the machine name of the sender to decide in cluster environments to which process send data
        /// </summary>
        public string SenderMachineName { get; set; }

        /// <summary>
        /// the process name of the target
        /// </summary>
        public string ReceiverProcess { get; set; }

        /// <summary>
        /// the process identifier of the target
        /// </summary>
        public int ReceiverProcessId { get; set; }

        /// <summary>
        /// The machine name of the target machine
        /// </summary>
        public string ReceiverMachineName { get; set; }
    }
}
