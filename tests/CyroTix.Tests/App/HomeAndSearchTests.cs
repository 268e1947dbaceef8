using System.Linq;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Group;
using CyroTix.Mobile.UI.Controls.Menu;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.GlobalSearch;
using CyroTix.Mobile.UI.Pages.Search;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The home page (the compact overview), the card search its search bar opens and the global search of the demo's
    /// menu, through the app's own pages against the demo server, behind the licence check.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class HomeAndSearchTests
    {
        /// <summary>Raises what a touch on the view raises (the screen names no menu row yet).</summary>
        private static void Touch(View view)
        {
            // The recognizers are copied first, because a tap handler that changed the collection
            // would break the loop over it.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        [Fact]
        public void Home_ShowsTheCompactMenusSection_ATileOpensItsSearchBar_AndTheQrIconTheScanner()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();

                var section = Assert.Single(app.Page.Descendants().OfType<GroupHeaderView>());
                Assert.Equal("Stammdaten", section.GroupTitle);
                Assert.NotNull(section.GroupIconSource);
                Assert.Equal(new[] { "Geräte", "Kategorien" }, app.Page.Descendants().OfType<TabGroup>().Select(t => t.CompactTabGroupViewModel.Name));
                // The tiles show their table groups' icons (the demo's ribbon: Geräte blue, Kategorien green).
                Assert.Contains(app.WaitFor(l => l.EndsWith(" tap: green")), l => l.EndsWith(" tap: blue"));

                Assert.Contains(app.Do("tap green"), l => l.EndsWith("entry SearchEntry: \"\" (\"Kategorien\" suchen...)"));
                Assert.Contains(app.Do("tap blue"), l => l.EndsWith("entry SearchEntry: \"\" (\"Geräte\" suchen...)"));

                app.Do("tap QrIcon");
                app.WaitFor(l => l == "=== QrCodeScanPage");
            }
        }

        [Fact]
        public void CardSearch_FromTheHomePagesSearchBar_ListsTheHits_AndNothingForTextWithNoHit()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                app.Do("tap blue"); // the tile Geräte

                app.Do("set SearchEntry pumpe");

                var lines = app.WaitFor(l => l.EndsWith("label: G-001"));
                Assert.IsType<CardSearchPage>(app.Page);
                // Only G-001 matches "pumpe", so there is exactly one hit row.
                Assert.Single(lines, l => l.EndsWith(" cell:"));
                Assert.Contains(lines, l => l.EndsWith("label: • Kreiselpumpe Halle 1"));

                app.Do("set SearchEntry Turbine");
                // The hit list refreshes after the text changes. The screen is printed until G-001
                // is gone, at most 100 times, so a list that never clears still ends in the
                // assertion below.
                for (var i = 0; i < 100 && app.Lines().Any(l => l.EndsWith("label: G-001")); i++)
                    app.Do("print");
                Assert.DoesNotContain(app.Lines(), l => l.EndsWith(" cell:"));
            }
        }

        [Fact]
        public void GlobalSearch_FromTheMenu_FindsTheDevicesOfTheUsersClientOnly()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                Touch(app.Page.Descendants().OfType<TitleHeader>().Single().MenuIcon.Image);
                app.Do("print");
                Touch(app.Page.Descendants().OfType<MainMenu>().Single().ListView.Children.OfType<Grid>()
                    .Single(row => row.Children.OfType<Label>().Any(l => l.Text == "Globale Suche")));
                app.WaitFor(l => l.StartsWith("=== GlobalSearchPage"));

                app.Do("set customEntry pumpe");

                var lines = app.WaitFor(l => l.EndsWith("titleLabel: G-001"));
                Assert.IsType<GlobalSearchPage>(app.Page);
                Assert.Contains(lines, l => l.Contains("G-001 • Kreiselpumpe Halle 1"));
                // G-101 and "Werk 2" belong to another client's devices and must not be among the
                // hits.
                Assert.DoesNotContain(lines, l => l.Contains("G-101") || l.Contains("Werk 2"));
            }
        }
    }
}
