using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;
using CyroTix.Tests.Part008;
using Unity;
using Unity.Injection;
using Xunit;

namespace CyroTix.Tests.Part021
{
    /// <summary>
    /// The client path of the app: CallableFactory.Server, the channel from unity, the MockUp of the api and a proxy that
    /// sends TransportCallMessages (as the mobile proxy does).
    /// </summary>
    [Collection(UnityCollection.Name)]
    public class CallableFactoryTests
    {
        /// <summary>
        /// Maps exactly one call, CountClients, to code 7. The low 16 bits are the type id and the
        /// high 16 the method id, so type 7 with method 0 gives 7 + (0 &lt;&lt; 16) = 7. Any other
        /// name gets uint.MaxValue.
        /// </summary>
        private sealed class OneApiTable : IServerRemoteCallTable
        {
            public RemoteApi[] Apis => new[] { new RemoteApi { TypeName = typeof(IAppCommunication).AssemblyQualifiedName, Calls = new[] { "CountClients" } } };
            public object GetProxy(Type apiInterface, IProxy proxy) => Activator.CreateInstance(RemoteApi.GetMockUp(apiInterface), proxy);
            public MethodInfo ResolveMethod(uint code) => code == 7u ? typeof(IAppCommunication).GetMethod("CountClients") : null;
            public ushort GetTypeId(uint code) => (ushort)(code & 0xffff);
            public ushort GetMethodId(uint code) => (ushort)(code >> 16);
            public uint GetCode(MethodInfo methodInfo) => GetCode(methodInfo.DeclaringType.AssemblyQualifiedName, methodInfo.Name);
            public uint GetCode(string typeName, string methodName) => typeName == typeof(IAppCommunication).AssemblyQualifiedName && methodName == "CountClients" ? 7u : uint.MaxValue;
            public uint GetCode(ushort typeCode, ushort methodCode) => (uint)(typeCode + (methodCode << 16));
        }

        /// <summary>
        /// Sends each call as a TransportCallMessage and blocks until the reply with the same Id
        /// arrives. An exception from the server is rethrown here.
        /// </summary>
        private sealed class SendingProxy : ProxyAdapter
        {
            private readonly ICommunicationChannel _channel;
            public SendingProxy(Type t, ICommunicationChannel channel) : base(t) { _channel = channel; }

            public override object FakeInvoke(string methodName, object[] args)
            {
                var msg = new TransportCallMessage(Guid.NewGuid(), null, new MethodCall(TargetType, methodName, args));
                _channel.Send(msg);
                var ret = (TransportReturnMessage)_channel.ReadUntil(msg.Id);
                // The reply is decoded before Exception and ReturnValue are read.
                ret.DecodeMessage();
                if (ret.Exception != null) throw ret.Exception;
                return ret.ReturnValue;
            }
        }

        private sealed class SendingProxyFactory : IProxyFactory
        {
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => UnityBase.Resolve<IServerRemoteCallTable>().GetProxy(interfaceType, new SendingProxy(interfaceType, channel));
        }

        [Fact]
        public void CallGoesOverHttpToTheServerAndReturnsItsValue()
        {
            // Port 0 lets the system pick a free port; the TcpListener is stopped again so
            // HttpListener can take that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var listener = new HttpListener();
            // The channel's request has to arrive under this prefix, or the server task never gets
            // it.
            listener.Prefixes.Add($"http://localhost:{port}/Rest/System/");
            listener.Start();
            object[] seenArgs = null;
            uint seenCall = 0;
            var server = Task.Run(async () =>
            {
                var ctx = await listener.GetContextAsync();
                var body = ctx.Request.InputStream;
                TransportInfoMessage.ReadInit(body);
                // The 16 bytes after the init header are skipped unread; the call message follows
                // them.
                body.ReadExactly(new byte[16], 0, 16);
                var call = (TransportCallMessage)TransportMessageFactory.ReadFromStream(body);
                call.DecodeMessage();
                seenCall = call.Call;
                seenArgs = call.Arguments;
                TransportInfoMessage.SerializeInit(ctx.Response.OutputStream);
                // The reply carries the call's Id and security id, so ReadUntil on the client
                // matches it. Its return value is 3.
                TransportMessageFactory.WriteToStream(ctx.Response.OutputStream, new TransportReturnMessage(call.Id, call.SecurityUniqueId, null, 3));
                ctx.Response.Close();
            });

            var container = new UnityContainer();
            container.RegisterInstance<IServerRemoteCallTable>(new OneApiTable());
            container.RegisterInstance<IProxyFactory>(new SendingProxyFactory());
            // The factory reads CallableFactory.Server when the channel is resolved, so Server is
            // set before the first Call.
            container.RegisterFactory<ICommunicationChannel>(c => new HttpBasedCommunicationChannel(CallableFactory.Server, false));
            UnityBase.Reinit(container);
            try
            {
                CallableFactory.Server = "localhost:" + port;
                var count = CallableFactory.Call<IAppCommunication>().CountClients("inst1", TokenSource.Mobile);
                // Waiting on the server task makes sure seenCall and seenArgs are written before
                // they are asserted.
                server.Wait();

                Assert.True(CallableFactory.Connected);
                Assert.True(CallableFactory.IsClient);
                Assert.Equal(3, count);
                Assert.Equal(7u, seenCall);
                Assert.Equal(new object[] { "inst1", TokenSource.Mobile }, seenArgs);
            }
            finally
            {
                // Close runs in finally; afterwards IsClient and Connected must both be false.
                CallableFactory.Close();
                listener.Close();
                UnityBase.Reinit();
            }
            Assert.False(CallableFactory.IsClient);
            Assert.False(CallableFactory.Connected);
        }

        [Fact]
        public void ChangingTheServerAsksOnceAndDoesNotReconnectEndlessly()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IServerRemoteCallTable>(new OneApiTable());
            container.RegisterInstance<IProxyFactory>(new SendingProxyFactory());
            // as the app's Bootstrapper registers it
            container.RegisterFactory<ICommunicationChannel>(c =>
            {
                var channel = new HttpBasedCommunicationChannel(CallableFactory.Server, false);
                channel.OnClosePost += CallableFactory.ClientCommunicationChannelOnClose;
                return channel;
            });
            UnityBase.Reinit(container);
            var asked = 0;
            // Counts the reports with Interlocked, since they can be raised off the test thread.
            // The handler returns false each time.
            ConnectionProblemOccuredHandler reconnect = (problem, message) => { Interlocked.Increment(ref asked); return false; };
            CallableFactory.OnConnectionProblemOccured += reconnect;
            try
            {
                CallableFactory.Server = "localhost:1";
                CallableFactory.Call<IAppCommunication>();
                // Changing the server closes the channel, whose OnClosePost reports a connection
                // problem.
                CallableFactory.Server = "localhost:2";
                // The pause gives any repeated reconnect time to show up; the count must stay at
                // one.
                Thread.Sleep(500);
                Assert.Equal(1, Volatile.Read(ref asked));
            }
            finally
            {
                CallableFactory.OnConnectionProblemOccured -= reconnect;
                CallableFactory.Close();
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void OnlyInterfacesCanBeCalled()
        {
            // A type that is not an interface throws ArgumentException; a null channel ends in a
            // NullReferenceException.
            Assert.Throws<ArgumentException>(() => CallableFactory.Call(typeof(string), new HttpBasedCommunicationChannel("localhost:1", false)));
            Assert.Throws<NullReferenceException>(() => CallableFactory.Call(typeof(IAppCommunication), null));
        }
    }
}
