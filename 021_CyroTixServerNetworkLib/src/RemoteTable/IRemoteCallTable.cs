/*
 * Maps remote API methods to uint codes and back. A code yields a ushort type id and a ushort
 * method id, GetCode builds codes from a MethodInfo, from names or from the two ids, and GetProxy
 * returns a proxy for an interface.
 */
using CyroTix.Server.Network.Lib.Callable;
using System;
using System.Reflection;

namespace CyroTix.Server.Network.Lib.RemoteTable
{
    public interface IRemoteCallTable
    {
        object GetProxy(Type apiInterface, IProxy proxy);

        RemoteApi[] Apis { get; }

        MethodInfo ResolveMethod(uint code);

        ushort GetTypeId(uint code);

        ushort GetMethodId(uint code);

        uint GetCode(MethodInfo methodInfo);

        uint GetCode(string typeName, string methodName);

        uint GetCode(ushort typeCode, ushort methodCode);
    }
}
