namespace CyroTix.BrickSDK1.Attr
{
    /// <summary>
    /// Indicates if some context (like the execution context is changed or not)
    /// </summary>
    public enum ContextUseFlag
    {
        /// <summary>
        /// indicates that the context is being changed
        /// </summary>
        Change,
        /// <summary>
        /// indicates that the context is not being changed
        /// </summary>
        Readonly,
        /// <summary>
        /// indicates that all contexts are being changed
        /// </summary>
        All,
        /// <summary>
        /// indicates that no contexts are changed
        /// </summary>
        None
    }
}
