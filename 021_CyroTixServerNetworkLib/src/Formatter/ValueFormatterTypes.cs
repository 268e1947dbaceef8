/*
 * Selects a value formatter; WaveFormatter takes the implicit value 2.
 */
namespace CyroTix.Server.Network.Lib.Formatter
{
    public enum ValueFormatterTypes
    {
        BinaryFormatter = 0,
        Null = 1,
        WaveFormatter
    }
}
