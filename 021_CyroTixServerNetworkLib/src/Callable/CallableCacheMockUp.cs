/*
 * Stands in for the cache by forwarding each clear request to the proxy's FakeInvoke, passing the
 * method's own name and its arguments.
 */
using System;

namespace CyroTix.Server.Network.Lib.Callable
{
    public class CallableCacheMockUp : ICallableCache
    {
        private IProxy _proxy;

        public CallableCacheMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void ClearCache(Type interfaceType)
        {
            _proxy.FakeInvoke(nameof(ClearCache), interfaceType);
        }

        public void ClearSpecificCache(Type interfaceType, string methodName)
        {
            _proxy.FakeInvoke(nameof(ClearSpecificCache), interfaceType, methodName);
        }
    }
}
