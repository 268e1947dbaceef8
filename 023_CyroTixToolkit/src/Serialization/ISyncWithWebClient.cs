namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// An object whose changes are to be sent on to the web client.
    /// </summary>
    public interface ISyncWithWebClient
    {
        /// <summary>
        /// Whether the object changed since the last sync and is to be sent to the web client.
        /// </summary>
        bool SyncWithWebClient { get; set; }

        /// <summary>
        /// Hash over the synced state; equal codes mean nothing to send.
        /// </summary>
        int HashCode { get; }

        /// <summary>
        /// Sets <see cref="SyncWithWebClient"/> to false after a sync.
        /// </summary>
        void ResetSyncWithWebClientFlag();
    }
}
