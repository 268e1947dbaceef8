/*
 * Separates system script folders from user ones, with System as 0 and the default.
 */
namespace CyroTix.Process.Lib.Packages
{
    public enum ScriptFolderType
    {
        System,
        User
    }
}
