/*
 * Cache-clearing contract, called for all clients through AppCommunication and served locally by
 * ServerCommunicationCallableCache.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.Network.Lib.Callable
{
    public interface ICallableCache
    {
        void ClearCache(Type interfaceType);

        void ClearSpecificCache(Type interfaceType, string methodName);
    }
}
