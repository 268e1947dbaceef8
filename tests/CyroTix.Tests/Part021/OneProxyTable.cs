using System;
using System.Reflection;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;

namespace CyroTix.Tests.Part021
{
    /// <summary>A call table without calls whose proxy for every api is the one object given: the far side in a test.</summary>
    public sealed class OneProxyTable : IClientRemoteCallTable, IServerRemoteCallTable
    {
        private readonly object _proxy;
        public OneProxyTable(object proxy) { _proxy = proxy; }
        public object GetProxy(Type apiInterface, IProxy proxy) => _proxy;
        public RemoteApi[] Apis => new RemoteApi[0];
        public MethodInfo ResolveMethod(uint code) => null;
        public ushort GetTypeId(uint code) => 0;
        public ushort GetMethodId(uint code) => 0;
        public uint GetCode(MethodInfo methodInfo) => uint.MaxValue;
        public uint GetCode(string typeName, string methodName) => uint.MaxValue;
        public uint GetCode(ushort typeCode, ushort methodCode) => uint.MaxValue;
    }
}
