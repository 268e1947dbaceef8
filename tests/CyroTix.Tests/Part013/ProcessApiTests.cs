using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CyroTix.BrickSDK1.Attr;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.DefLib.Core.View.Ribbon.Impl;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Server;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Tests.Part008;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part013
{
    /// <summary>
    /// The server's ProcessApi over the scripts of an installation "T" (Packages/5/Process of its data path), for the
    /// calls that name the installation themselves, and the compact overview it builds from the user's ribbon.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class ProcessApiTests : IDisposable
    {
        /// <summary>
        /// As in the package tests, the cached static proxy factory is cleared so that this test's
        /// container supplies it.
        /// </summary>
        private static readonly FieldInfo ProxyFactoryField = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "test013process-" + Guid.NewGuid().ToString("N"));

        private sealed class ProxyFactory : IProxyFactory
        {
            private readonly AdminApi _api;
            public ProxyFactory(AdminApi api) => _api = api;
            /// <summary>
            /// Only IAdminApi and IDefReaderApi are served. Any other interface throws with its
            /// name, so an unexpected server call fails the test visibly.
            /// </summary>
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking) =>
                interfaceType == typeof(IAdminApi) ? _api
                : interfaceType == typeof(IDefReaderApi) ? DispatchProxy.Create<IDefReaderApi, DefReader>()
                : throw new InvalidOperationException(interfaceType.Name);
        }

        /// <summary>The ribbons as the user may see them: the world "def" has one, no other world has one.</summary>
        public class DefReader : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Only ReadViewRibbonFiltered is expected to be called. Any other method throws.
                if (targetMethod.Name != nameof(IDefReaderApi.ReadViewRibbonFiltered))
                    throw new NotSupportedException(targetMethod.Name);
                // Any world other than "def" has no ribbon.
                if ((string)args[1] != "def")
                    return null;
                var tab = new RibbonTab { Name = new MultiLangString("Stammdaten", true) };
                tab.RibbonGroups.Add(new RibbonGroupObject { TableNo = 110, Name = new MultiLangString("Geräte", true), Icon = "device" });
                // Group 111 is invisible and the custom group is no object group. Neither may
                // appear in the overview.
                tab.RibbonGroups.Add(new RibbonGroupObject { TableNo = 111, IsVisible = false });
                tab.RibbonGroups.Add(new RibbonGroupCustom { Name = new MultiLangString("Eigene", true) });
                var ribbon = new Ribbon();
                ribbon.RibbonTabs.Add(tab);
                // A tab without groups still gives a section of its own.
                ribbon.RibbonTabs.Add(new RibbonTab { Name = new MultiLangString("Extras", true) });
                return ribbon;
            }
        }

        public ProcessApiTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "installs.xml"),
                "<CyroTixServer><InstallIds><InstallIdConfiguration><IsActive>true</IsActive><InstallId>T</InstallId><DataPath>data</DataPath>" +
                "<DbType>MsSql</DbType></InstallIdConfiguration></InstallIds></CyroTixServer>");
            // Scripts live under Packages/5/Process. Their full name is "5." followed by the path
            // with '/' replaced by '.', e.g. 5.Mobile.Menu.CustomButtons.
            Script("Mobile/Menu/CustomButtons", "[MobileCustomButtonsApi_AddButton \"Neu\" \"add\" \"5.Mobile.Card.New\" 0]");
            // The leading // line is the script's header comment. The !Script block declares
            // argument n as Int32 and returns Int32.
            Script("Lib/Tools/Twice", "// doubles n\r\n[!Script [[@n #\"System.Int32\"]] #\"System.Int32\" [Add @n @n]]");
            Script("LibServer/Sum", "// adds a and b\r\n[!Script [[@a #\"System.Int32\"] [@b #\"System.Int32\"]] #\"System.Int32\" [Add @a @b]]");
            var container = new UnityContainer();
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            container.RegisterInstance<IProxyFactory>(new ProxyFactory(AdminApi.Load(Path.Combine(_folder, "installs.xml"))));
            UnityBase.Reinit(container);
            ProxyFactoryField.SetValue(null, null);
        }

        private void Script(string path, string source)
        {
            // ScriptExtension is appended, so lookups by full name must add it as well.
            var file = Path.Combine(_folder, "data", "Packages", "5", "Process", path + ProcessApi.ScriptExtension);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, source);
        }

        public void Dispose()
        {
            ProxyFactoryField.SetValue(null, null);
            UnityBase.Reinit();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ScriptExists_FindsTheScriptFileByItsFullNameInAnyCase()
        {
            var api = new ProcessApi();

            // The lowercase name still finds the file written in mixed case.
            Assert.True(api.ScriptExists("T", "5.mobile.menu.custombuttons"));
            Assert.True(api.ScriptExists("T", "5.Lib.Tools.Twice"));
            Assert.False(api.ScriptExists("T", "5.Mobile.Menu.CustomMenu"));
            // No package 6 exists under the data path.
            Assert.False(api.ScriptExists("T", "6.Mobile.Menu.CustomButtons"));
        }

        [Fact]
        public void LibDefinitions_AreTheLibraries_ServerLibrariesOnlyForTheWebScope()
        {
            var api = new ProcessApi();

            // For BIZ only the Lib script is offered, and not as a server-side library.
            var mobile = api.LoadLibDefinitions("T", BrickScope.BIZ).Cast<RuleCallApiDefinition>().ToList();
            var twice = Assert.Single(mobile);
            // The intern name is "ExecuteRule_" plus the full script name.
            Assert.Equal(("ExecuteRule_5.Lib.Tools.Twice", 5, false), (twice.InternName, twice.PackageId, twice.IsServerSideLib));
            // The declared Int32 argument is offered as int?, while the return type stays int.
            Assert.Equal(typeof(int?), Assert.Single(twice.Parameter).ParameterType);
            Assert.Equal(typeof(int), twice.ReturnType);

            var web = api.LoadLibDefinitions("T", BrickScope.Gui).Cast<RuleCallApiDefinition>().ToList();
            // The Gui scope also offers the LibServer script, marked as server-side.
            var sum = Assert.Single(web, d => d.IsServerSideLib);
            Assert.Equal("5.LibServer.Sum", sum.TargetRuleFullname);
            Assert.Equal(new[] { "a", "b" }, sum.Parameter.Select(p => p.Name));
        }

        [Fact]
        public void CompactOverview_HasASectionForEachTabOfTheUsersRibbon_WithItsVisibleObjectGroups()
        {
            // The bound token names user and installation "T". GetCompactOverviewMenu reads them
            // from it. Disposing the binding unbinds it after the block.
            var token = new SecurityToken("anna", "T", 1, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE", LHCurrencies.Euro, LHCurrencies.Euro, "12");
            using (token.Bind())
            {
                var sections = new ProcessApi().GetCompactOverviewMenu(false).GetMenuSections();

                Assert.Equal(new[] { "Stammdaten", "Extras" }, sections.Select(x => (string)x.Label));
                var group = Assert.Single(sections[0].GetTableGroups());
                Assert.Equal((110, "Geräte", "device"), (group.TblNo, (string)group.Label, group.Icon));
                Assert.Empty(sections[1].GetTableGroups());
            }
        }
    }
}
