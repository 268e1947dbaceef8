/*
 * Contract for dispatching a message on a channel, and for hooks keyed by message Guid.
 * RegisterHook and UnregisterHook pair a channel with an id, and Hook takes the id and an int
 * timeout and returns a TransportMessage.
 */
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Message;
using System;

namespace CyroTix.Server.Network.Lib.Dispatcher
{
    public interface ICallDispatcher
    {
        void RegisterHook(ICommunicationChannel channel, Guid messageId);

        TransportMessage Hook(Guid messageId, int timeout);

        void UnregisterHook(ICommunicationChannel channel, Guid messageId);

        void Dispatch(TransportMessage msg, ICommunicationChannel channel);
    }
}
