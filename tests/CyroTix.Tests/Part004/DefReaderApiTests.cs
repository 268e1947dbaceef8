using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using CyroTix.DBLayer.Traditional.Context;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.DefLib.Core.View.Ribbon.Impl;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Toolkit.Session;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The server's DefReaderApi (IDefReaderApi in the call table): definition files and version
    /// markers below the installation's data path.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class DefReaderApiTests
    {
        /// <summary>Stands in for IAdminApi: only the data path of the installation.</summary>
        public class AdminApiStub : DispatchProxy
        {
            /// <summary>
            /// This is static because DispatchProxy.Create builds the stub instance itself and
            /// gives no way to hand it state. Run sets it, and the shared collection keeps tests
            /// from running at the same time.
            /// </summary>
            public static string DataPath;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Any other IAdminApi call fails at once, so a new dependency of DefReaderApi
                // shows up here.
                if (targetMethod.Name != nameof(IAdminApi.GetDataPath))
                    throw new InvalidOperationException(targetMethod.Name);
                return DataPath;
            }
        }

        private sealed class ServerProxyFactory : IProxyFactory
        {
            /// <summary>
            /// Only IAdminApi gets a proxy; asking for any other interface throws.
            /// </summary>
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => interfaceType == typeof(IAdminApi) ? DispatchProxy.Create<IAdminApi, AdminApiStub>() : throw new InvalidOperationException(interfaceType.Name);
        }

        /// <summary>The user may view table 126 only.</summary>
        private sealed class RightsFactory : IRightsSettingsFactory
        {
            /// <summary>
            /// Table 127 has no entry and so gets no view right.
            /// </summary>
            public RightsSettings CreateRightsSettings(SecurityToken securityToken)
                => new RightsSettings(new HashSet<int>(), new Dictionary<int, TableRights> { { 126, TableRights.View } }, null, null, null, new string[0], null);
        }

        private static void Run(Action<string> test)
        {
            // A fresh folder per run keeps tests and leftovers apart; finally deletes it.
            var dataPath = Path.Combine(Path.GetTempPath(), "cyrotix004_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dataPath, "defx"));
            Directory.CreateDirectory(Path.Combine(dataPath, "defx", "view", "def"));
            AdminApiStub.DataPath = dataPath;
            var container = new UnityContainer();
            container.RegisterInstance<IProxyFactory>(new ServerProxyFactory());
            container.RegisterInstance<IRightsSettingsFactory>(new RightsFactory());
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            // Reinit swaps in this container; the parameterless Reinit in finally drops it again.
            UnityBase.Reinit(container);
            var token = new SecurityToken("planner", "test004", 1, "de-DE", "DEF", TokenSource.FatClient, TokenType.User, "de", "de-DE",
                LHCurrencies.Euro, LHCurrencies.Euro, "1");
            try
            {
                // CallableFactory caches its server and proxy factory statically. Clearing them by
                // reflection makes it resolve the stubs from this container, and the field name
                // must match the private field exactly. The reset is repeated in finally so later
                // tests don't inherit the stub.
                CallableFactory.Server = null;
                typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                using (token.Bind())
                {
                    test(dataPath);
                }
            }
            finally
            {
                typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                UnityBase.Reinit();
                Directory.Delete(dataPath, true);
            }
        }

        [Fact]
        public void ReadDefGuid_WritesAMarkerOnceAndKeepsIt()
        {
            Run(dataPath =>
            {
                var api = new DefReaderApi();

                var first = api.ReadDefGuid("test004", true);

                // The marker holds exactly one '_'. It is written to defx/defdb.guid and returned
                // unchanged on the next call. The view marker (isDefDb false) is a separate value.
                Assert.Equal(2, first.Split('_').Length);
                Assert.Equal(first, File.ReadAllText(Path.Combine(dataPath, "defx", "defdb.guid")));
                Assert.Equal(first, api.ReadDefGuid("test004", true));
                Assert.NotEqual(first, api.ReadDefGuid("test004", false));
            });
        }

        [Fact]
        public void ReadDefGuid_ReplacesAMarkerInAnotherFormat()
        {
            Run(dataPath =>
            {
                // Content without the expected '_' form is treated as a foreign marker and
                // replaced.
                File.WriteAllText(Path.Combine(dataPath, "defx", "defview.guid"), "no-marker");

                var guid = new DefReaderApi().ReadDefGuid("test004", false);

                Assert.NotEqual("no-marker", guid);
                Assert.Equal(2, guid.Split('_').Length);
            });
        }

        [Fact]
        public void ReadViewRibbonFiltered_KeepsOnlyTheTablesTheUserMayView()
        {
            Run(dataPath =>
            {
                var ribbon = new Ribbon
                {
                    RibbonTabs = new List<RibbonTab>
                    {
                        new RibbonTab
                        {
                            RibbonGroups = new List<RibbonGroup>
                            {
                                new RibbonGroupObject { TableNo = 126 },
                                new RibbonGroupObject { TableNo = 127 },
                                new RibbonGroupCatalogs()
                            }
                        }
                    }
                };
                using (var stream = File.Create(Path.Combine(dataPath, "defx", "view", "def", "ribbon.ribbonx")))
                {
                    new XmlSerializer(typeof(Ribbon)).Serialize(stream, ribbon);
                }

                var filtered = new DefReaderApi().ReadViewRibbonFiltered("test004", "def");

                // Table 127 is dropped for lack of rights, and the catalogs group, which has no
                // table, is dropped as well. Only the 126 group remains.
                var group = Assert.Single(filtered.RibbonTabs.Single().RibbonGroups);
                Assert.Equal(126, ((RibbonGroupObject)group).TableNo);
            });
        }

        [Fact]
        public void ReadViewRibbonFiltered_WithoutRibbonFile_GivesNull()
        {
            // A world without a ribbon file gives null, not an empty ribbon.
            Run(dataPath => Assert.Null(new DefReaderApi().ReadViewRibbonFiltered("test004", "sales")));
        }

        [Fact]
        public void ReadDefViews_RefusesAWorldNameOutsideTheViewFolder()
        {
            // A world name that leads out of the view folder via ".." is refused with
            // ArgumentException.
            Run(dataPath => Assert.Throws<ArgumentException>(() => new DefReaderApi().ReadDefViews("test004", Path.Combine("..", "db"))));
        }
    }
}
