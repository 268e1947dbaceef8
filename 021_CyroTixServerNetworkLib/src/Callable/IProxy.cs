/*
 * Single entry point that takes a method name and its arguments positionally.
 */
namespace CyroTix.Server.Network.Lib.Callable
{
	public interface IProxy
	{
		object FakeInvoke(string methodName, params object[] args);
	}
}
