/*
 * Exposes the real value behind a transported object, as object.
 */
namespace CyroTix.Server.Network.Lib.Formatter
{
    public interface ITransportValue
    {
        object GetRealValue();
    }
}
