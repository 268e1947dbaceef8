/*
 * Callback signature for OnMessageReceived: the message comes first, the source channel second.
 */
using CyroTix.Server.Network.Lib.Message;

namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnMessageHandler(TransportMessage msg, ICommunicationChannel source);
}
