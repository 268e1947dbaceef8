using System;
using System.IO;
using System.Reflection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Network;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Network;
using CyroTix.Server.Host;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Minimal;
using CyroTix.Toolkit.Util;
using Unity;
using ZalneVio.Common;
using ZalneVio.Common.Factory;

namespace CyroTix.Tests.Server
{
    /// <summary>
    /// The server in this process for tests behind the licence check: the server's registrations (Program.Register)
    /// in a fresh container, with a licence guard that allows and the demo installation's database made fresh by the
    /// SQL Server stand-in in a temp folder, answering on a free loopback port. <see cref="Call{T}"/> gives the app's
    /// client proxy over its HTTP channel; after <see cref="SignIn"/> the calls of this thread carry the session.
    /// Tests using it sit in [Collection(UnityCollection.Name)].
    /// </summary>
    public sealed class DemoServer : IDisposable
    {
        public const string InstallId = "DEMO";

        /// <summary>Allows what the licence guards: only here, in the tests.</summary>
        private sealed class AllowingGuard : ILicenseGuard
        {
            public ILicense License => MinimalLicense.Instance;
            public bool CanCreateRecord(int tblNo, int existingCount) => true;
            public LicenseLoginCheckResult CanCreateSession(ISecurityTokenAuthenticator authenticator, string username, int mandantId, TokenSource source) => LicenseLoginCheckResult.Success;
            public bool ClientAbility() => true;
            public bool FeatureLicensed(FeatureEnum feature) => true;
            public string GetSessionInfo(ISecurityTokenAuthenticator authenticator) => "test";
            public bool IsCatalogLicensed(int catalogTblNo) => true;
            public bool IsDemo() => false;
            public bool IsObjectLicensed(int objTblNo) => true;
            public bool IsPackageLicensed(int packageId) => true;
            public bool IsSystemScripter() => false;
            public bool IsTransLicensed(int transTblNo) => true;
            public bool IsTransLicensed(int parentTblNo, int transTblNo) => true;
            public bool IsValidCustomer(string customerId) => true;
            public bool IsValidLicense() => true;
            public bool LanguageLicensed(LHLangs lang) => true;
        }

        internal sealed class AllowingGuardFactory : ILicenseGuardFactory
        {
            public ILicenseGuard Create(string installId, ILicense license = null) => new AllowingGuard();
        }

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cyrotix-demoserver-" + Guid.NewGuid().ToString("N"));
        private readonly InvokeListener _listener;
        private readonly HttpBasedCommunicationChannel _channel;

        public DemoServer()
        {
            CallableFactory.Close();
            UnityBase.Reinit();
            ResetStatics();
            Program.Register(UnityBase.Container, _folder);
            UnityBase.Container.RegisterInstance<ILicenseGuardFactory>(new AllowingGuardFactory());

            var port = ServerStartTests.FreePort();
            _listener = new InvokeListener("localhost", port);
            _listener.Start();
            _channel = new HttpBasedCommunicationChannel("http://localhost:" + port, false);
        }

        /// <summary>The demo installation's data path on this server.</summary>
        public string DataPath => UnityBase.Resolve<IAdminApi>().GetDataPath(InstallId);

        /// <summary>The app's proxy of a server interface, over HTTP to this server.</summary>
        public T Call<T>() where T : class => (T)new MobileProxyFactory().CreateProxy(typeof(T), _channel, false);

        /// <summary>
        /// Signs in as the app does (Salt, then Authenticate with the transport hash of the password); the calls of this
        /// thread carry the session from then on.
        /// </summary>
        public SecurityToken SignIn(string user = "admin", string password = "secret", int client = 1)
        {
            var rights = Call<IRightsApi>();
            var token = rights.Authenticate(InstallId, Util.GetProductVersion().ToString(), client, user,
                Util.BuildTransportHash(password, rights.Salt()), false, TokenSource.Mobile);
            SecurityToken.AppendSecurityId(token.Secret);
            return token;
        }

        /// <summary>
        /// The static caches that hold what an earlier container or database gave: proxies, dispatcher, call table,
        /// licence guard factory, the definitions' configuration, the installation's connection pool and what was read through it, its settings.
        /// </summary>
        private static void ResetStatics()
        {
            ServerStartTests.ResetCachedStatics();
            foreach (var (type, field) in new[] { (typeof(LicenseGuard), "_licenseGuardFactory"), (typeof(CyroTix.DefLib.Access.DataWorld), "_configuration") })
                type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            if (DbConnectionPool.PoolExists(InstallId))
                DbConnectionPool.Pool(InstallId).CloseAll();
            ((ThreadSafeDictionary<string, DbConnectionPool>)typeof(DbConnectionPool).GetField("CachedPool", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Remove(InstallId);
            ((ThreadSafeDictionary<string, SvoAccessManager>)typeof(SvoAccessManager).GetField("SvoAccessManagers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Remove(InstallId);
            VfmFactoryPool.Instance.Clear();
            UserPool.Instance.Clear();
            RolePool.Instance.Clear();
        }

        public void Dispose()
        {
            SecurityToken.AppendSecurityId(null);
            _channel.Close();
            _listener.Dispose();
            ResetStatics();
            UnityBase.Reinit();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }
    }
}
