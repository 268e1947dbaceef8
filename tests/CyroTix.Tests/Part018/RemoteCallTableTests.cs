using System;
using System.Reflection;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Network;
using CyroTix.Server.Network.Lib.Callable;
using Xunit;

namespace CyroTix.Tests.Part018
{
    /// <summary>
    /// The call tables as the server start uses them: all parts are one assembly "CyroTix", the tables name the interfaces
    /// by their old assembly names ("..., cyrotix.server.coreapi.lib"), which the start's AssemblyResolve handler maps.
    /// </summary>
    public class RemoteCallTableTests
    {
        /// <summary>
        /// This is registered once per test class. Returning null for any other name leaves that
        /// name to the normal resolution.
        /// </summary>
        static RemoteCallTableTests()
        {
            // As the server start does: every "cyrotix.*" assembly name is the one assembly.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(StaticRemoteTable).Assembly : null;
        }

        /// <summary>
        /// Records the last forwarded call and answers every call with "payload".
        /// </summary>
        private sealed class RecordingProxy : IProxy
        {
            public string Method;
            public object[] Args;
            public object FakeInvoke(string methodName, params object[] args) { Method = methodName; Args = args; return "payload"; }
        }

        [Fact]
        public void ServerTable_ResolvesCallOfOneAssemblyBothWays()
        {
            var table = new ServerRemoteCallTable();
            // The lookup uses the name of the type as it exists in the one assembly. The table
            // itself lists the old assembly name.
            uint code = table.GetCode(typeof(ISessionApi).AssemblyQualifiedName, "GetSessionPayload");

            Assert.NotEqual(StaticRemoteTable.InvalidCode, code);
            // A code looked up by name and one looked up by MethodInfo must be the same.
            Assert.Equal(code, table.GetCode(typeof(ISessionApi).GetMethod("GetSessionPayload")));
            Assert.Equal(typeof(ISessionApi).GetMethod("GetSessionPayload"), table.ResolveMethod(code));
        }

        [Fact]
        public void ServerTable_CodeSplitsIntoTypeAndMethodIndex()
        {
            var table = new ServerRemoteCallTable();
            uint code = table.GetCode(typeof(ISessionApi).AssemblyQualifiedName, "SetSessionPayload");

            // The table keeps the old lower-case assembly name as written. Only the handler above
            // maps it.
            Assert.Equal("CyroTix.Server.CoreApi.Lib.ISessionApi, cyrotix.server.coreapi.lib", table.Apis[table.GetTypeId(code)].TypeName);
            Assert.Equal("SetSessionPayload", table.Apis[table.GetTypeId(code)].Calls[table.GetMethodId(code)]);
        }

        [Fact]
        public void ServerTable_CallNotInTableIsInvalid()
        {
            var table = new ServerRemoteCallTable();

            // A method not listed for a known api gives InvalidCode, just as an unknown api type
            // does.
            Assert.Equal(StaticRemoteTable.InvalidCode, table.GetCode(typeof(ISessionApi).AssemblyQualifiedName, "Dispose"));
            Assert.Equal(StaticRemoteTable.InvalidCode, table.GetCode("CyroTix.Server.CoreApi.Lib.INoSuchApi, CyroTix", "ClearPayloads"));
            // A code built from type index 0xfff0 resolves to null instead of throwing.
            Assert.Null(table.ResolveMethod(table.GetCode(0xfff0, 0)));
        }

        [Fact]
        public void ClientTable_ResolvesServerToClientCall()
        {
            var table = new ClientRemoteCallTable();
            uint code = table.GetCode(typeof(IClientInfoApi).AssemblyQualifiedName, "DeactivateInstallId");

            Assert.NotEqual(StaticRemoteTable.InvalidCode, code);
            Assert.Equal(typeof(IClientInfoApi).GetMethod("DeactivateInstallId"), table.ResolveMethod(code));
        }

        [Fact]
        public void BothTables_EveryCallOfABuiltApiResolvesToItsMethod()
        {
            foreach (StaticRemoteTable table in new StaticRemoteTable[] { new ServerRemoteCallTable(), new ClientRemoteCallTable() })
            {
                for (ushort t = 0; t < table.Apis.Length; t++)
                {
                    // Entries whose type does not load are skipped, so only built apis must
                    // resolve completely.
                    if (Type.GetType(table.Apis[t].TypeName) == null) continue; // api of a part not built (yet)
                    for (ushort m = 0; m < table.Apis[t].Calls.Length; m++)
                        Assert.True(table.ResolveMethod(table.GetCode(t, m)) != null, table.Apis[t].TypeName + "/" + table.Apis[t].Calls[m]);
                }
            }
        }

        [Fact]
        public void GetProxy_GivesMockUpThatForwardsToProxy()
        {
            var proxy = new RecordingProxy();
            // The proxy from GetProxy passes each call to IProxy.FakeInvoke with the method name
            // and arguments, and returns its result.
            var api = (ISessionApi)new ServerRemoteCallTable().GetProxy(typeof(ISessionApi), proxy);

            Assert.Equal("payload", api.GetSessionPayload("key1"));
            Assert.Equal("GetSessionPayload", proxy.Method);
            Assert.Equal(new object[] { "key1" }, proxy.Args);
        }
    }
}
