/*
 * Callback signature passing an untyped source object and the text content.
 */
namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnSendHandler(object source, string sContent);
}
