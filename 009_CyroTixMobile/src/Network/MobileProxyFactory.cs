/*
 * Creates mobile proxies: each call wraps the interface and channel in a new MobileProxy and asks
 * the remote call table for the object implementing that interface.
 */
using System;

using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;

using Unity.Resolution;

namespace CyroTix.Mobile.Network {
    public class MobileProxyFactory : IProxyFactory

    {
        private static volatile IServerRemoteCallTable CallTable;

     

        public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking) {
            // The call table is resolved from Unity on first use and kept in the static field; a
            // null proxy raises an ArgumentException naming the interface.
            IServerRemoteCallTable call = CallTable ?? UnityBase.Resolve<IServerRemoteCallTable>();
            CallTable = call;
            var proxy = new MobileProxy(interfaceType, channel, nonBlocking);
            var result = CallTable.GetProxy(interfaceType, proxy);
            if (result == null) {
                throw new ArgumentException("unable to find MockUp api: " + interfaceType.FullName);
            }
            return result;
        }
    }
}
