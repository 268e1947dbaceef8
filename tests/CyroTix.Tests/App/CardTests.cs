/*
 * Tests of the device cards that drive the app only through screen commands and read back only
 * what the screen renders. Each test makes its own DemoApp (demo server plus app), signs in, and
 * most reach a card through OpenCard. Do runs one command and pumps the loop briefly. WaitFor
 * pumps until some rendered line matches, failing after 60 seconds. Screen positions come from
 * DemoApp.No, which takes the leading number of the first line ending with a text and shifts it by
 * an offset: +1 reaches the entry under a label, -1 the tappable row above it.
 */
using System;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Overview;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The devices' cards (table 110) walked from the app's home page through its own pages against the demo server,
    /// behind the licence check: the carousel, edit and save, a new card and its deletion, a catalog field.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class CardTests
    {
        [Fact]
        public void SearchHit_OpensTheDeviceCardWithItsFields_AndTheNextCard()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                var card = OpenCard(app, "G-001");

                // Each expected line is matched by suffix, so the screen number at the start of a
                // line does not matter.
                foreach (var line in new[] { "label: Geräte-Nr.", "entry entry: \"G-001\"", "label: Bezeichnung", "entry entry: \"Kreiselpumpe Halle 1\"",
                    "label: Inbetriebnahme", "label: Anzahl", "entry entry: \"2\"", "label: Kategorie", "label entryField: PUMPE" })
                    Assert.Contains(card, l => l.EndsWith(line));
                // Only the year is checked for the commissioning date; its exact format is not
                // fixed here.
                Assert.Contains(card, l => l.Contains("entry entry: \"") && l.Contains("2024"));
                app.Do("swipe next");
                // The next card appears only after the loop runs, hence WaitFor and not an
                // assertion on Do's result.
                app.WaitFor(l => l.EndsWith("entry entry: \"G-002\""));
            }
        }

        [Fact]
        public void CardSave_StoresTheChangedName_SaysWhenNothingChanged_AndShowsTheTypesError()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                var card = OpenCard(app, "G-001");

                // Saving before any edit must give the message that there is nothing to save.
                app.Do("tap save.png");
                app.WaitFor(l => l.EndsWith("label: Es gibt keine Änderung zu speichern"));
                // If the card shows "14 label: Bezeichnung", offset 1 gives 15, the entry beneath
                // it. The numbers come from the screen captured when the card opened.
                app.Do("set " + DemoApp.No(card, "label: Bezeichnung", 1) + " Kreiselpumpe Halle 9");
                app.Do("tap save.png");
                app.WaitFor(l => l.Contains("sind erfolgreich gespeichert"));
                // Typing a non-number into the count field shows the error on set alone, without a
                // save.
                app.Do("set " + DemoApp.No(card, "label: Anzahl", 1) + " abc");
                app.WaitFor(l => l.Contains("label ErrorLabel:") && l.Contains("Number ist nicht kompatibel mit dem Wert: abc"));
                // The card's search bar searches the devices anew: the name is read back from the database.
                app.Do("set SearchEntry Halle 9");
                // The search result row shows the name with a bullet, read back from the database.
                app.WaitFor(l => l.EndsWith("label: • Kreiselpumpe Halle 9"));
            }
        }

        [Fact]
        public void CardField_SetToTheNameItHolds_LeavesNothingToSave()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                var card = OpenCard(app, "G-001");

                // The stored name is entered again, so after the edit the value equals what the
                // card holds and nothing counts as changed.
                app.Do("set " + DemoApp.No(card, "label: Bezeichnung", 1) + " Kreiselpumpe Halle 1");
                app.Do("tap save.png");
                app.WaitFor(l => l.EndsWith("label: Es gibt keine Änderung zu speichern"));
            }
        }

        [Fact]
        public void NewCard_SavedWithNumberAndName_IsFoundBySearch_AndDeleteRemovesIt()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                // Screen number 2 on the home page is the devices' tile, as in OpenCard.
                app.Do("tap 2");
                app.Do("set SearchEntry G-");
                app.WaitFor(l => l.EndsWith("label: G-001"));
                app.Do("tap new_card.png");
                // The new card's screen is taken once its save button renders, so its label
                // numbers are current.
                var card = app.WaitFor(l => l.EndsWith("save.png"));
                app.Do("set " + DemoApp.No(card, "label: Geräte-Nr.", 1) + " G-100");
                app.Do("set " + DemoApp.No(card, "label: Bezeichnung", 1) + " Neues Testgerät");
                app.Do("tap save.png");
                app.WaitFor(l => l.Contains("sind erfolgreich gespeichert"));

                app.Do("set SearchEntry Testgerät");
                var hits = app.WaitFor(l => l.EndsWith("label: G-100"));
                Assert.Contains(hits, l => l.EndsWith("label: • Neues Testgerät"));
                // Offset -1 taps the result row just above the number's label.
                app.Do("tap " + DemoApp.No(hits, "label: G-100", -1));
                app.WaitFor(l => l.EndsWith("entry entry: \"G-100\""));
                // The footer's delete sits behind its "more" button.
                app.Do("tap Actionbar-More-Button.png");
                app.WaitFor(l => l.EndsWith("card_delete.png"));
                app.Do("tap card_delete.png");
                app.WaitFor(l => l.EndsWith("dialog: Warnung: Datensatz wirklich löschen? [Ja | Nein]"));
                app.Do("answer Ja");
                // After deletion the card moves to another device whose number starts with "G-0".
                app.WaitFor(l => l.Contains("entry entry: \"G-0"));
                app.Do("set SearchEntry G-");
                // Waiting for G-001 ensures the result list has loaded before G-100's absence is
                // checked.
                Assert.DoesNotContain(app.WaitFor(l => l.EndsWith("label: G-001")), l => l.EndsWith("label: G-100"));
            }
        }

        [Fact]
        public void CategoryCatalog_ListsTheCatalogsValues_AndTheChosenOneSetsTheField()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                var card = OpenCard(app, "G-001");

                // This taps the row above the first "…" button label on the card, which opens the
                // catalog.
                app.Do("tap " + DemoApp.No(card, "label ButtonLabel: …", -1));
                // The catalog lists each value's code as a label and its name as a bullet row.
                var catalog = app.WaitFor(l => l.EndsWith("label: VENTIL"));
                foreach (var value in new[] { "Pumpe", "Motor", "Ventil" })
                    Assert.Contains(catalog, l => l.EndsWith("label: • " + value));
                app.Do("tap " + DemoApp.No(catalog, "label: VENTIL", -1));
                // The chosen code replaces PUMPE in the card's catalog field.
                app.WaitFor(l => l.EndsWith("label entryField: VENTIL"));
            }
        }

        [Fact]
        public void HomeIcon_OnACard_ReturnsToTheHomePage()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                OpenCard(app, "G-001");

                app.Do("tap home.png");
                app.WaitFor(l => l.EndsWith("label: Stammdaten"));
                // The page's type is checked as well as the home label it renders.
                Assert.IsType<CompactOverviewPage>(app.Page);
            }
        }

        [Fact]
        public void QrIcon_OnADeviceCard_OpensTheCardOfTheScannedNumber()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                OpenCard(app, "G-001");

                app.Do("tap QrIcon");
                // The scan page is recognised by its exact header line.
                app.WaitFor(l => l == "=== QrCodeScanPage");
                app.Do("scan G-002");
                app.WaitFor(l => l.EndsWith("entry entry: \"G-002\""));
                // The scanned number opens its card on the same kind of page as a search hit.
                Assert.IsType<CardObjCatPage>(app.Page);
            }
        }

        [Fact]
        public void Alert_ShownWhileAnEarlierOneIsShown_StaysItsOwnTime()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                OpenCard(app, "G-001");
                // The cast gives direct access to ShowAlert without any screen command.
                var page = (CyroTix.Mobile.UI.Pages.NavPage)app.Page;

                page.ShowAlert("erste");
                // A short pump lets the first alert appear before the thread blocks.
                CyroTix.MobileHost.MainLoop.Pump(TimeSpan.FromSeconds(0.1));
                // The UI thread is busy (as with a save) while the first one's 3 seconds end; the second one comes after.
                System.Threading.Thread.Sleep(3200);
                page.ShowAlert("zweite");
                CyroTix.MobileHost.MainLoop.Pump(TimeSpan.FromSeconds(0.5));
                // After half a second of pumping, the second alert must still be rendered.
                Assert.Contains(app.Lines(), l => l.EndsWith("label: zweite"));
            }
        }

        /// <summary>From the home page: the devices' tile, their search for "G-", the hit <paramref name="number"/>'s card.</summary>
        internal static string[] OpenCard(DemoApp app, string number)
        {
            app.Do("tap 2");
            app.Do("set SearchEntry G-");
            // The search for "G-" lists every device; this waits for the requested number's row.
            var hits = app.WaitFor(l => l.EndsWith("label: " + number));
            app.Do("tap " + DemoApp.No(hits, "label: " + number, -1));
            app.WaitFor(l => l.EndsWith("entry entry: \"" + number + "\""));
            // The card is returned only once its footer's save button renders, so callers' offsets
            // refer to a complete card.
            return app.WaitFor(l => l.EndsWith("tap: save.png"));
        }

    }
}
