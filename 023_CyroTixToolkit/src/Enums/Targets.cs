namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Output targets of a selection (shown as "SelectionTarget" in bricks).
    /// No code of this program names a member: values are only stored and passed on as numbers.
    /// </summary>
    public enum Targets
    {
    }
}
