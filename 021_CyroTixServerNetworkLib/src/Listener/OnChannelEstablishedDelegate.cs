/*
 * Callback signature passing the ListenerAdapter source together with a channel.
 */
using CyroTix.Server.Network.Lib.Channel;

namespace CyroTix.Server.Network.Lib.Listener
{
    public delegate void OnChannelEstablishedDelegate(ListenerAdapter source, ICommunicationChannel channel);
}
