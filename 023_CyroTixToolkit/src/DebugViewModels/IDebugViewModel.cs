namespace CyroTix.Toolkit.DebugViewModels
{
    /// <summary>
    /// Marks a serializable view model that the debug viewer shows in place of a runtime object.
    /// </summary>
    public interface IDebugViewModel
    {
    }
}
