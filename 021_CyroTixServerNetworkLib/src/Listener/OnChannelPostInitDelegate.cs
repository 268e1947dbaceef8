/*
 * Same shape as OnChannelEstablishedDelegate: the ListenerAdapter source and a channel.
 */
using CyroTix.Server.Network.Lib.Channel;

namespace CyroTix.Server.Network.Lib.Listener
{
    public delegate void OnChannelPostInitDelegate(ListenerAdapter source, ICommunicationChannel channel);
}
