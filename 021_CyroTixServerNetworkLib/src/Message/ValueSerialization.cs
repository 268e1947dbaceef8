/*
 * Value encoding choice: BinaryFormatter (0) or Plain (1).
 */
namespace CyroTix.Server.Network.Lib.Message
{
    public enum ValueSerialization
    {
        BinaryFormatter = 0,
        Plain = 1,
    }
}
