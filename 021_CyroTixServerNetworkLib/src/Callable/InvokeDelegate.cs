/*
 * Performs a MethodCall and returns its outcome; CacheInvoke calls it on cache misses.
 */
namespace CyroTix.Server.Network.Lib.Callable
{
	public delegate MethodReturnValue InvokeDelegate(MethodCall call);
}
