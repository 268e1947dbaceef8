/*
 * Callback signature passing an untyped source object and the received text.
 */
namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnReceiveHandler(object source, string sReceive);
}
