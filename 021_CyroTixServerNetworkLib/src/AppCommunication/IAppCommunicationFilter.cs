/*
 * Decides per message whether an endpoint receives it; the default filter returns true.
 */
using CyroTix.Framework.Session;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public interface IAppCommunicationFilter
    {
        bool Filter(AppCommunicationCallMessage msg, IAppCommunicationEndPoint endpoint);
    }
}
