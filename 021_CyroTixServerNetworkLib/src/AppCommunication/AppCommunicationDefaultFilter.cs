/*
 * An IAppCommunicationFilter that accepts every message for every endpoint by returning true.
 */
namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public class AppCommunicationDefaultFilter : IAppCommunicationFilter
    {
        public bool Filter(AppCommunicationCallMessage msg, IAppCommunicationEndPoint endPoint)
        {
            return true;
        }
    }
}
