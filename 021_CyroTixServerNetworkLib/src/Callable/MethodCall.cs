/*
 * Get-only record of one call: the interface type, the method name and positional arguments;
 * ProxyAdapter uses Api and Method to find cache settings and puts Arguments into the cache key.
 */
using System;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.ValueTypes;

namespace CyroTix.Server.Network.Lib.Callable
{
    public sealed class MethodCall
    {
        public MethodCall(Type apiType, string methodName, object[] args)
        {
            Api = apiType;
            Method = methodName;
            Arguments = args;
        }

        public Type Api { get; }

        public string Method { get; }

        public object[] Arguments { get; }
    }
}
