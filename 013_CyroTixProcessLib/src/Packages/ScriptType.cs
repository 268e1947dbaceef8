/*
 * Separates system scripts from user scripts, with System as 0 and the default.
 */
namespace CyroTix.Process.Lib.Packages
{
    public enum ScriptType
    {
        System,
        User
    }
}
