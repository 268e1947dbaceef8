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
        None,

        // Other names the API definitions use for the same sides.
        BackEnd = Server,
        Backend = Server,
        SERVER = Server,
        ServerOnly = Server,
        ServerSide = Server,
        ServerBased = Server,
        WEB = Client,
        ClientOnly = Client,
        ClientSide = Client,
        ClientBased = Client,
        ClientAndServer = Both,
        ServerAndClient = Both,
        GlobalScripting = Both,
        OWN_AND_SERVER = Both,
        OWN_AND_WEB = Both
    }
}
