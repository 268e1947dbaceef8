/*
 * Tags a call as Server (0) or Client (1).
 */
namespace CyroTix.Server.Network.Lib.Dispatcher
{
    public enum CallSource
    {
        Server = 0,
        Client = 1
    }
}
