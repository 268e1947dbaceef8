using System.Linq;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.UI.Pages.Info;
using CyroTix.Mobile.UI.Pages.Selection;
using CyroTix.Mobile.UI.Pages.ServiceCoordinator;
using CyroTix.Mobile.UI.Pages.Symbols;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Toolkit.Consts;
using ZalroNor;
using ZalroNor.Context.Impl;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// Issue #44's jobs 11 to 13 through the app's pages against the demo server, behind the licence check: the selection
    /// "Alle Geräte", the service coordinator and the info page, the symbol picker.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class SelectionInfoSymbolsTests
    {
        /// <summary>
        /// Runs an icon's action rule on the app's rule runtime with the shown page as the current page, as
        /// MobileRules.Action runs the rule an icon names (the demo's compact overview offers no icon for these pages).
        /// </summary>
        private static void Action(DemoApp app, string rule)
        {
            var env = new DictionaryAppContext();
            env.Add(app.Page, RuleArgNames.CurrentMobilePage);
            UnityBase.Resolve<ICompilerService>().Compile(new ScriptSource("0.Mobile.Overview.Icon", rule)).Run(env, "0.Mobile.Overview.Icon");
        }

        [Fact]
        public void Selection_AllDevices_ShowsNumberNameAndQuantity()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                Action(app, "[AppNavApi_ShowSelection [BaseApiDefinition_StaticGuid \"bfc2e3b4-c243-45aa-bd36-cbcf7dd84a45\"] false]");

                var lines = app.WaitFor(l => l.Contains("G-003"));
                Assert.IsType<SelectionPage>(app.Page);
                Assert.Contains(lines, l => l.EndsWith("NavTitleLabel: Alle Geräte"));
                Assert.Contains(lines, l => l.EndsWith("titleLabel: G-001"));
                Assert.Contains(lines, l => l.EndsWith("headerTextLabel: Kreiselpumpe Halle 1 • 2"));
            }
        }

        [Fact]
        public void ServiceCoordinatorAndInfo_OpenWithTheirContent()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                Action(app, "[AppNavApi_ShowServiceCoordinator false]");
                app.WaitFor(l => l.EndsWith("label: Geräte"));
                Assert.IsType<ServiceCoordinatorPage>(app.Page);
                app.Do("tap 0"); // the group "Geräte" opens: its favourite
                Assert.Contains(app.Lines(), l => l.EndsWith("label: Alle Geräte"));

                app.Do("tap back.png");
                Action(app, "[AppNavApi_ShowInfo false]");
                var lines = app.WaitFor(l => l.EndsWith("label: DEMO"));
                Assert.IsType<InfoPage>(app.Page);
                Assert.Contains(lines, l => l.EndsWith("label: admin"));
            }
        }

        [Fact]
        public void Symbols_PickerOfTheCategorysSymbolField_ListsTheDemosImages()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                app.Do("tap 3"); // the tile "Kategorien"
                app.Do("set SearchEntry P");
                var lines = app.WaitFor(l => l.EndsWith("label: PUMPE"));
                var row = lines[lines.ToList().FindIndex(l => l.EndsWith("label: PUMPE")) - 1].Trim().Split(' ')[0];
                app.Do("tap " + row);
                app.WaitFor(l => l.EndsWith("tap SearchValue"));
                app.Do("tap SearchValue");

                lines = app.WaitFor(l => l.EndsWith("label: green"));
                Assert.IsType<SymbolsPage>(app.Page);
                Assert.Contains(lines, l => l.EndsWith("label: blue"));
                Assert.All(((SymbolsPage)app.Page).View.Images, image => Assert.NotNull(image.Source));
            }
        }
    }
}
