/*
 * Callback signature OnChannelStarted, taking only an untyped source object.
 */
namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnChannelStarted(object source);
}
