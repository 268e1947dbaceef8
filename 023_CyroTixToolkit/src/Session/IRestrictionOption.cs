namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// Represents restriction options in rights management.
    /// </summary>
    public interface IRestrictionOption
    {
        /// <summary>
        /// Gets the description.
        /// </summary>
        string Description { get; }
    }
}
