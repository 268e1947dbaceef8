/*
 * Callback taking a ListenerAdapter and untyped request info, answering with a bool.
 */
namespace CyroTix.Server.Network.Lib.Listener
{
    public delegate bool OnStreamRequestHandler(ListenerAdapter source, object requestInfo);
}
