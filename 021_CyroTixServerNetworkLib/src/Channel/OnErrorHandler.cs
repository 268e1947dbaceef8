/*
 * Callback signature reporting a channel, an ErrorType and a text message.
 */
using CyroTix.Server.Network.Lib.Message.Impl;

namespace CyroTix.Server.Network.Lib.Channel
{
    public delegate void OnErrorHandler(ICommunicationChannel source, ErrorType errorType, string message);
}
