using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CyroTix.Mobile.UI.Pages.ServiceCoordinator;
using CyroTix.Mobile.UI.Pages.Symbols;
using log4net.Util;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The service coordinator, the info page's log buttons, the symbol picker and the rows of "Alle Geräte" opening their
    /// cards, through the app's pages against the demo server, behind the licence check. The selection's list and the info
    /// page are asserted where the overview's icons open them from the object/catalog overview (DemoRulesTests).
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
        public void Selection_ARowOpensItsDevicesCard_SwipeNextTheNextRows()
        {
            using (var app = new DemoApp())
            {
                app.SignIn(compact: false);
                app.TapAbove("Alle Geräte");
                var lines = app.WaitFor(l => l.EndsWith(" label titleLabel: G-003"));
                app.Do("tap " + DemoApp.No(lines, " label titleLabel: G-001", -1)); // the row's header
                app.WaitFor(l => l.EndsWith(" entry entry: \"G-001\""));
                app.Do("swipe next");
                app.WaitFor(l => l.EndsWith(" entry entry: \"G-002\""));

                app.Do("back");
                app.WaitFor(l => l.StartsWith("=== SelectionPage"));
                app.Do("set SearchEntry ventil");
                // Same bounded wait as in the search tests: print until the list filtered by
                // "ventil" no longer shows G-001.
                for (var i = 0; i < 100 && app.Lines().Any(l => l.EndsWith(" label titleLabel: G-001")); i++)
                    app.Do("print");
                app.Do("tap " + DemoApp.No(app.Lines(), " label titleLabel: G-003", 2)); // the row's openCardTapArea
                Assert.Contains(app.WaitFor(l => l.StartsWith("=== CardObjCatPage")), l => l.EndsWith(" entry entry: \"G-003\""));
            }
        }

        [Fact]
        public void Info_SendLeavesThePackedLogInDownload_AndResetEmptiesTheLog()
        {
            var log = Path.Combine(AppContext.BaseDirectory, "mobileLog.txt");
            using (var app = new DemoApp())
            {
                app.SignIn(compact: false);
                app.TapAbove("Info");
                app.WaitFor(l => l.EndsWith(" label: admin"));

                app.Do("tap email.png");
                string packed;
                // The email button leaves the packed log as Download/mobileLog.zip in the phone's
                // folder, with one entry, mobileLog.txt.
                using (var zip = ZipFile.OpenRead(Path.Combine(app.PhoneFolder, "Download", "mobileLog.zip")))
                using (var entry = new StreamReader(zip.GetEntry("mobileLog.txt").Open()))
                    packed = entry.ReadToEnd();
                Assert.NotEmpty(packed);
                // The file on disk must begin with the packed text. It may be longer, because the
                // app keeps logging after packing.
                Assert.StartsWith(packed, File.ReadAllText(log));

                app.Do("tap reset.png");
                app.WaitFor(l => l.EndsWith("dialog: Warnung: Sind Sie sicher, dass Sie die Logdateien löschen möchten? [Ja | Nein]"));
                // The reset must empty the log without log4net reporting errors of its own.
                var internalMessages = new List<LogLog>(); // log4net's own errors, which MobileHost's screen would print
                using (new LogLog.LogReceivedAdapter(internalMessages))
                    app.Do("answer Ja");
                Assert.Empty(internalMessages);
                // The app logs on into the emptied file, from its start.
                app.Do("back");
                app.TapAbove("Gerätesuche");
                app.WaitFor(l => l.EndsWith(" label: G-001"));
                var after = File.ReadAllText(log);
                // None of the text from before the reset may remain in the file.
                Assert.DoesNotContain(packed, after);
                // A writer that went on from its old offset after the file was emptied would leave
                // the gap as NUL characters.
                Assert.DoesNotContain("\0", after, StringComparison.Ordinal);
                // The device search opened after the reset must be logged into the emptied file.
                Assert.Contains("Rule: 0.Mobile.Custom.Overview.DeviceSearch", after);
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
                // The row's tap name is the first word of the line just above the PUMPE label.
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
                // The category's row, found by its key PUMPE, must hold both the new name and the
                // chosen symbol.
                Assert.Equal(new object[] { "Pumpe X", "green" }, app.DbRow("SELECT F12, F8001 FROM T_OBJ11 WHERE F5 = @p0", "PUMPE"));
            }
        }
    }
}
