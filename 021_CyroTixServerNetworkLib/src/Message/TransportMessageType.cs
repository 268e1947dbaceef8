/*
 * Kind codes for transport messages, with explicit values 0 through 5.
 */
namespace CyroTix.Server.Network.Lib.Message
{
    public enum TransportMessageType
    {
        Call = 0,
        Return = 1,
        Info = 2,
        Version = 3,
        Error = 4,
        Expired = 5
    }
}
