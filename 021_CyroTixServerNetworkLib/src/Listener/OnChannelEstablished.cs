/*
 * Callback signature that receives an established communication channel.
 */
using CyroTix.Server.Network.Lib.Channel;

namespace CyroTix.Server.Network.Lib.Listener
{
    public delegate void OnChannelEstablished(ICommunicationChannel channel);
}
