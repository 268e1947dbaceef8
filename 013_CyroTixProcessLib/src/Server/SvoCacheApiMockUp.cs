/*
 * Implements ISvoCacheApi by forwarding ClearCache, by name and with no arguments, to the injected
 * proxy's FakeInvoke.
 */
using CyroTix.Server.Network.Lib.Callable;
using Unity;

namespace CyroTix.Process.Lib.Server
{
    public class SvoCacheApiMockUp : ISvoCacheApi
    {
        private IProxy _proxy;

        public SvoCacheApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void ClearCache()
        {
            _proxy.FakeInvoke("ClearCache");
        }
    }
}
