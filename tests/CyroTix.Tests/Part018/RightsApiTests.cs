using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Security.Authentication;
using CyroTix.Db.Connection.License;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.Util;
using Unity;
using Unity.Lifetime;
using Xunit;
using ZalneVio.Common.Factory;
using ZalneVio.Common.Security;

namespace CyroTix.Tests.Part018
{
    /// <summary>
    /// The server's RightsApi sign-in over the installation's user table (answered here in memory, no database) and an
    /// IAdminApi without licence.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class RightsApiTests : IDisposable
    {
        /// <summary>
        /// The id is only passed along. The AdminApi stub answers the same for any id.
        /// </summary>
        private const string InstallId = "test018rights";
        /// <summary>
        /// This is the value of the user's PASSWD column. A client sends ComputeHash(this + salt).
        /// </summary>
        private const string PasswordHash = "db-hash-of-the-password";

        /// <summary>Stands in for IAdminApi: a German installation without licence, whose data path holds the DEF world.</summary>
        public class AdminApi : DispatchProxy
        {
            /// <summary>
            /// It is static because DispatchProxy.Create builds the instance itself and cannot take
            /// arguments.
            /// </summary>
            public static string DataPath;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case nameof(IAdminApi.GetDefaultLocale): return "de-DE";
                    case nameof(IAdminApi.GetDataPath): return DataPath;
                    case nameof(IAdminApi.GetInstallIdData): return new InstallIdConfiguration();
                    case nameof(IAdminApi.GetInstallIdLangs): return new[] { "de" };
                    case nameof(IAdminApi.GetLicense): return null;
                    // Any other IAdminApi call fails the test, so a new dependency of the sign-in
                    // shows up at once.
                    default: throw new InvalidOperationException(targetMethod.Name);
                }
            }
        }

        private sealed class ProxyFactory : IProxyFactory
        {
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
            {
                if (interfaceType == typeof(IAdminApi))
                    return DispatchProxy.Create<IAdminApi, AdminApi>();
                if (interfaceType == typeof(IRightsApi))
                    return new RightsApi();
                throw new InvalidOperationException(interfaceType.Name);
            }
        }

        /// <summary>The installation's tables: one active user with one role, no clients.</summary>
        private sealed class Connection : DbConnectionAdapter
        {
            public Connection() : base(null)
            {
            }

            /// <summary>
            /// Answers by SQL text only the three queries a sign-in sends. Any other query throws.
            /// </summary>
            public override T ExecuteQuery<T>(string installId, DbConnectionPool pool, Statement cmd, out bool freeConnection, bool transform)
            {
                freeConnection = true;
                var table = new DataTable();
                if (cmd.Sql.Contains("FROM T_OBJ26 WHERE LOGIN = @userid"))
                {
                    foreach (var column in new[] { "PASSWD", "ACCDOM", "ACCTYPE", "DEFWORLD", "USERACC", "USERLOCALE", "USERID", "PWCHANGEDATE" })
                        table.Columns.Add(column, typeof(object));
                    // Only "anna" has a row, so "bert" gets an empty table.
                    if ((string)cmd.Parameter["userid"] == "anna")
                        table.Rows.Add(PasswordHash, "", "Standard", "DEF", "Aktiv", "de-DE", "ANNA", DBNull.Value);
                }
                else if (cmd.Sql.Contains("INNER JOIN T_USERROLE"))
                {
                    table.Columns.Add("name", typeof(string));
                    table.Columns.Add("pers_functionalgroup", typeof(object));
                    table.Rows.Add("Mitarbeiter", DBNull.Value);
                }
                else if (cmd.Sql.Contains("FROM T_MANDANT WHERE CLIENTID"))
                {
                    table.Columns.Add("TIMEZONE", typeof(string));
                    table.Columns.Add("CURRENCY", typeof(string));
                }
                else
                    throw new InvalidOperationException(cmd.Sql);
                var set = new DataSetRecordSet();
                set.Tables.Add(table);
                return (T)(object)set;
            }

            /// <summary>
            /// Every write throws, so the sign-ins here must not write to the database.
            /// </summary>
            public override void ExecuteNonQuery(string installId, DbConnectionPool pool, Statement sql, bool transform, bool ignoreColumnErrors = false, int timeout = 0)
                => throw new InvalidOperationException(sql.Sql);

            protected override DbCommand GetDbCommand(string installId, Statement statement, out string sql, bool transform, bool ignoreColumnErrors)
                => throw new NotSupportedException();

            public override bool IsReconnectException(Exception e) => false;

            public override bool IsClosed => false;
        }

        private sealed class ConnectionFactory : IConnectionFactory
        {
            public DbConnectionAdapter CreateConnection(string installId, Statement tryingToExecute, bool fromDataManagement = false) => new Connection();
        }

        private static readonly FieldInfo ProxyFactoryField = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly FieldInfo GuardFactoryField = typeof(LicenseGuard).GetField("_licenseGuardFactory", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Saved here and put back in Dispose, because it is static and the constructor clears it.
        /// </summary>
        private readonly string _server = CallableFactory.Server;

        public RightsApiTests()
        {
            AdminApi.DataPath = Path.Combine(Path.GetTempPath(), "test018rights");
            // The data path has to contain the view folder of the world "DEF" that the user row
            // names.
            Directory.CreateDirectory(Path.Combine(AdminApi.DataPath, "defx", "view", "def"));
            var container = new UnityContainer();
            container.RegisterInstance<IProxyFactory>(new ProxyFactory());
            container.RegisterInstance<IConnectionFactory>(new ConnectionFactory());
            // A singleton factory. With GetLicense returning null it hands out the minimal guard.
            container.RegisterType<ILicenseGuardFactory, LicenseGuardFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());
            UnityBase.Reinit(container);
            CallableFactory.Server = null;
            ProxyFactoryField.SetValue(null, null);
            // LicenseGuard caches its factory statically. It is cleared so that the factory from
            // this container is used.
            GuardFactoryField.SetValue(null, null);
        }

        public void Dispose()
        {
            ProxyFactoryField.SetValue(null, null);
            GuardFactoryField.SetValue(null, null);
            CallableFactory.Server = _server;
            UnityBase.Reinit();
        }

        private static SecurityToken Authenticate(string user, string pwHash) =>
            new RightsApi().Authenticate(InstallId, "1.0", 0, user, pwHash, false, TokenSource.Mobile);

        [Fact]
        public void HashWithASaltTheServerNeverGave_IsAnInvalidPassword()
        {
            var salt = new RightsApi().Salt();

            // salt + 1 is a value the server never issued, so even the right stored hash does not
            // match.
            var ex = Assert.Throws<AuthenticationException>(() => Authenticate("anna", Util.ComputeHash(PasswordHash + (salt + 1))));

            Assert.Contains(nameof(AuthenticationResult.PasswordInvalid), ex.Message);
        }

        [Fact]
        public void UnknownUser_FailsTheSignIn()
        {
            var ex = Assert.Throws<AuthenticationException>(() => Authenticate("bert", Util.ComputeHash(PasswordHash + new RightsApi().Salt())));

            Assert.Contains(nameof(AuthenticationResult.UserDoesNotExist), ex.Message);
        }

        [Fact]
        public void RightPassword_WithoutLicence_IsRefusedByTheMinimalGuard_AndLeavesNoSession_AndUsesTheSaltUp()
        {
            // Counted first so the test can show that a refused sign-in leaves no session behind.
            var sessions = SecurityTokenAuthenticator.Instance.Count;
            var pwHash = Util.ComputeHash(PasswordHash + new RightsApi().Salt());

            var ex = Assert.Throws<AuthenticationException>(() => Authenticate("anna", pwHash));

            // The password is right, so the refusal comes from the minimal guard's user limit.
            Assert.Contains(nameof(AuthenticationResult.UserLimitHit), ex.Message);
            Assert.Equal(sessions, SecurityTokenAuthenticator.Instance.Count);
            // The salt is valid once: the same hash again no longer matches any salt.
            ex = Assert.Throws<AuthenticationException>(() => Authenticate("anna", pwHash));
            Assert.Contains(nameof(AuthenticationResult.PasswordInvalid), ex.Message);
        }
    }
}
