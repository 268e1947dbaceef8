/*
 * Tests the configuration sources that produce item lists of tables, catalogs, fields and
 * transactions, and the converters that turn values into stored strings and back. The list tests
 * build two "other" tables in a DataWorld for a fresh installation id and pass them in through the
 * AvailableTables delegate. This lets each test watch a list's sorting, its tag filter, its
 * caching and the table types it asks for. A new id per test keeps lists cached by one test out of
 * the next. The constructor registers a currency and language configuration and a licence guard
 * factory in the shared container, but only when none is registered yet.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.Sources;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Tests.Server;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Minimal;
using Unity;
using Xunit;
using AccessDefDb = CyroTix.DefLib.Access.Db.DefDb;
using CoreField = CyroTix.DefLib.Core.Db.Field;

namespace CyroTix.Tests.Part017
{
    /// <summary>
    /// Part of the collection that shares the global Unity container, so these tests run one after
    /// another with its other tests.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class ConfigurationSourcesTests
    {
        private sealed class TestConfiguration : IDefAccessConfiguration
        {
            /// <summary>
            /// Gives the same answers for every installation: Euro as main currency with US dollar
            /// beside it, and German and French as languages with German as main.
            /// </summary>
            public LHCurrencies[] GetSideCurrencies(string installId) => new[] { LHCurrencies.UsDollar };
            public LHCurrencies[] GetInstallIdCurrencies(string installId) => new[] { LHCurrencies.Euro, LHCurrencies.UsDollar };
            public LHCurrencies GetMainCurrency(string installId) => LHCurrencies.Euro;
            public string[] GetInstallIdLangs(string installId) => new[] { "de", "fr" };
            public LHLangs GetMainLang(string installId) => LHLangs.German;
        }

        private sealed class NoLicenseGuardFactory : ILicenseGuardFactory
        {
            public ILicenseGuard Create(string installId, ILicense license = null) => MinimalLicenseGuard.Instance;
        }

        public ConfigurationSourcesTests()
        {
            // The container is shared across the collection, so each registration is made only if
            // no earlier test made it.
            if (!UnityBase.Container.IsRegistered<IDefAccessConfiguration>())
                UnityBase.Container.RegisterInstance<IDefAccessConfiguration>(new TestConfiguration());
            if (!UnityBase.Container.IsRegistered<ILicenseGuardFactory>())
                UnityBase.Container.RegisterInstance<ILicenseGuardFactory>(new NoLicenseGuardFactory());
        }

        private static CoreField NewField(int fId, string name)
        {
            // Every field is a 20-character string whose column name is F plus the id, so field 11
            // maps to column F11.
            return new CoreField { FId = fId, FieldType = FieldType.String, ColumnName = "F" + fId, Length = 20, Name = new MultiLangString(name, true) };
        }

        private static DefDbOtherBase NewOther(int tableNo, string name, string tag, params CoreField[] fields)
        {
            // The database table name follows the number, so table 500 becomes T_OTHER500.
            var table = new DefDbOtherBase { TableNo = tableNo, DBTable = "T_OTHER" + tableNo, Name = new MultiLangString(name, true), Fields = fields };
            // Only a non-null tag gives the table a tag list, with one entry; 501 is built without
            // one.
            if (tag != null)
                table.Tags = new FieldTags { Tags = new[] { new FieldTag(tag, "x", 0) } };
            return table;
        }

        /// <summary>
        /// Two "other" tables (kept without a licence): 500 "Zulieferer" tagged "ext", 501 "Artikel".
        /// </summary>
        private static List<AccessDefDb> LoadTables(string installId)
        {
            var defDbs = new DefLib.Core.Db.DefDb[]
            {
                NewOther(500, "Zulieferer", "ext", NewField(11, "Name"), NewField(12, "Ort")),
                NewOther(501, "Artikel", null, NewField(11, "Name"), NewField(20, "Preis")),
            };
            // Each table gets a view with one card range; the DataWorld reads views through the
            // delegate, which returns this same list for any name.
            var views = defDbs.Select(d => new DefLib.Core.View.DefView(d)
            {
                CardView = new DefLib.Core.View.CardView { CardRanges = new List<DefLib.Core.View.CardRange> { new DefLib.Core.View.CardRange { Name = new MultiLangString("Bereich", true) } } }
            }).ToList();
            var world = new DataWorld(installId, name => views, name => new DefLib.Core.View.Ribbon.Ribbon());
            foreach (var defDb in defDbs)
                world.Add(defDb);
            // Called after all tables are added; the loaded tables are then read back from
            // DefDbWorld, keeping only 500 and 501.
            world.DbDefsLoaded(false);
            return world.DefDbWorld.Tables.Values.Where(t => t.TableNo == 500 || t.TableNo == 501).ToList();
        }

        /// <summary>
        /// A new id per call, test017_ followed by 32 hex digits, so lists cached under another
        /// test's id are not matched.
        /// </summary>
        private static string UniqueInstall() => "test017_" + Guid.NewGuid().ToString("N");

        [Fact]
        public void TableList_ListsEveryTableWithItsNumber_SortedAsAsked()
        {
            var install = UniqueInstall();
            var tables = LoadTables(install);

            // The second argument picks the sort. By number, 500 comes before 501; by name,
            // Artikel (501) comes before Zulieferer (500).
            var items = new TableList().Items(install, "Nummer", new Dictionary<string, string>(), null, type => tables);

            Assert.Equal(new object[] { 500, 501 }, items.Select(i => i.Value("Nummer")).ToArray());
            // The shown name carries the table number in brackets.
            Assert.Equal("Zulieferer (500)", items[0].Value("Name").ToString());
            var byName = new TableList().Items(install, "Name", new Dictionary<string, string>(), null, type => tables);
            Assert.Equal(new object[] { 501, 500 }, byName.Select(i => i.Value("Nummer")).ToArray());
        }

        [Fact]
        public void TableList_WithoutInstallation_GivesOneEmptyEntry()
        {
            // With no installation the source must not be asked: the delegate throws if it is, and
            // the list holds a single entry with number 0.
            var items = new TableList().Items(null, "Name", new Dictionary<string, string>(), null, type => throw new InvalidOperationException("no tables without install"));

            var item = Assert.IsType<TableItem>(Assert.Single(items));
            Assert.Equal(0, item.Nummer);
        }

        [Fact]
        public void TableList_TagConstraint_KeepsOnlyTaggedTables_AndIsNotCached()
        {
            var install = UniqueInstall();
            var tables = LoadTables(install);
            var list = new TableList();

            // The tag value EXT matches the table tagged ext, so the comparison ignores case; only
            // 500 remains.
            var tagged = list.Items(install, "", new Dictionary<string, string>(), null, type => tables, new Dictionary<string, string> { { "Tag", "EXT" } });
            // A later call without the constraint still lists both tables, so the filtered result
            // was not stored as the plain list.
            var all = list.Items(install, "", new Dictionary<string, string>(), null, type => tables);

            Assert.Equal(500, Assert.Single(tagged.Cast<TableItem>()).Nummer);
            Assert.Equal(2, all.Count);
        }

        [Fact]
        public void TableList_CachesThePlainListPerInstallation()
        {
            var install = UniqueInstall();
            var tables = LoadTables(install);
            var list = new TableList();

            var first = list.Items(install, "Nummer", new Dictionary<string, string>(), null, type => tables);
            // This source would give only one table, yet the same list instance comes back,
            // because the first result was cached.
            var second = list.Items(install, "Nummer", new Dictionary<string, string>(), null, type => tables.Take(1));

            Assert.Same(first, second);
        }

        [Fact]
        public void CatalogList_AsksForCatalogsOnly()
        {
            var install = UniqueInstall();
            var tables = LoadTables(install);
            var asked = new List<DefTypes>();

            // The delegate records each type asked for and returns both tables regardless, so the
            // count shows that the returned tables are all kept.
            var items = new CatalogList().Items(install, "Nummer", new Dictionary<string, string>(), null, type => { asked.Add(type); return tables; });

            Assert.Equal(new[] { DefTypes.Catalog }, asked);
            Assert.Equal(2, items.Count);
        }

        [Fact]
        public void FidList_ListsTheFieldsOfTheChosenTable_ByName()
        {
            var install = UniqueInstall();
            var tables = LoadTables(install);

            // TableNo picks table 501: its fields Name and Preis are listed, Ort of table 500 is
            // not, and the names come out in alphabetical order.
            var items = new FidList().Items(install, "Name", new Dictionary<string, string> { { "TableNo", "501" } }, null, type => tables);

            var byName = items.ToDictionary(i => (string)i.Value("Name"), i => i.Value("Nummer"));
            Assert.Equal(20, byName["Preis"]);
            Assert.Equal(11, byName["Name"]);
            Assert.DoesNotContain("Ort", byName.Keys);
            Assert.Equal(byName.Keys.OrderBy(k => k).ToArray(), byName.Keys.ToArray());
        }

        [Fact]
        public void FidList_UnknownTableSelector_GivesAnEmptyList()
        {
            var install = UniqueInstall();
            var tables = LoadTables(install);

            // A TableNo that is not a number yields no items rather than an error.
            Assert.Empty(new FidList().Items(install, "Name", new Dictionary<string, string> { { "TableNo", "abc" } }, null, type => tables));
        }

        [Fact]
        public void TransUTransList_LeavesTheCachedTransactionListAsItIs_AndCachesEachTableNoApart()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                // Uses the demo server's own definition world; the source hands out its
                // transactions only when asked for DefTypes.Trans.
                var world = DefLib.Access.Db.DefDbWorld.CreateDefDbWorld();
                AvailableTables tables = type => type == DefTypes.Trans ? world.Transes.Values : Enumerable.Empty<AccessDefDb>();
                var install = UniqueInstall();
                // A call for another table number caches its own list.
                Assert.Empty(new TransUTransList().Items(install, "", new Dictionary<string, string> { { "TableNo", "-1" } }, null, tables));
                var count = new TransList().Items(install, "", new Dictionary<string, string>(), null, tables).Count;

                var combined = new TransUTransList().Items(install, "", new Dictionary<string, string>(), null, tables);

                // The combined list holds more entries than the plain one. A later plain call
                // still gives the earlier count, so building the combined list did not add to the
                // cached plain list.
                Assert.True(combined.Count > count);
                Assert.Equal(count, new TransList().Items(install, "", new Dictionary<string, string>(), null, tables).Count);
            }
        }

        [Fact]
        public void IntListConverter_StoresWithBars_AndReadsBarsOrCommas()
        {
            var converter = new IntListConverter();

            Assert.Equal("1|2|3", converter.ValueToPersistor(new List<int> { 1, 2, 3 }));
            Assert.Equal(string.Empty, converter.ValueToPersistor("not a list"));
            // Reading splits at bars and commas and skips empty parts, so 4|5,,6 gives 4, 5, 6. A
            // value that is not a list is stored as an empty string.
            Assert.Equal(new List<int> { 4, 5, 6 }, converter.ValueFromPersistor("4|5,,6", null, LHLangs.German, null));
            // A part that is not an integer throws FormatException.
            Assert.Throws<FormatException>(() => converter.ValueFromPersistor("4|x", null, LHLangs.German, null));
        }

        [Fact]
        public void IntItem_MatchesItsValueOrItsText()
        {
            var item = new IntItem { Value = 7, DisplayName = new MultiLangString("sieben", false) };

            Assert.True(item.IsValueEqual(7));
            // The string 7 matches as well as the number; null and other numbers do not.
            Assert.True(item.IsValueEqual("7"));
            Assert.False(item.IsValueEqual(8));
            Assert.False(item.IsValueEqual(null));
            Assert.Equal("7", item.GetStringValue());
        }

        [Fact]
        public void KeyValueConverter_SplitsAtTheFirstBarOnly_AndRefusesTextWithoutOne()
        {
            var converter = new KeyValueConverter();

            Assert.Equal("k|v", converter.ValueToPersistor(new KeyValuePair<string, object>("k", "v")));
            // Only the first bar splits: a|b|c gives key a and value b|c.
            var pair = (KeyValuePair<string, object>)converter.ValueFromPersistor("a|b|c", null, LHLangs.German, null);
            Assert.Equal("a", pair.Key);
            Assert.Equal("b|c", pair.Value);
            // Assert.Throws requires exactly System.Exception here, not a subtype.
            Assert.Throws<Exception>(() => converter.ValueFromPersistor("nobar", null, LHLangs.German, null));
        }

        [Fact]
        public void BoolConverter_ReadsOnlyTrueOrFalse_AndStoresNullAsFalse()
        {
            var converter = new BoolConverter();

            // TRUE is read as true regardless of case, and 1 is read as false, not as a number.
            Assert.Equal(true, converter.ValueFromPersistor("TRUE", null, LHLangs.German, null));
            Assert.Equal(false, converter.ValueFromPersistor("1", null, LHLangs.German, null));
            // Null is stored as False.
            Assert.Equal("False", converter.ValueToPersistor(null));
        }

        [Fact]
        public void DateConverter_ReadsAShortDottedDate()
        {
            var culture = CultureInfo.CurrentCulture;
            // Set to a day-first culture so 1.2.2020 reads as 1 February 2020; restored in finally
            // because CurrentCulture stays set on this thread for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new DateTime(2020, 2, 1), new DateConverter().ValueFromPersistor("1.2.2020", null, LHLangs.German));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
