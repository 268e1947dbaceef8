/*
 * Contract for a message channel that sends TransportMessage values, raises OnClose, OnClosePost
 * and OnMessageReceived, and reads a message by Guid. It also carries a Guid id, a payload
 * dictionary, and the machine, process name and process id of both sender and receiver.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Message;

namespace CyroTix.Server.Network.Lib.Channel
{
    public interface ICommunicationChannel
    {
        long Send(TransportMessage msg);

        event OnChannelClosed OnClose;
        event OnChannelClosed OnClosePost;
        event OnMessageHandler OnMessageReceived;

        bool IsClosed { get; }

        IDictionary<string, object> Payload { get; }

        Guid Id { get; }

        TransportMessage ReadUntil(Guid msgId);

        void Close();

        void Start(Action postInit = null);

        string SenderMachineName { get; set; }
        string SenderProcess { get; set; }
        int SenderProcessId { get; set; }

        string ReceiverProcess { get; set; }
        int ReceiverProcessId { get; set; }
        string ReceiverMachineName { get; set; }

        /// <summary>
        /// channelInit is optional; when supplied, it is handed a channel.
        /// </summary>
        void Reconnect(Action<ICommunicationChannel> channelInit = null);
    }
}
