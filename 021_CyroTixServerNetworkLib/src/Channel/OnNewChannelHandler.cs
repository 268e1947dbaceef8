/*
 * Callback signature that receives one communication channel.
 */
namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnNewChannelHandler(ICommunicationChannel channel);
}
