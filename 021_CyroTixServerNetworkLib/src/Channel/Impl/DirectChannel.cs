/*
 * A channel that moves no data: Send returns 0, ReadUntil returns null, Close and Reconnect do
 * nothing, and IsClosed stays false. Start only runs the postInit callback, and the class never
 * raises its events.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Message;

namespace CyroTix.Server.Network.Lib.Channel.Impl
{
    public class DirectChannel : ICommunicationChannel
    {
        /// <summary>
        /// The only state kept; values stored through Payload persist, unlike assignments to the
        /// identity properties.
        /// </summary>
        private Dictionary<string, object> _payloads = new Dictionary<string, object>();

        public Guid Id { get; } = Guid.NewGuid();

        #region events

        public event OnChannelClosed OnClose;

        public event OnChannelClosed OnClosePost;

        public event OnMessageHandler OnMessageReceived;

        #endregion

        #region impl

        public long Send(TransportMessage msg)
        {
            return 0;
        }

        public TransportMessage ReadUntil(Guid msgId)
        {
            return null;
        }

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


        public bool IsClosed => false;

        public IDictionary<string, object> Payload => _payloads;

        #endregion

        #region properties

        /// <summary>
        /// The identity properties return fixed values (Environment.MachineName for names, 0 for
        /// process ids), and their setters discard assignments.
        /// </summary>
        public string SenderMachineName
        {
            get => Environment.MachineName;
            set { }
        }

        public string SenderProcess
        {
            get => Environment.MachineName;
            set { }
        }

        public int SenderProcessId
        {
            get => 0;
            set { }
        }

        public string ReceiverProcess
        {
            get => Environment.MachineName;
            set { }
        }

        public int ReceiverProcessId
        {
            get => 0;
            set { }
        }

        public string ReceiverMachineName
        {
            get => Environment.MachineName;
            set { }
        }

        #endregion
    }
}
