/*
 * Error categories: SessionExpired (0) or Other (1).
 */
namespace CyroTix.Server.Network.Lib.Message.Impl
{
    public enum ErrorType
    {
        SessionExpired = 0,
        Other = 1
    }
}
