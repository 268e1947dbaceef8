namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Kinds of application-wide events passed to IGlobalEventObserver.
    /// No code of this program names a member: values are only stored and passed on as numbers.
    /// </summary>
    public enum GlobalEventTypes
    {
    }
}
