using System;
using System.IO;
using System.Linq;
using System.Text;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.DMS;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// A card's transactions and steps, and its documents, walked from the home page through the app's pages against the
    /// demo server, behind the licence check.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class TransAndDocumentsTests
    {
        /// <summary>
        /// The device's maintenance records, one changed and one added by their cards' save (the list keeps the search
        /// the user narrowed it to); the steps performed in one, and a step's card with its place among them.
        /// </summary>
        [Fact]
        public void DeviceCard_ItsMaintenanceRecordsAreChangedAndAdded_AndTheStepsOfOneAreListedAndPaged()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                CardTests.OpenCard(app, "G-001");
                PressFooter(app, "Wartungen");
                app.WaitFor(l => l == "=== CardTransPage");
                app.Do("set SearchEntry W-");
                var records = app.WaitFor(l => l.EndsWith("label: W-001"));
                Assert.Contains(records, l => l.EndsWith("label: W-002"));
                app.Do("set SearchEntry W-002");
                records = app.WaitFor(l => l.EndsWith("label: W-002") && !app.Lines().Any(m => m.EndsWith("label: W-001")));

                app.Do("tap " + Row(records, "W-002"));
                var card = app.WaitFor(l => l.EndsWith("entry entry: \"W-002\""));
                app.Do("set " + DemoApp.No(card, "label: Beschreibung", 1) + " Dichtung neu");
                app.Do("tap save.png");
                app.WaitFor(l => l.EndsWith("Wartung - W-002 sind erfolgreich gespeichert."));
                Assert.Equal(new object[] { "Dichtung neu" }, app.DbRow("SELECT F11 FROM T_TRANS12 WHERE F6 = @p0", "W-002"));
                // The list is filtered anew by what the search bar holds.
                app.Do("back");
                records = app.WaitFor(l => l.EndsWith("label: Dichtung neu"));
                Assert.Contains(records, l => l.Contains("entry SearchEntry: \"W-002\""));
                Assert.DoesNotContain(records, l => l.EndsWith("label: W-001"));
                app.Do("tap " + Row(records, "W-002"));
                app.WaitFor(l => l.EndsWith("entry entry: \"W-002\""));
                app.Do("tap new_card.png");
                card = app.WaitFor(l => l.EndsWith("Wartung - Neu"));
                app.Do("set " + DemoApp.No(card, "label: Wartungs-Nr.", 1) + " W-003");
                app.Do("set " + DemoApp.No(card, "label: Beschreibung", 1) + " Lager");
                app.Do("tap save.png");
                app.WaitFor(l => l.EndsWith("Wartung - W-003 sind erfolgreich gespeichert."));
                app.Do("set SearchEntry W-");
                records = app.WaitFor(l => l.EndsWith("label: W-003"));
                Assert.Contains(records, l => l.EndsWith("label: Lager"));

                app.Do("tap " + Row(records, "W-001"));
                app.WaitFor(l => l.EndsWith("entry entry: \"W-001\""));
                PressFooter(app, "Schritte");
                app.WaitFor(l => l == "=== CardUTransPage");
                app.Do("set SearchEntry S-");
                var steps = app.WaitFor(l => l.EndsWith("label: S-02"));
                Assert.Contains(steps, l => l.EndsWith("label: S-01"));

                app.Do("tap " + Row(steps, "S-01"));
                var step = app.WaitFor(l => l.EndsWith("entry entry: \"S-01\""));
                Assert.IsType<CardUTransPage>(app.Page);
                Assert.Contains(step, l => l.EndsWith("label NavTitleLabel: (1/2) Durchgeführte Schritte - Sichtprüfung"));
            }
        }

        /// <summary>The card's documents; a file the user picks is added and read back.</summary>
        [Fact]
        public void CardDocuments_AreListed_APickedFileIsAddedAndReadBack()
        {
            using (var app = new DemoApp())
            {
                var content = Encoding.UTF8.GetBytes("Prüfbericht Antriebsmotor Band 3");
                var picked = Path.Combine(app.PhoneFolder, "pruefbericht.txt");
                File.WriteAllBytes(picked, content);
                Assert.Single(OpenDocuments(app), l => l.Contains(" label DocName: "));

                app.Do("tap add.png");
                app.WaitFor(l => l.StartsWith("  dialog: "));
                app.Do("answer " + picked);
                var lines = app.WaitFor(l => l.EndsWith(" label DocName: pruefbericht.txt"));
                Assert.Contains(lines, l => l.EndsWith(" label DocName: datenblatt.txt"));
                // The document's image, below its name and history icon.
                app.Do("tap " + DemoApp.No(lines, " label DocName: pruefbericht.txt", 2));
                var saved = Path.Combine(app.PhoneFolder, "Download", "pruefbericht.txt");
                app.WaitFor(l => File.Exists(saved));
                Assert.Equal(content, File.ReadAllBytes(saved));
            }
        }

        /// <summary>A document's Open: the document's own card (table 86) with its fields.</summary>
        [Fact]
        public void DocumentOpen_ShowsTheDocumentsCardWithItsFields()
        {
            using (var app = new DemoApp())
            {
                OpenDocuments(app);
                app.Do("tap OpenDocument");
                var card = app.WaitFor(l => l.EndsWith("entry entry: \"datenblatt.txt\""));
                Assert.IsType<CardObjCatPage>(app.Page);
                foreach (var line in new[] { "label: Name", "entry entry: \"datenblatt\"", "label: Dateiname", "label: Erfasst von", "entry entry: \"admin\"" })
                    Assert.Contains(card, l => l.EndsWith(line));
            }
        }

        /// <summary>
        /// A change of version with the new version left empty: the page's check refuses it as an invalid version, and so does
        /// leaving the field without typing.
        /// </summary>
        [Fact]
        public void ChangeVersion_LeftEmpty_IsRefusedByThePagesCheck()
        {
            using (var app = new DemoApp())
            {
                OpenDocuments(app);
                app.Do("tap ChangeVersionDocument");
                app.WaitFor(l => l.EndsWith("entry NewValueEntry: \"\""));
                app.Do("tap CheckImage");
                app.WaitFor(l => l.EndsWith("label ValidationLabel: Versionsnummer enthält ungültige Zeichen."));
                Assert.IsType<DocumentActionsPage>(app.Page);

                var entry = ((DocumentActionsPage)app.Page).View.FindByName<Entry>("NewValueEntry");
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                app.WaitFor(l => l.EndsWith("label ValidationLabel: Versionsnummer enthält ungültige Zeichen."));
                Assert.IsType<DocumentActionsPage>(app.Page);
            }
        }

        /// <summary>
        /// The documents' history, newest first: the change of version shows the current version (1, then the new 2); a long press
        /// on the newest row publishes into the device's Download folder (the newest row then the publication), on an older
        /// checked-in row resets the document to that revision, and its Abrufen opens that revision's file.
        /// </summary>
        [Fact]
        public void DocumentHistory_ShowsTheCurrentVersion_ItsRowsPublishResetAndOpen()
        {
            using (var app = new DemoApp())
            {
                OpenDocuments(app);
                app.Do("tap HistoryIcon");
                Assert.EndsWith(" label: 1", CurrentVersion(app));
                app.Do("set NewValueEntry 2");
                app.Do("tap CheckImage");
                Assert.Equal("2 VersionNoChanged", Newest(History(app)));
                Assert.EndsWith(" label: 2", CurrentVersion(app));

                app.Do("tap CloseImage");
                app.Do("hold " + DemoApp.No(app.WaitFor(l => l == "=== DocumentPage"), " cell:", 0));
                app.TapAbove("Veröffentlichen");
                app.WaitFor(l => l.EndsWith(" tap CheckImage"));
                app.Do("tap CheckImage");
                var published = Path.Combine(app.PhoneFolder, "Download", "datenblatt.txt");
                app.WaitFor(l => File.Exists(published));
                Assert.Equal("Datenblatt Antriebsmotor Band 3", File.ReadAllText(published).Trim());
                Assert.Equal("2 Veröffentlicht", Newest(History(app)));

                app.Do("hold Eingecheckt");
                app.TapAbove("Zurücksetzen");
                Assert.Equal("1 RevertToRevision", Newest(History(app)));
                File.Delete(published);
                app.Do("hold Eingecheckt");
                app.TapAbove("Abrufen");
                app.WaitFor(l => File.Exists(published));
                Assert.Equal("Datenblatt Antriebsmotor Band 3", File.ReadAllText(published).Trim());
            }
        }

        /// <summary>The change of version's page for the document; returns its line of the current version.</summary>
        private static string CurrentVersion(DemoApp app)
        {
            app.Do("tap ChangeVersionDocument");
            var lines = app.WaitFor(l => l.EndsWith("label: Aktuelle Versionsnummer:"));
            return lines[Array.FindIndex(lines, l => l.EndsWith("label: Aktuelle Versionsnummer:")) + 1];
        }

        /// <summary>The document's history, shown once the page has listed it anew (after a shown one: its icon untapped again).</summary>
        private static string[] History(DemoApp app)
        {
            app.WaitFor(l => l.EndsWith(" tap HistoryIcon"));
            return app.Do("tap HistoryIcon");
        }

        /// <summary>The history's first row: its version and action.</summary>
        private static string Newest(string[] lines) =>
            string.Join(" ", lines.SkipWhile(l => !l.EndsWith(" cell:")).Skip(1).Take(2).Select(l => l.Split(": ", 2)[1]));

        /// <summary>Signs in and opens the documents page of G-002's card; returns the screen once it lists the demo's document.</summary>
        private static string[] OpenDocuments(DemoApp app)
        {
            app.SignIn();
            CardTests.OpenCard(app, "G-002");
            app.Do("tap Documents-icon.png");
            return app.WaitFor(l => l.EndsWith(" label DocName: datenblatt.txt"));
        }

        /// <summary>
        /// The number of the screen line of the row that shows the label <paramref name="text"/>: its cell or tap (named by
        /// its image or not at all).
        /// </summary>
        private static string Row(string[] lines, string text) =>
            lines[Array.FindLastIndex(lines, Array.FindIndex(lines, l => l.EndsWith("label: " + text)), l => l.EndsWith(" cell:") || l.Split(':')[0].EndsWith(" tap"))]
                .Trim().Split(' ')[0];

        /// <summary>A footer button of the page's rules: the footer's "more", then the button labelled <paramref name="label"/>.</summary>
        private static void PressFooter(DemoApp app, string label)
        {
            app.Do("tap Actionbar-More-Button.png");
            app.Do("tap " + Row(app.WaitFor(l => l.EndsWith("label: " + label)), label));
        }
    }
}
