using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CyroTix.Db.Connection.License;
using CyroTix.DBLayer.Traditional.Update;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.License.Minimal;
using Microsoft.Data.SqlClient;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part018
{
    /// <summary>
    /// The server's AdminApi over a settings file with two installations: "A" (active, its info.xml says English, pound
    /// with dollar and euro beside it) and "B" (inactive, no info.xml).
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class AdminApiTests : IDisposable
    {
        /// <summary>
        /// CallableFactory keeps its proxy factory in a private static field. It is reset after
        /// each container swap so that no factory from another test stays cached.
        /// </summary>
        private static readonly FieldInfo ProxyFactoryField = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "test018admin-" + Guid.NewGuid().ToString("N"));
        private readonly AdminApi _api;

        public AdminApiTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "data", "A"));
            // "A" has full MsSql settings, including encryption and not trusting the server
            // certificate. "B" is inactive and has only a path and a db type.
            File.WriteAllText(Path.Combine(_folder, "installs.xml"),
                "<CyroTixServer><InstallIds>" +
                "<InstallIdConfiguration><IsActive>true</IsActive><InstallId>A</InstallId><DataPath>data/A</DataPath><DbType>MsSql</DbType>" +
                "<DbServer>sqlhost</DbServer><DbName>CYRO_A</DbName><DbAuth>MsSql</DbAuth><DbUser>cyro</DbUser><DbPassword>pw</DbPassword>" +
                "<DbEncryptConnection>true</DbEncryptConnection><DbNotTrustServerCertificate>true</DbNotTrustServerCertificate></InstallIdConfiguration>" +
                "<InstallIdConfiguration><IsActive>false</IsActive><InstallId>B</InstallId><DataPath>data/B</DataPath><DbType>MsSql</DbType></InstallIdConfiguration>" +
                "</InstallIds></CyroTixServer>");
            // Only "A" gets an info.xml. "B" has none, so it falls back to the defaults checked
            // below.
            new InstallationInfo
            {
                MainLanguage = "en",
                DefaultLocale = "en-GB",
                Languages = new List<string> { "de", "en" },
                MainCurrency = LHCurrencies.BritishPound,
                SideCurrencies = new[] { LHCurrencies.UsDollar, LHCurrencies.Euro }
            }.Write(Path.Combine(_folder, "data", "A"));
            _api = AdminApi.Load(Path.Combine(_folder, "installs.xml"));

            var container = new UnityContainer();
            // Calls to IAdminApi made through CallableFactory end up on this very AdminApi
            // instance.
            container.RegisterInstance<IProxyFactory>(new ProxyFactory(_api));
            UnityBase.Reinit(container);
            ProxyFactoryField.SetValue(null, null);
        }

        public void Dispose()
        {
            // Reset again so that the next test in the collection does not get this test's
            // factory.
            ProxyFactoryField.SetValue(null, null);
            UnityBase.Reinit();
            Directory.Delete(_folder, true);
        }

        /// <summary>Inside the server a call reaches the AdminApi itself.</summary>
        private sealed class ProxyFactory : IProxyFactory
        {
            private readonly AdminApi _api;

            public ProxyFactory(AdminApi api) => _api = api;

            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking) =>
                interfaceType == typeof(IAdminApi) ? _api : throw new InvalidOperationException(interfaceType.Name);
        }

        [Fact]
        public void ConnectionString_IsMadeOfTheInstallsDbSettings_OrOfTheMasterAndTheAlternativeAuthentication()
        {
            // The first call uses the install's own settings. The second asks for "master" with
            // the alternative authentication "MsWindows".
            var own = new SqlConnectionStringBuilder(_api.InternalConnectionString("A", false, false, false, null, null, null));
            var master = new SqlConnectionStringBuilder(_api.InternalConnectionString("A", false, true, true, "MsWindows", "other", "pw2"));

            // DbNotTrustServerCertificate=true turns into TrustServerCertificate=false.
            Assert.Equal(("sqlhost", "CYRO_A", false, "cyro", "pw", false), (own.DataSource, own.InitialCatalog, own.IntegratedSecurity, own.UserID, own.Password, own.TrustServerCertificate));
            // DbEncryptConnection=true turns into Encrypt=Mandatory.
            Assert.Equal(SqlConnectionEncryptOption.Mandatory, own.Encrypt);
            // With "MsWindows" the connection uses integrated security, so the user "other" passed
            // in does not appear in the string.
            Assert.Equal(("sqlhost", "master", true, ""), (master.DataSource, master.InitialCatalog, master.IntegratedSecurity, master.UserID));
        }

        [Fact]
        public void Install_HasItsDataPathBesideTheSettingsFile_AndLanguageLocaleAndCurrenciesFromItsInfoXml()
        {
            // The lower-case "a" still finds install "A", so install ids compare without regard to
            // case.
            var install = _api.GetInstallIdData("a");

            // The relative DataPath "data/A" resolves against the folder of installs.xml, not
            // against the working directory.
            Assert.Equal(Path.Combine(_folder, "data", "A"), install.DataPath);
            Assert.Equal(install.DataPath, _api.GetDataPath("A"));
            Assert.Equal(("en", "en-GB", LHCurrencies.BritishPound), (install.Language, install.DefaultLocale, install.MainCurrency));
            Assert.Equal(LHLangs.English, _api.GetMainLanguage("A"));
            Assert.Equal("en-GB", _api.GetDefaultLocale("A"));
            // info.xml lists { "de", "en" }, but the main language "en" comes first.
            Assert.Equal(new[] { "en", "de" }, _api.GetInstallIdLangs("A"));
            Assert.Equal(new[] { LHCurrencies.UsDollar, LHCurrencies.Euro }, _api.GetSideCurrencies("A"));
            // All currencies are the main currency followed by the side currencies, in their
            // written order.
            Assert.Equal(new[] { LHCurrencies.BritishPound, LHCurrencies.UsDollar, LHCurrencies.Euro }, _api.GetInstallIdCurrencies("A"));
            Assert.False(_api.IsInstallIdInServiceMode("A"));
        }

        [Fact]
        public void InstallWithoutInfoXml_IsGermanInEuro_AndInactiveMeansServiceMode()
        {
            // Without an info.xml the install is German, "de-DE", euro only.
            Assert.Equal(("de", "de-DE", LHCurrencies.Euro), (_api.GetInstallIdData("B").Language, _api.GetDefaultLocale("B"), _api.GetMainCurrency("B")));
            Assert.Equal(new[] { "de" }, _api.GetInstallIdLangs("B"));
            Assert.Equal(new[] { LHCurrencies.Euro }, _api.GetInstallIdCurrencies("B"));
            // IsActive=false is what puts "B" into service mode.
            Assert.True(_api.IsInstallIdInServiceMode("B"));
        }

        [Fact]
        public void UnknownInstallId_OrNoSettingsFile_ThrowsInstallIdException()
        {
            Assert.Throws<InstallIdException>(() => _api.GetDataPath("C"));
            Assert.Throws<InstallIdException>(() => _api.GetInstallIdLangs("C"));
            // Loading a settings file that does not exist does not throw. The first lookup does.
            Assert.Throws<InstallIdException>(() => AdminApi.Load(Path.Combine(_folder, "none.xml")).GetDefaultLocale("A"));
        }

        [Fact]
        public void WithoutLicenceFile_ThereIsNoLicence_AndTheGuardFactoryGivesTheMinimalGuard()
        {
            Assert.Null(_api.GetLicense("A"));
            Assert.Same(MinimalLicenseGuard.Instance, new LicenseGuardFactory().Create("A"));
        }

        [Fact]
        public void ExecutionDependencies_HoldWhatEachPackageBuildsOn_DependentPackagesFirst()
        {
            // The chain is 1 → 7 → 5 → 0, written out of order on purpose.
            Package(0);
            Package(5, 0);
            Package(1, 7);
            Package(7, 5);

            var dependencies = _api.GetExecutionDependencies("A");

            // The keys are ordered with dependents first. Package 1 gets all it builds on,
            // including indirect ones: 7, 5 and 0.
            Assert.Equal(new[] { 1, 7, 5, 0 }, dependencies.Keys);
            Assert.Equal(new[] { 7, 5, 0 }, dependencies[1]);
            Assert.Empty(dependencies[0]);
        }

        private void Package(int id, params int[] required)
        {
            // This is the package.conf layout the api reads: Config Id plus
            // Dependencies/RequiredPackages as <int> elements.
            var folder = Directory.CreateDirectory(Path.Combine(_folder, "data", "A", "Packages", id.ToString())).FullName;
            File.WriteAllText(Path.Combine(folder, "package.conf"),
                $"<Config Id=\"{id}\"><Dependencies><RequiredPackages>{string.Concat(Array.ConvertAll(required, r => $"<int>{r}</int>"))}</RequiredPackages></Dependencies></Config>");
        }

        [Fact]
        public void DefDbHash_FollowsTheDefDbFiles_AndIsKeptInInfoXml()
        {
            var db = Directory.CreateDirectory(Path.Combine(_folder, "data", "A", "defx", "db")).FullName;
            File.WriteAllText(Path.Combine(db, "defdb.xml"), "<DefDb/>");
            // The hash is taken before the file changes, so the stored value below differs from
            // the current one.
            var hash = _api.GetDefDbFileHash("A");
            File.WriteAllText(Path.Combine(db, "defdb.xml"), "<DefDb Changed=\"1\"/>");

            Assert.NotEqual(hash, _api.GetDefDbFileHash("A"));

            _api.SetInstallIdInfoDefDbHash("A", hash);

            var info = InstallationInfo.CreateFromXml(File.ReadAllText(Path.Combine(_folder, "data", "A", "info.xml")));
            // Writing the hash rewrites info.xml but keeps its other values, such as MainLanguage.
            Assert.Equal((hash, "en"), (info.DefDbHash, info.MainLanguage));
        }

        [Fact]
        public void ShippedExample_HasOneActiveInstallWithADataPathBesideIt()
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test output folder to the one holding CyroTix.csproj, next to
            // which the shipped example lies.
            while (!File.Exists(Path.Combine(root, "CyroTix.csproj")))
                root = Path.GetDirectoryName(root);
            var example = AdminApi.Load(Path.Combine(root, "018_CyroTixServerCoreApiLib", "installs.xml"));

            Assert.Equal(Path.Combine(root, "018_CyroTixServerCoreApiLib", "data", "DEMO"), example.GetDataPath("DEMO"));
            Assert.False(example.IsInstallIdInServiceMode("DEMO"));
            Assert.False(example.GetNetworkConfiguration().DetailedRightMessages);
        }
    }
}
