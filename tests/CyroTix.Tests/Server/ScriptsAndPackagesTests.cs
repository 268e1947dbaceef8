using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.Db.Connection.License;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Scripting;
using CyroTix.Package.Server;
using CyroTix.Process.Lib.Brick;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Packages;
using CyroTix.Process.Lib.Server;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.License;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Xunit;
using ZalroNor;
using ZalroNor.APIDefinitionFactory;
using ZalroNor.Configuration;
using ZalroNor.Factory;
using ZalroNor.Context.Impl;
using ZalroNor.Loader;

namespace CyroTix.Tests.Server
{
    /// <summary>
    /// The demo installation's scripts, compact overview and packages through the in-process server behind the licence check.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class ScriptsAndPackagesTests
    {
        /// <summary>
        /// Script names are kept lower-case in the script list, so the test lowercases this name
        /// for the lookup.
        /// </summary>
        private const string ButtonRule = "0.Mobile.Custom.Menu.CustomButtons";

        [Fact]
        public void DemoButtonScript_IsFoundLoadedAndRunByTheAppsInterpreter()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var api = server.Call<IProcessApi>();

                Assert.True(api.ScriptExists(null, ButtonRule));
                Assert.Equal(ScriptScope.Mobile, api.GetScriptProperties(new Script(ButtonRule, ScriptType.System)).Scope);
                var cache = api.LoadScripts(ScriptScope.Mobile);
                Assert.Contains(ButtonRule.ToLowerInvariant(), cache.ScriptList);

                // What the app's Bootstrapper registers for running its scripts.
                var container = UnityBase.Container;
                // These registrations go into the shared container; the collection attribute keeps
                // other tests using it from running at the same time.
                container.RegisterInstance<IBrickTable>(MobileBrickTable.Instance);
                container.RegisterInstance<IApiResolver>((IApiResolver)MobileBrickTable.Instance);
                container.RegisterType<IScriptLoader, ScriptLoader>();
                // Rule calls resolve through the factory registered under the name "Rule", with
                // scope BIZ.
                container.RegisterType<IApiDefinitionFactory, RulecallApiDefinitionFactory>(BrickFunctionTypes.Rule.ToString(),
                    new InjectionProperty(nameof(RulecallApiDefinitionFactory.Scope), BrickScope.BIZ));
                var buttons = new List<CustomButtonModel>();
                var env = new DictionaryAppContext();
                // The script adds its buttons to the list passed under MobileCustomButtonList.
                env.Add(buttons, RuleArgNames.MobileCustomButtonList);

                try
                {
                    new ScriptInterpreterCompilerService().Compile(cache.Load(ButtonRule)).Run(env, ButtonRule);

                    Assert.Equal("0.Mobile.Card.New", Assert.Single(buttons).ActionRule);
                }
                finally
                {
                    // The brick definitions the run resolved for the installation are cached per installation.
                    AppStackFactory.ClearFactories();
                    // Cleared in finally so a failed assertion does not leave cached definitions
                    // behind for later tests.
                    BrickDefinitionFactory.ClearFactories();
                }
            }
        }

        [Fact]
        public void ServerRule_CallsAnInterfaceBrickOfTheServersBrickTable_AndReturnsItsResult()
        {
            using (var server = new DemoServer())
            {
                var token = server.SignIn();
                // Binding the token makes this session current while the script compiles and runs.
                using (token.Bind())
                {
                    try
                    {
                        // DefLibApi_* is declared on IDefLibApiScripting, whose table entry names its original library.
                        var script = UnityBase.Resolve<ICompilerService>().Compile(
                            new CyroTix.Process.Lib.Interpreter.ScriptSource("0.test.objects", "[DefLibApi_AllAvailableObjectDefFileNo2]"));

                        // 110 is the demo's device table, which also appears in the overview test.
                        Assert.Contains(110, (IList<int>)script.Run(new DictionaryAppContext(), "0.test.objects"));
                    }
                    finally
                    {
                        AppStackFactory.ClearFactories();
                        BrickDefinitionFactory.ClearFactories();
                    }
                }
            }
        }

        [Fact]
        public void CompactOverviewMenu_HasTheDemoRibbonsTab_WithItsObjectGroups()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();

                var section = Assert.Single(server.Call<IProcessApi>().GetCompactOverviewMenu(false).GetMenuSections());

                Assert.Equal("Stammdaten", section.Label.De);
                Assert.Equal(new[] { (110, "Geräte"), (111, "Kategorien") }, section.GetTableGroups().Select(g => (g.TblNo, g.Label.De)));
            }
        }

        [Fact]
        public void DemoInstallation_ListsItsPackage_WhoseRulesItsOwnLicenceGuardRefuses()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var packages = server.Call<IPackageApi>();

                // The demo installation has only package 0 active.
                Assert.Equal(new[] { 0 }, packages.GetActivePackages(DemoServer.InstallId));
                // This passes while the test server's guard is still in place.
                Assert.True(packages.CanExecute(DemoServer.InstallId, null, ButtonRule));

                // From here on the installation's own licence guard: the demo installation has no licence file.
                UnityBase.Container.RegisterType<ILicenseGuardFactory, LicenseGuardFactory>(new ContainerControlledLifetimeManager());
                // Clearing the factory LicenseGuard holds statically makes the next check use the
                // factory just registered.
                typeof(LicenseGuard).GetField("_licenseGuardFactory", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

                // Without a licence file, the installation's own guard refuses the rule.
                Assert.False(packages.CanExecute(DemoServer.InstallId, null, ButtonRule));
            }
        }
    }
}
