using CyroTix.Toolkit.Cache;

namespace CyroTix.Toolkit.Server
{
    /// <summary>
    /// Server API (call table: "CyroTix.Toolkit.Server.IWebCacheApi", call "Refresh"): drops the server's cached data of
    /// one kind, so it is read anew.
    /// </summary>
    public interface IWebCacheApi
    {
        void Refresh(CacheType cacheType);
    }
}
