/*
 * Builds an object implementing an interface whose calls are forwarded over the given channel.
 */
using System;
using CyroTix.Server.Network.Lib.Channel;

namespace CyroTix.Server.Network.Lib.Callable
{
	public interface IProxyFactory
	{
		object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking);
	}
}
