/*
 * Settable network options: the server port number and four boolean switches read elsewhere.
 */
namespace CyroTix.Server.Network.Lib.Configuration
{
    public interface INetworkConfiguration
    {
        int ServerPort { get; set; }
        bool OldApi { get; set; }
        bool DeepScanRulesWhenActivatingInstallId { get; set; }
        bool ClientReconnect { get; set; }
        bool SiteMinder { get; set; }
    }
}
