using CyroTix.Server.Network.Lib.Attributes;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Only applicable to CyroTix.Appstack.Client.
    /// </summary>
    public interface IClientInfoApi
    {
        /// <summary>
        /// Used for JBoss Application Server kill sessions. Disconnects the specific session from the server.
        /// </summary>
        /// <remarks>Important!!! This method does NOT require heartbeat session to be initialized.</remarks>        
        void DeactivateInstallId(string installId);
    }
}
