/*
 * Checks SvoUpgrade.LoadAndCorrectPackageSvo on models built in code: SvoXml puts the given
 * designs on one page of one node and serializes the model with XmlSerializerCache. A combo box
 * panel must come back converted to a string selector, with Changed set, and survive a reload from
 * the returned XML. A model that needs no change returns the very input string. A third test
 * checks that a date cell shows its invariant default in a day-first culture and keeps the
 * invariant form when cloned.
 */
using System.Globalization;
using System.Linq;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.Lib.Util.Upgrade;
using Xunit;

namespace CyroTix.Tests.Part017
{
    public class SvoUpgradeTests
    {
        private static string SvoXml(params Design[] pageItems)
        {
            var page = new Page();
            page.Items.AddRange(pageItems);
            var node = new Node { Name = new MultiLangString("Allgemein", false) };
            node.Items.Add(page);
            var model = new DynamicConfigurationModel();
            model.Nodes.Add(node);
            return XmlSerializerCache.Serialize(model);
        }

        [Fact]
        public void ComboBoxPanelIsUpgradedToStringSelectorAndSurvivesXmlRoundTrip()
        {
            var combo = new ComboBoxPanel { GlobalTarget = "Opt.Mode", DefaultValue = "b" };
            combo.Items.Add(new ComboBoxItem { DefaultValue = "a" });
            combo.Items.Add(new ComboBoxItem { DefaultValue = "b" });

            // Changed tells whether the upgrade rewrote the XML; the test reloads XmlContent to
            // check the result.
            var upgrade = SvoUpgrade.LoadAndCorrectPackageSvo(SvoXml(combo));

            Assert.True(upgrade.Changed);
            var reloaded = DynamicConfigurationModel.LoadFromXmlString(0, upgrade.XmlContent);
            var page = (Page)reloaded.Nodes.Single().Items.Single();
            var selector = Assert.IsType<StringSelectorEditor>(page.Items.Single());
            Assert.Equal("Opt.Mode", selector.TargetString);
            // The combo's global target becomes TargetString, its items keep their order, and the
            // panel default b becomes the selected item.
            Assert.Equal(new[] { "a", "b" }, selector.SelectionItems.Select(i => i.Value));
            Assert.Equal("b", selector.SelectionItems.Single(i => i.IsSelected).Value);
        }

        [Fact]
        public void UnchangedSvoKeepsTheInputXml()
        {
            var xml = SvoXml(new TextEditor { TargetString = "Opt.Text", DefaultValue = "x" });

            var upgrade = SvoUpgrade.LoadAndCorrectPackageSvo(xml);

            Assert.False(upgrade.Changed);
            // Assert.Same checks that, with nothing changed, the very input string is returned
            // rather than a reserialized copy.
            Assert.Same(xml, upgrade.XmlContent);
        }

        [Fact]
        public void DateCellShowsItsStoredInvariantDefaultInADayFirstCulture_AndItsCloneKeepsIt()
        {
            var culture = CultureInfo.CurrentCulture;
            // en-GB writes dates day first, unlike the invariant month-first form.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                // set before the editor, as the XML reader does: 2 January 2024 in invariant form
                var cell = new Cell { GlobalDefaultValue = "01/02/2024", SubEditor = new DateEditor() };

                // UiGlobalDefaultValue renders the stored date in the current culture, so the day
                // comes first.
                Assert.Equal("02/01/2024", cell.UiGlobalDefaultValue);
                // A clone keeps the invariant form.
                Assert.Equal("01/02/2024", cell.CloneCell(true).GlobalDefaultValue);
            }
            finally
            {
                // Restored because CurrentCulture stays set on this thread for later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
