namespace CyroTix.BrickSDK1.Attr
{
    /// <summary>
    /// Wave runtime context used to decide where a source 
    /// should be loaded
    /// </summary>
    public enum WebExecutionSide
    {
        /// <summary>
        /// source should be loaded on the server
        /// </summary>
        Server,
        /// <summary>
        /// source should be loaded on the client
        /// </summary>
        Client,
        /// <summary>
        /// source should be loaded on both, server and client
        /// </summary>
        Both,
        /// <summary>
        /// not available
        /// </summary>
        None
    }
}
