using System.Linq;
using CyroTix.Mobile.UI.Pages.ServiceCoordinator;
using CyroTix.Mobile.UI.Pages.Symbols;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// Issue #44's jobs 12 and 13 through the app's pages against the demo server, behind the licence check: the service
    /// coordinator, the symbol picker. Job 11 (the selection "Alle Geräte") and job 12's info page are asserted where
    /// job 9 opens them from the object/catalog overview (DemoRulesTests).
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class SelectionInfoSymbolsTests
    {
        [Fact]
        public void ServiceCoordinator_ShowsItsGroup_WithTheFavourite()
        {
            using (var app = new DemoApp())
            {
                app.SignIn(compact: false);
                app.TapAbove("Service-Koordinator");
                app.WaitFor(l => l.EndsWith("label: Geräte"));
                Assert.IsType<ServiceCoordinatorPage>(app.Page);
                app.Do("tap plus.png"); // the group "Geräte" opens: its favourite
                Assert.Contains(app.Lines(), l => l.EndsWith("label: Alle Geräte"));
            }
        }

        [Fact]
        public void Symbols_PickerOfTheCategorysSymbolField_ListsTheDemosImages_TheCardsSaveStoresTheChosenOne()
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
                // the symbol green chosen (its tile, then ✓) and the name changed: the card's save stores both
                app.Do("tap " + DemoApp.No(lines, "label: green", -1));
                app.Do("tap ✓");
                var card = app.WaitFor(l => l.EndsWith("tap: save.png"));
                app.Do("set " + DemoApp.No(card, "label: Bezeichnung", 1) + " Pumpe X");
                app.Do("tap save.png");
                app.WaitFor(l => l.Contains("sind erfolgreich gespeichert"));
                Assert.Equal(new object[] { "Pumpe X", "green" }, app.DbRow("SELECT F12, F8001 FROM T_OBJ11 WHERE F5 = @p0", "PUMPE"));
            }
        }
    }
}
