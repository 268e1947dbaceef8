namespace ZalroNor.ServerAPI.Debugger
{
    /// <summary>
    /// enum for solutions for debugconflicts
    /// </summary>
    public enum DebugConflictSolution
    {
        /// <summary>
        /// save context as json to json folder
        /// </summary>
        Save,
        /// <summary>
        /// overwrite context with json file
        /// </summary>
        Revert
    }
}
