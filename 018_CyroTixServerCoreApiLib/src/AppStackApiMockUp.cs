/*
 * Implements IAppStackApi by forwarding RefreshScriptCache with its install id to the proxy's
 * FakeInvoke, using the method's own name.
 */
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib
{
	public class AppStackApiMockUp : IAppStackApi
	{
		private IProxy _proxy;

		public AppStackApiMockUp(IProxy proxy)
		{
			_proxy = proxy;
		}

		public void RefreshScriptCache(string installId)
		{
			_proxy.FakeInvoke(nameof(RefreshScriptCache), installId);
		}
	}
}
