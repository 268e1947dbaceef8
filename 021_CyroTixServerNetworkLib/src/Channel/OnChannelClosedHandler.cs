/*
 * Callback signature that takes a single communication channel, like OnChannelClosed.
 */
namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnChannelClosedHandler(ICommunicationChannel channel);
}
