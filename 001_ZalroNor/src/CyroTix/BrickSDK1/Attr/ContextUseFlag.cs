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
        None,

        // Further uses the API definitions name; combined with |, so one bit each.
        Read = 0x4,
        Write = 0x8,
        ReadWrite = Read | Write,
        READ = Read,
        WRITE = Write,
        ActiveContext = 0x10,
        AnyContext = 0x20,
        ContextProvided = 0x40,
        CurrentUserContext = 0x80,
        Call = 0x100,
        Always = 0x200,
        Default = None
    }
}
