namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// View modes of a selection output (shown as "SelectionViewMode" in bricks).
    /// No code of this program names a member: values are only stored and passed on as numbers.
    /// </summary>
    public enum ViewMode
    {
    }
}
