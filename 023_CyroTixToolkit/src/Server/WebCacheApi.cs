using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Cache;

namespace CyroTix.Toolkit.Server
{
    /// <summary>
    /// Server side of IWebCacheApi: after a kind of the server's data was cleared (definitions, scripts, ...), the call
    /// results cached for it are dropped, so the next calls read them anew.
    /// </summary>
    public sealed class WebCacheApi : IWebCacheApi
    {
        /// <summary>
        /// The cached call results carry no kind, so all of them are dropped.
        /// </summary>
        public void Refresh(CacheType cacheType)
        {
            CallableCache.ClearAll();
        }
    }
}
