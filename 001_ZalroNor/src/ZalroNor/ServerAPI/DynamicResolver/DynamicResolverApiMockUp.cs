/*
 * Implements the resolver interface by passing each call's name and arguments to the injected
 * IProxy and casting the result. A null result for GetLastChange cannot be unboxed to DateTime and
 * throws.
 */
using System;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Framework.Session;


namespace ZalroNor.ServerAPI.DynamicResolver
{
    public class DynamicResolverApiMockUp : IDynamicResolverApi
    {
        private IProxy _proxy;
        public DynamicResolverApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public DateTime GetLastChange(string dll, int packageId)
        {
            return (DateTime)_proxy.FakeInvoke(nameof(GetLastChange), dll, packageId);
        }

        public byte[] LoadDll(string dll, int packageId)
        {
            return (byte[])_proxy.FakeInvoke(nameof(LoadDll), dll, packageId);
        }
    }
}
