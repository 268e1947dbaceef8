namespace CyroTix.Process.Lib.Packages
{
    /// <summary>
    /// Scope when a script is executed
    /// </summary>
    public enum ScriptScope
    {
        /// <summary>
        /// These values match ScriptFolderScope one by one; keep both enums in step.
        /// </summary>
        GUI = 0,
        Server = 1,
        Mobile = 2,
        Always = 3,
        None = 4
    }

}
