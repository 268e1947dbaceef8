using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Cache;

namespace CyroTix.Toolkit.Server
{
    /// <summary>
    /// Client-side proxy of IWebCacheApi: forwards the call to the server.
    /// </summary>
    public class WebCacheApiMockUp : IWebCacheApi
    {
        private readonly IProxy _proxy;

        public WebCacheApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void Refresh(CacheType cacheType)
        {
            _proxy.FakeInvoke("Refresh", cacheType);
        }
    }
}
