using System.Linq;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Overview;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The demo installation's mobile rules (package 0) as the app asks them, through the app's own pages against the demo
    /// server, behind the licence check.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class DemoRulesTests
    {
        [Fact]
        public void SignIn_EndsOnTheHomePage()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();

                Assert.IsType<CompactOverviewPage>(app.Page);
            }
        }

        [Fact]
        public void HomePagesFooter_HasTheDemosButton_WhichOpensANewDeviceCard()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                var button = Assert.Single(((NavPage)app.Page).FooterView.NavItems);

                foreach (var tap in button.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(button);

                // The demo's "Neu" button: a new device card.
                Assert.Contains(app.WaitFor(l => l.StartsWith("=== CardObjCatPage")), l => l.EndsWith("label NavTitleLabel: Gerät"));
            }
        }

        [Fact]
        public void SignInNotCompact_EndsOnTheObjectCatalogOverview_WhoseIconsOpenTheirPages()
        {
            using (var app = new DemoApp())
            {
                var overview = app.SignIn(compact: false);

                Assert.IsType<OverviewPage>(app.Page);
                foreach (var label in new[] { "Demo", "Gerätesuche", "Globale Suche", "Alle Geräte", "Info" })
                    Assert.Contains(overview, l => l.EndsWith(" label: " + label));
                // Each icon's rule opens its page: the device search with its cards, the global
                // search, the selection "Alle Geräte" with the devices' number, name and quantity, the info page
                // with the session's user and installation.
                foreach (var (icon, page, shows) in new[] { ("Gerätesuche", "CardSearchPage", new[] { " label: G-001" }),
                    ("Globale Suche", "GlobalSearchPage", new[] { " entry customEntry: \"\" (Suchbegriffe:)" }),
                    ("Alle Geräte", "SelectionPage", new[] { " label titleLabel: G-001", " label headerTextLabel: Kreiselpumpe Halle 1 • 2",
                        " label titleLabel: G-002", " label headerTextLabel: Antriebsmotor Band 3 • 1",
                        " label titleLabel: G-003", " label headerTextLabel: Sicherheitsventil Kessel • 4" }),
                    ("Info", "InfoPage", new[] { " label: admin", " label: DEMO" }) })
                {
                    app.TapAbove(icon);
                    var lines = app.WaitFor(l => l.EndsWith(shows.Last()));
                    Assert.StartsWith("=== " + page, lines[0]);
                    Assert.All(shows, line => Assert.Contains(lines, l => l.EndsWith(line)));
                    app.Do("back");
                    app.WaitFor(l => l.StartsWith("=== OverviewPage"));
                }
            }
        }

        [Fact]
        public void FieldChange_OnADemoCard_IsAccepted()
        {
            using (var app = new DemoApp())
            {
                app.SignIn(compact: false);
                app.TapAbove("Gerätesuche");
                app.WaitFor(l => l.StartsWith("=== CardSearchPage"));
                app.TapAbove("G-001");
                var card = app.WaitFor(l => l.EndsWith(" entry entry: \"Kreiselpumpe Halle 1\""));

                // The name's entry (Bezeichnung): focused, typed and left, which writes the field.
                app.Do("set " + DemoApp.No(card, " entry entry: \"Kreiselpumpe Halle 1\"", 0) + " Kreiselpumpe Halle 9");

                var page = (CardObjCatPage)app.Page;
                for (var i = 0; i < 100 && !page.Model.HasChanges; i++)
                    app.Do("print");
                Assert.True(page.Model.HasChanges);
                Assert.Contains(app.Lines(), l => l.EndsWith(" entry entry: \"Kreiselpumpe Halle 9\""));
            }
        }
    }
}
