/*
 * Forwards each IAppStackClientApi call to the proxy's FakeInvoke under its own name; EmptyCache's
 * default All applies only when called through this class type, not through the interface.
 */
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Server.CoreApi.Lib
{
	public sealed class AppStackClientApiMockUp : IAppStackClientApi
	{
		private IProxy _proxy;

		public AppStackClientApiMockUp(IProxy proxy)
		{
			_proxy = proxy;
		}

		public void ClearSvoCache()
		{
			_proxy.FakeInvoke(nameof(ClearSvoCache));
		}

		public void EmptyCache(BrickFunctionTypes type = BrickFunctionTypes.All)
		{
			_proxy.FakeInvoke(nameof(EmptyCache), type);
		}

		public void RefreshScriptCache(string installId)
		{
			_proxy.FakeInvoke(nameof(RefreshScriptCache), installId);
		}
	}
}
