namespace CyroTix.Toolkit.DebugViewModels
{
    /// <summary>
    /// A runtime object that hands the debugger a serializable view model of itself.
    /// </summary>
    public interface IDebugValue
    {
        /// <summary>
        /// Creates the view model of this object.
        /// </summary>
        /// <param name="env">context of the running process</param>
        IDebugViewModel GetDebugViewModel(object env);
    }
}
