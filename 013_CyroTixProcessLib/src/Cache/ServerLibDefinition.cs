/*
 * Pairs a script's full name with its argument strings, held as plain public fields.
 */
namespace CyroTix.Process.Lib.Cache
{
    public class ServerLibDefinition
    {
        public string FullScriptName;
        public string[] Arguments;
    }
}
