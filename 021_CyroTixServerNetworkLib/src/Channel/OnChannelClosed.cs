/*
 * Callback signature for the channel OnClose and OnClosePost events, receiving the source channel.
 */
namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnChannelClosed(ICommunicationChannel source);
}
