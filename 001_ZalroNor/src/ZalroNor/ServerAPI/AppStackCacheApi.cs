/*
 * Clears the runtime cache for an install id, but only when AppRuntimeFactory reports an instance
 * for it.
 */
using CyroTix.Server.Network.Lib.Callable;

namespace ZalroNor.ServerAPI
{
	public sealed class AppStackCacheApi : IAppStackCacheApi
	{
		public void ClearCache(string installId)
		{
			if (AppRuntimeFactory.InstanceExists(installId))
			{
				AppRuntimeFactory.Instance(installId).ClearCache();
			}
		}
	}
}
