/*
 * Implements the cache API by handing the method name and install id to the injected proxy's
 * FakeInvoke.
 */
using CyroTix.Server.Network.Lib.Callable;
using ZalroNor.APIDefinition.Impl.WebServices;

namespace ZalroNor.ServerAPI
{
	public class AppStackCacheApiMockUp : IAppStackCacheApi
	{
		private IProxy _proxy;

		public AppStackCacheApiMockUp(IProxy proxy)
		{
			_proxy = proxy;
		}
		
		public void ClearCache(string installId)
		{
			_proxy.FakeInvoke("ClearCache", installId);
		}

	}
}
