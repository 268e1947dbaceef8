/*
 * Lets a type supply a substitute value, as object, for serialization.
 */
namespace CyroTix.Server.Network.Lib.Formatter
{
    public interface ISurrogateSerializable
    {
        object GetSerializationValue();
    }
}
