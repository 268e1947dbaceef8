using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Network;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Network;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;
using CyroTix.Server.Network.Lib.Util;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Util;
using CyroTix.Vfm.Common.Network;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Xunit;

namespace CyroTix.Tests.Server
{
    /// <summary>
    /// Starts the server program (Server/, built before the tests) on a free loopback port, its databases the SQL Server
    /// stand-in's in a temp folder, and calls it with the app's own client classes: CallableFactory, the mobile proxy and
    /// the HTTP channel, registered as the app's Bootstrapper does.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class ServerStartTests : IDisposable
    {
        private readonly System.Diagnostics.Process _server;
        private readonly string _databases = Path.Combine(Path.GetTempPath(), "cyrotix-server-" + Guid.NewGuid().ToString("N"));

        public ServerStartTests()
        {
            // ReadLine blocks until the server writes its first line, so no call below is made
            // before it listens. If the process ends first, ReadLine gives null and the assertion
            // fails.
            _server = StartServer(_databases, out var port);
            Assert.StartsWith("listening on", _server.StandardOutput.ReadLine());

            AppDomain.CurrentDomain.AssemblyResolve += ResolveParts;
            UnityBase.Reinit();
            var container = UnityBase.Container;
            // A container-controlled lifetime gives one instance per container, so every Call<T>
            // in a test shares this proxy factory, dispatcher and call table.
            container.RegisterType<IProxyFactory, MobileProxyFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICallDispatcher, ClientCallDispatcher>(new ContainerControlledLifetimeManager());
            container.RegisterType<IServerRemoteCallTable, ServerRemoteCallTable>(new ContainerControlledLifetimeManager());
            // The factory reads CallableFactory.Server each time a channel is resolved. That is
            // why it picks up the port set below, even though it is registered first.
            container.RegisterType<ICommunicationChannel>(new TransientLifetimeManager(),
                new InjectionFactory(x => new HttpBasedCommunicationChannel("http://" + CallableFactory.Server, false)));
            // These static fields hold objects taken from an earlier container. Clearing them
            // keeps this test from reaching an earlier test's server.
            ResetCachedStatics();
            CallableFactory.Server = "localhost:" + port;
        }

        /// <summary>
        /// Starts the built server program on a free loopback port (<paramref name="port"/>), its databases the SQL Server
        /// stand-in's in <paramref name="databases"/>; its first output line tells that it listens.
        /// </summary>
        internal static System.Diagnostics.Process StartServer(string databases, out int port)
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test output folder to the folder holding CyroTix.csproj. With no
            // such folder, GetDirectoryName finally gives null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "CyroTix.csproj")))
                root = Path.GetDirectoryName(root);
            port = FreePort();

            // The server must already be built as Debug for net10.0 at this fixed path. Both paths
            // are quoted so a folder with spaces stays one argument. Redirecting output needs
            // UseShellExecute off.
            return System.Diagnostics.Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(root, "Server", "bin", "Debug", "net10.0", "CyroTix.Server.dll")}\" --port {port} --sql-standin \"{databases}\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
        }

        /// <summary>A loopback port no one listens on now.</summary>
        internal static int FreePort()
        {
            // Port 0 lets the system pick an unused port, and Stop releases it again for the
            // server to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Any failed load of an assembly whose name starts with "cyrotix.", in any case, is
        /// answered with the assembly of ServerRemoteCallTable. Other names get null.
        /// </summary>
        private static Assembly ResolveParts(object sender, ResolveEventArgs e) =>
            new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(ServerRemoteCallTable).Assembly : null;

        internal static void ResetCachedStatics()
        {
            // The fields are named by string. If one is renamed, GetField gives null and this line
            // throws.
            foreach (var (type, field) in new[] { (typeof(CallableFactory), "_proxyFactory"), (typeof(DispatchHelper), "_callDispatcher"), (typeof(MobileProxyFactory), "CallTable"),
                (typeof(CyroTix.Server.Network.Lib.Message.Impl.TransportCallMessage), "_remoteTable") })
                type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public void Dispose()
        {
            // The client side is closed and reset before the server is killed. WaitForExit lets
            // the process end before its database folder is deleted.
            CallableFactory.Close();
            ResetCachedStatics();
            UnityBase.Reinit();
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveParts;
            _server.Kill();
            _server.WaitForExit();
            if (Directory.Exists(_databases))
                Directory.Delete(_databases, true);
        }

        private static SecurityToken SignIn(string installId, string password) =>
            CallableFactory.Call<IRightsApi>().Authenticate(installId, Util.GetProductVersion().ToString(), 1, "admin",
                Util.BuildTransportHash(password, CallableFactory.Call<IRightsApi>().Salt()), false, TokenSource.Mobile);

        [Fact]
        public void DemoAdminWithTheRightPassword_IsRefusedByTheMinimalLicenceGuard()
        {
            // The demo installation has no licence file; its database comes from the schema script.
            var ex = Assert.Throws<AuthenticationException>(() => SignIn("DEMO", "secret"));

            Assert.Equal("Anmeldung fehlgeschlagen. (UserLimitHit)", ex.Message);
        }

        [Fact]
        public void DemoAdminWithAWrongPassword_IsRefusedAsAnInvalidPassword()
        {
            // "Secret" differs from the right password only by case, and the server still refuses
            // it.
            var ex = Assert.Throws<AuthenticationException>(() => SignIn("DEMO", "Secret"));

            Assert.Equal("Anmeldung fehlgeschlagen. (PasswordInvalid)", ex.Message);
        }

        [Fact]
        public void SignInToAnInstallIdTheServerDoesNotHold_IsRefusedWithTheInstallIdError()
        {
            var ex = Assert.Throws<InstallIdException>(() => SignIn("NODEMO", "secret"));

            Assert.Contains("NODEMO", ex.Message);
        }

        [Fact]
        public void ReauthenticationWithATicketTheServerNeverIssued_GivesNoSession()
        {
            // IReauthApi's sign-in needs no session; the started server registered its implementation (ReauthApi).
            Assert.Null(CallableFactory.Call<IReauthApi>().AuthenticateWithReauthenticationTicket("DEMO", "device", TokenSource.Mobile, Guid.NewGuid(), "hash"));
        }

        [Fact]
        public void ServerVersionOfTheAdminApi_IsTheProductVersion()
        {
            Assert.Equal(Util.GetProductVersion(), CallableFactory.Call<IAdminApi>().GetServerVersion());
        }

        [Fact]
        public void AnsweredCall_LeavesNoHookBehind()
        {
            CallableFactory.Call<IRightsApi>().Salt();
            // The baseline is taken after one answered call, so hooks that only the first call
            // sets up are not counted.
            var hooks = ClientCallDispatcher.HookCount;

            CallableFactory.Call<IRightsApi>().Salt();

            Assert.Equal(hooks, ClientCallDispatcher.HookCount);
        }

        [Fact]
        public void SaltOfTheRightsApi_ComesFromTheServer()
        {
            // The app's login asks the server's IRightsApi for a salt first; each call gives a fresh one.
            var salt = CallableFactory.Call<IRightsApi>().Salt();

            Assert.InRange(salt, 0, 999999999);
            // Two calls in a row must give different salts.
            Assert.NotEqual(salt, CallableFactory.Call<IRightsApi>().Salt());
        }

        [Fact]
        public void CallWithASessionTheServerDoesNotKnow_IsTakenAsALostSession()
        {
            SecurityToken.AppendSecurityId(Guid.NewGuid());
            try
            {
                Assert.ThrowsAny<SessionNotFoundException>(() => CallableFactory.Call<IFileOperationApi>().DirectoryExists("/"));
            }
            finally
            {
                // Runs even if the assertion fails, so later tests in the collection send no
                // unknown session id.
                SecurityToken.AppendSecurityId(null);
            }
        }
    }
}
