namespace CyroTix.Process.Lib.Packages
{
    /// <summary>
    /// Scope when a script is executed
    /// </summary>
    public enum ScriptFolderScope
    {
        /// <summary>
        /// These values match ScriptScope one by one; converting between the two enums relies on
        /// keeping them equal.
        /// </summary>
        GUI = 0,
        Server = 1,
        Mobile = 2,
        Always = 3,
        None = 4
    }

}
