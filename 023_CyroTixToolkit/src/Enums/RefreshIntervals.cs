namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Refresh intervals of a selection output; a member's Tag attribute holds its interval (see EnumExtensions.GetTagAttribute).
    /// No code of this program names a member: values are only stored and passed on as numbers.
    /// </summary>
    public enum RefreshIntervals
    {
    }
}
