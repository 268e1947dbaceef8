/*
 * Implements IClientInfoApi by passing DeactivateInstallId and its install id to the proxy's
 * FakeInvoke under the method's own name.
 */
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib
{
	public sealed class ClientInfoApiMockUp : IClientInfoApi
	{
		private IProxy _proxy;

		public ClientInfoApiMockUp(IProxy proxy)
		{
			_proxy = proxy;
		}

		public void DeactivateInstallId(string installId)
		{
			_proxy.FakeInvoke(nameof(DeactivateInstallId), installId);
		}
	}
}
