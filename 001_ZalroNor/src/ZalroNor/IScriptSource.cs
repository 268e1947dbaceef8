namespace ZalroNor
{
    /// <summary>
    ///   Script source object.
    /// </summary>
    public interface IScriptSource
    {
        /// <summary>
        ///   Gets or sets the script ruleName.
        /// </summary>
        string Id { get; set; }
    }
}
