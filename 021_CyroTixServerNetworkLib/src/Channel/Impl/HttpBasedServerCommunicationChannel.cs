/*
 * Server-side channel that only routes outgoing messages: Send passes each message to the handler
 * given at construction and returns its result. ReadUntil returns null and Reconnect does nothing.
 * The Id comes from the caller instead of being generated. Close raises OnClose then OnClosePost
 * without changing IsClosed, which is always false.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;

namespace CyroTix.Server.Network.Lib.Channel.Impl
{
    public class HttpBasedServerCommunicationChannel : ICommunicationChannel
    {
        /// <summary>
        /// Called synchronously on the sending thread; its return value becomes Send's result.
        /// </summary>
        private readonly Func<TransportMessage, long> _msgHandler;
        public Guid Id { get; }

        public HttpBasedServerCommunicationChannel(Guid channelId, Func<TransportMessage, long> msgHandler)
        {
            Id = channelId;
            _msgHandler = msgHandler;
        }

        public void Close()
        {
            OnClose?.Invoke(this);
            OnClosePost?.Invoke(this);
        }

        public TransportMessage ReadUntil(Guid msgId)
        {
            return null;
        }

        /// <summary>
        /// postInit has no default value on this class, so direct calls must pass an argument, even
        /// null.
        /// </summary>
        public void Start(Action postInit)
        {
            postInit?.Invoke();
        }

        public void Reconnect(Action<ICommunicationChannel> channelInit = null)
        {
            
        }


        public long Send(TransportMessage msg)
        {
            return _msgHandler.Invoke(msg);
        }

        public bool IsClosed => false;

        public IDictionary<string, object> Payload { get; }

        public TransportReturnMessage ReturnMessage { get; private set; }

        public string SenderMachineName { get; set; }

        public string SenderProcess { get; set; }

        public int SenderProcessId { get; set; }

        public string ReceiverProcess { get; set; }

        public int ReceiverProcessId { get; set; }

        public string ReceiverMachineName { get; set; }

        public event OnChannelClosed OnClose;
        public event OnChannelClosed OnClosePost;
        public event OnMessageHandler OnMessageReceived;
    }
}
