/*
 * Implements IGatewayApi by passing ResolveToken's name and Guid to the injected IProxy, then
 * casting the proxy's result to SecurityToken.
 */
using System;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Network.Lib.Api
{
    public class GatewayApiMockUp : IGatewayApi
    {
        IProxy _proxy;

        public GatewayApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public SecurityToken ResolveToken(Guid guid)
        {
            return (SecurityToken)_proxy.FakeInvoke(nameof(ResolveToken), new object[] { guid });
        }
    }
}
