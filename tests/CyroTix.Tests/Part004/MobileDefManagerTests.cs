using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CyroTix.DBLayer.Traditional.Context;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.DefLib.Core.Enum;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Toolkit.FileStore;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Minimal;
using Unity;
using Xunit;
using CoreDefDb = CyroTix.DefLib.Core.Db.DefDb;
using CoreDefView = CyroTix.DefLib.Core.View.DefView;
using CoreField = CyroTix.DefLib.Core.Db.Field;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The app's def manager (Bootstrapper registers MobileDefManagerFactory): definitions come from
    /// the server's IDefReaderApi and are cached in the "DefStore" file store while the guids match.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class MobileDefManagerTests
    {
        private const string InstallId = "test004";

        /// <summary>Stands in for the server side of IDefReaderApi; counts the calls.</summary>
        private sealed class ServerDefReader : IDefReaderApi
        {
            /// <summary>
            /// This field is mutable so a test can simulate a changed definition on the server. The
            /// view guid stays "v_1".
            /// </summary>
            public string DbGuid = "b_1";
            public int ReadDefDbsCalls;
            public int ReadDefViewsCalls;

            public List<CoreDefDb> ReadDefDbs(string installId)
            {
                ReadDefDbsCalls++;
                return new List<CoreDefDb> { Other500() };
            }

            public List<CoreDefView> ReadDefViews(string installId, string worldName, ViewType viewsToGet = ViewType.View_And_MobileView)
            {
                ReadDefViewsCalls++;
                // Only world "def" has views; every other world gets an empty list.
                return worldName == "def" ? new List<CoreDefView> { View500() } : new List<CoreDefView>();
            }

            public DefLib.Core.View.Ribbon.Ribbon ReadViewRibbon(string installId, string worldName)
                => worldName == "def" ? new DefLib.Core.View.Ribbon.Ribbon() : null;
            public DefLib.Core.View.Ribbon.Ribbon ReadViewRibbonFiltered(string installId, string worldName)
                => worldName == "def" ? new DefLib.Core.View.Ribbon.Ribbon() : null;
            public string ReadDefGuid(string installId, bool isDefDb) => isDefDb ? DbGuid : "v_1";
            /// <summary>
            /// Calls the manager should never make throw, so a stray call fails the test.
            /// </summary>
            public void DeleteDefGuid(string installId, bool isDefDb) => throw new NotSupportedException();
            public void DeleteDefGuids(string installId) => throw new NotSupportedException();
            public string WriteDefGuid(string installId, Guid guid, bool isDefDb) => throw new NotSupportedException();
        }

        private sealed class ServerProxyFactory : IProxyFactory
        {
            public ServerDefReader Reader = new ServerDefReader();

            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => interfaceType == typeof(IDefReaderApi) ? Reader : throw new InvalidOperationException(interfaceType.Name);
        }

        /// <summary>A file store in memory, one per install (the app's is a folder per install).</summary>
        public sealed class MemoryFileStore : IFileStore
        {
            /// <summary>
            /// The container builds a new store for every resolution. The static dictionary lets a
            /// later manager see what an earlier one cached, so Run clears it before and after each
            /// test.
            /// </summary>
            public static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

            public MemoryFileStore(string installId)
            {
            }

            private sealed class StoringStream : MemoryStream
            {
                private readonly string _name;
                public StoringStream(string name) { _name = name; }
                /// <summary>
                /// Content is stored only when the stream is disposed. A writer that never disposes
                /// leaves no file.
                /// </summary>
                protected override void Dispose(bool disposing)
                {
                    Files[_name] = ToArray();
                    base.Dispose(disposing);
                }
            }

            /// <summary>
            /// A missing name throws KeyNotFoundException from the dictionary indexer.
            /// </summary>
            public Stream LoadFileStreamForReadAsync(string filename) => new MemoryStream(Files[filename]);
            public Stream LoadFileStreamForWriteAsync(string filename) => new StoringStream(filename);
            public DateTime GetLastFileWriteDate(string fileName) => DateTime.MinValue;
            public bool Exists(string fileName) => Files.ContainsKey(fileName);
            public bool Delete(string fileName) => Files.Remove(fileName);
            public string[] ListFiles() => Files.Keys.ToArray();
            public void ClearStore() => Files.Clear();
            public string StorePath => "";
        }

        private sealed class TestConfiguration : IDefAccessConfiguration
        {
            public LHCurrencies[] GetSideCurrencies(string installId) => new LHCurrencies[0];
            public LHCurrencies[] GetInstallIdCurrencies(string installId) => new[] { LHCurrencies.Euro };
            public LHCurrencies GetMainCurrency(string installId) => LHCurrencies.Euro;
            public string[] GetInstallIdLangs(string installId) => new[] { "de" };
            public LHLangs GetMainLang(string installId) => LHLangs.German;
        }

        private sealed class NoLicenseGuardFactory : ILicenseGuardFactory
        {
            public ILicenseGuard Create(string installId, ILicense license = null) => MinimalLicenseGuard.Instance;
        }

        private static CoreDefView View500()
        {
            return new CoreDefView(Other500())
            {
                CardView = new DefLib.Core.View.CardView { CardRanges = new List<DefLib.Core.View.CardRange> { new DefLib.Core.View.CardRange { Name = new MultiLangString("Bereich", true) } } }
            };
        }

        private static DefDbOtherBase Other500()
        {
            return new DefDbOtherBase
            {
                TableNo = 500, DBTable = "T_OTHER500", Name = new MultiLangString("Andere 500", true),
                Fields = new[] { new CoreField { FId = 1000, FieldType = FieldType.Number, ColumnName = "F1000", Name = new MultiLangString("Feld", true) } }
            };
        }

        private static void Run(Action<ServerProxyFactory> test)
        {
            var container = new UnityContainer();
            var proxies = new ServerProxyFactory();
            container.RegisterInstance<IProxyFactory>(proxies);
            // The store is registered under MobileDefManager's name for it; an unnamed
            // registration would not be found.
            container.RegisterType<IFileStore, MemoryFileStore>(MobileDefManager.FileStoreUnityName);
            container.RegisterInstance<IDefAccessConfiguration>(new TestConfiguration());
            container.RegisterInstance<ILicenseGuardFactory>(new NoLicenseGuardFactory());
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            UnityBase.Reinit(container);
            var token = new SecurityToken("planner", InstallId, 1, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE",
                LHCurrencies.Euro, LHCurrencies.Euro, "1");
            try
            {
                MemoryFileStore.Files.Clear();
                CallableFactory.Server = null;
                typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                using (token.Bind())
                {
                    test(proxies);
                }
            }
            finally
            {
                MemoryFileStore.Files.Clear();
                typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void Create_LoadsTheTablesFromTheServerAndCachesThem()
        {
            Run(proxies =>
            {
                var manager = (MobileDefManager)new MobileDefManagerFactory().Create(InstallId);

                Assert.True(manager.DbWorld.Tables.ContainsKey(500));
                Assert.Equal(1, proxies.Reader.ReadDefDbsCalls);
                Assert.True(MemoryFileStore.Files.ContainsKey(InstallId + "_de-DE_defdb.file"));
                // The guid file may start with a UTF-8 byte order mark, hence the Trim. Cache file
                // names combine install id, culture and kind.
                Assert.Equal("b_1", System.Text.Encoding.UTF8.GetString(MemoryFileStore.Files[InstallId + "_de-DE_defdb.guid"]).Trim('\uFEFF'));
            });
        }

        [Fact]
        public void SecondStart_WithTheSameGuid_ReadsTheTablesFromTheCache()
        {
            Run(proxies =>
            {
                new MobileDefManager(InstallId, true);
                var again = new MobileDefManager(InstallId, true);

                // A matching guid lets the second manager load from the cache, so the server was
                // read only once.
                Assert.Equal(1, proxies.Reader.ReadDefDbsCalls);
                Assert.True(again.DbWorld.Tables.ContainsKey(500));
            });
        }

        [Fact]
        public void SecondStart_WithANewServerGuid_ReloadsTheTables()
        {
            Run(proxies =>
            {
                new MobileDefManager(InstallId, true);
                // Changing the server guid invalidates the cache, and the second manager reads
                // from the server again.
                proxies.Reader.DbGuid = "b_2";
                new MobileDefManager(InstallId, true);

                Assert.Equal(2, proxies.Reader.ReadDefDbsCalls);
            });
        }

        [Fact]
        public void OtherWorld_GetsTheDefViewsItLacksAsVirtual()
        {
            Run(proxies =>
            {
                var manager = new MobileDefManager(InstallId, true);
                // "sales" has no views on the server, so table 500 gets a virtual view built from
                // its table definition.
                var world = manager.UserViewWorld(SecurityToken.FromThread(), "sales");

                Assert.True(world.Tables(500).DefViewBase.IsVirtual);
            });
        }

        [Fact]
        public void ServerDefManager_ReadsTheDefinitionsOnEveryCreationWithoutCache()
        {
            Run(proxies =>
            {
                var first = new DefManagerFactory().Create(InstallId);
                new DefManagerFactory().Create(InstallId);

                Assert.True(first.DbWorld.Tables.ContainsKey(500));
                // The server-side manager reads on every creation and writes nothing to the file
                // store.
                Assert.Equal(2, proxies.Reader.ReadDefDbsCalls);
                Assert.Empty(MemoryFileStore.Files);
            });
        }
    }
}
