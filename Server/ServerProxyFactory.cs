using System;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using Unity;

namespace CyroTix.Server.Host
{
    /// <summary>
    /// Inside the server a call needs no proxy: the dispatcher (over a DirectChannel) and in-process callers get the
    /// registered implementation object itself, or null when the server holds none for that interface.
    /// </summary>
    public class ServerProxyFactory : IProxyFactory
    {
        public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
        {
            return UnityBase.Container.IsRegistered(interfaceType) ? UnityBase.Container.Resolve(interfaceType) : null;
        }
    }
}
