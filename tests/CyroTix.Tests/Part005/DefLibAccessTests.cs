/*
 * Builds a DataWorld from hand-made core definitions under install id test005 and checks what the
 * access layer makes of them. The constructor registers a configuration with German and French and
 * with Euro plus the US dollar, and a licence guard factory that always returns
 * MinimalLicenseGuard. Load then adds the core tables and calls DbDefsLoaded, after which
 * DefDbWorld holds the wrapped tables and the indexer gives view worlds. The tests cover which
 * tables survive the guard, language and currency variant fields, field lengths and kinds, view
 * and card building, tree hierarchies, format function attributes and UniqueLhFieldIdentifier
 * parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Hierarchy;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.Enum;
using CyroTix.DefLib.Access.Extensions;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Minimal;
using Unity;
using Xunit;
using CoreField = CyroTix.DefLib.Core.Db.Field;

namespace CyroTix.Tests.Part005
{
    public class DefLibAccessTests
    {
        /// <summary>
        /// Passed both to DataWorld and to the DefDbWorld constructor. The configuration below
        /// answers the same for any install id.
        /// </summary>
        private const string InstallId = "test005";

        /// <summary>
        /// Installation with German as main and French as second language, Euro as main and the
        /// US dollar as side currency.
        /// </summary>
        private sealed class TestConfiguration : IDefAccessConfiguration
        {
            public LHCurrencies[] GetSideCurrencies(string installId) => new[] { LHCurrencies.UsDollar };
            /// <summary>
            /// The installation's currencies are the main Euro plus the one side currency, and only
            /// the side currency produces extra decimal fields.
            /// </summary>
            public LHCurrencies[] GetInstallIdCurrencies(string installId) => new[] { LHCurrencies.Euro, LHCurrencies.UsDollar };
            public LHCurrencies GetMainCurrency(string installId) => LHCurrencies.Euro;
            /// <summary>
            /// French is the only language besides the main German, so each multi-language field
            /// gets exactly one extra field.
            /// </summary>
            public string[] GetInstallIdLangs(string installId) => new[] { "de", "fr" };
            public LHLangs GetMainLang(string installId) => LHLangs.German;
        }

        /// <summary>
        /// No licence is installed here, so every installation gets the guard that grants nothing.
        /// </summary>
        private sealed class NoLicenseGuardFactory : ILicenseGuardFactory
        {
            /// <summary>
            /// Both arguments are ignored, so every table is judged by the same minimal guard.
            /// </summary>
            public ILicenseGuard Create(string installId, ILicense license = null) => MinimalLicenseGuard.Instance;
        }

        /// <summary>
        /// Registered per test, as other tests may swap the container.
        /// </summary>
        public DefLibAccessTests()
        {
            // An existing registration wins: each instance is added only where the container has
            // none, so a configuration put in by another test stays.
            if (!UnityBase.Container.IsRegistered<IDefAccessConfiguration>())
                UnityBase.Container.RegisterInstance<IDefAccessConfiguration>(new TestConfiguration());
            if (!UnityBase.Container.IsRegistered<ILicenseGuardFactory>())
                UnityBase.Container.RegisterInstance<ILicenseGuardFactory>(new NoLicenseGuardFactory());
        }

        private static CoreField NewField(int fId, FieldType type, int length = 0, bool multiLang = false)
        {
            // The column name is F plus the id, and the length stays 0 unless given.
            return new CoreField { FId = fId, FieldType = type, ColumnName = "F" + fId, Length = length, IsMultiLang = multiLang, Name = new MultiLangString("Feld " + fId, true) };
        }

        private static DefDbOtherBase NewOther(int tableNo, params CoreField[] fields)
        {
            // The table name is T_OTHER plus the number, which TablesByName is later asked for in
            // lower case.
            return new DefDbOtherBase { TableNo = tableNo, DBTable = "T_OTHER" + tableNo, Name = new MultiLangString("Andere " + tableNo, true), Fields = fields };
        }

        private static DefDbObjectBase NewObject(int tableNo)
        {
            // Every object table built here gets string fields 5 and 12.
            return new DefDbObjectBase { TableNo = tableNo, DBTable = "T_OBJ" + tableNo, Name = new MultiLangString("Objekt " + tableNo, true), Fields = new[] { NewField(5, FieldType.String), NewField(12, FieldType.String) } };
        }

        /// <summary>
        /// Loads the definitions the way the def managers do: add the core tables, then
        /// DbDefsLoaded, which builds the table world and the "def" view world.
        /// </summary>
        private static DataWorld Load(params DefLib.Core.Db.DefDb[] defDbs)
        {
            // Each core table gets a view whose card has one range named Bereich. The same list is
            // returned whatever world name is asked for, and any ribbon request gets an empty
            // Ribbon.
            var views = defDbs.Select(d => new DefLib.Core.View.DefView(d)
            {
                CardView = new DefLib.Core.View.CardView { CardRanges = new List<DefLib.Core.View.CardRange> { new DefLib.Core.View.CardRange { Name = new MultiLangString("Bereich", true) } } }
            }).ToList();
            var world = new DataWorld(InstallId, name => views, name => new DefLib.Core.View.Ribbon.Ribbon());
            foreach (var defDb in defDbs)
                world.Add(defDb);
            // Runs once, after every table is added; the wrapped tables and views exist only after
            // this call.
            world.DbDefsLoaded(false);
            return world;
        }

        private static DataWorld LoadOther500()
        {
            // Table 500 holds number field 1000, a 40-character multi-language string 11, decimal
            // 20 and memo 30. Object table 100 is loaded alongside it.
            return Load(NewOther(500, NewField(1000, FieldType.Number), NewField(11, FieldType.String, 40, true),
                NewField(20, FieldType.Decimal), NewField(30, FieldType.Memo)), NewObject(100));
        }

        [Fact]
        public void DataWorld_WrapsLicensedTablesAndAddsLinkTables()
        {
            var tables = LoadOther500().DefDbWorld;

            // Table 500 is wrapped as DefDbOther. Tables 1 and 2 are link tables the world adds
            // itself, since neither was loaded.
            Assert.IsType<DefDbOther>(tables.Tables[500]);
            Assert.Equal("T_TRANS_LINK", tables.Tables[1].DbTable);
            Assert.Equal("T_UTRANS_LINK", tables.Tables[2].DbTable);
        }

        [Fact]
        public void DefDbWorld_LeavesOutObjectsTheLicenceDoesNotGrant()
        {
            var tables = LoadOther500().DefDbWorld;

            // The minimal guard drops object table 100 while keeping other table 500, so no
            // objects remain.
            Assert.False(tables.Tables.ContainsKey(100));
            Assert.Empty(tables.Objects);
        }

        [Fact]
        public void DefDbWorld_RefusesAnEmptyCoreWorld()
        {
            // A core world with no tables is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new DefDbWorld(InstallId, new DefLib.Core.Db.DefDbWorld()));
        }

        [Fact]
        public void MultiLangField_GetsAFieldForEachFurtherLanguage()
        {
            var table = LoadOther500().DefDbWorld.Tables[500];
            var langNo = LHLang.GetLangNo(LHLangs.French);

            // Field 11 keeps its own id, so the one field with CoreFId 11 and another id is the
            // French variant.
            var variant = table.Fields.Single(f => f.CoreFId == 11 && f.FId != 11);

            // The variant id is the language number times one million plus the core id, and its
            // column is L11 followed by the language number. For language number n that gives n
            // million plus 11 and column L11n.
            Assert.Equal(1000000 * int.Parse(langNo) + 11, variant.FId);
            Assert.Equal("L11" + langNo, variant.ColumnName);
            Assert.True(variant.IsInternal);
        }

        [Fact]
        public void DecimalField_GetsAFieldForEachSideCurrency()
        {
            var table = LoadOther500().DefDbWorld.Tables[500];

            // Only one variant exists: the main currency Euro gets none and the US dollar gets
            // one.
            var variant = table.Fields.Single(f => f.CoreFId == 20 && f.FId != 20);

            // Same scheme as for languages: the currency's enum value times one million plus 20,
            // with column C20 followed by that value.
            Assert.Equal(20 + (int)LHCurrencies.UsDollar * 1000000, variant.FId);
            Assert.Equal("C20" + (int)LHCurrencies.UsDollar, variant.ColumnName);
            // Only decimal fields get currency columns.
            Assert.Single(table.Fields, f => f.CoreFId == 30);
        }

        [Fact]
        public void TablesByName_IgnoresCaseAndUnknownNamesGiveNull()
        {
            var tables = LoadOther500().DefDbWorld;

            // Lookup by database table name ignores case, and an unknown name gives null rather
            // than throwing.
            Assert.Same(tables.Tables[500], tables.TablesByName("t_other500"));
            Assert.Null(tables.TryFindDefDb("T_NOWHERE"));
        }

        [Fact]
        public void FieldLength_FollowsTheFieldType()
        {
            var table = Load(NewOther(501, NewField(1000, FieldType.Number), NewField(40, FieldType.String, 40),
                NewField(41, FieldType.String, 300), NewField(42, FieldType.String), NewField(43, FieldType.Date),
                NewField(44, FieldType.Memo))).DefDbWorld.Tables[501];

            // Expected lengths are: number 25, a string of 40 kept at 40, a string of 300 capped
            // at 255, a string without length 255, date 10, and memo none.
            Assert.Equal(25, table.FieldsFId(1000).Length);
            Assert.Equal(40, table.FieldsFId(40).Length);
            Assert.Equal(255, table.FieldsFId(41).Length);
            Assert.Equal(255, table.FieldsFId(42).Length);
            Assert.Equal(10, table.FieldsFId(43).Length);
            Assert.Null(table.FieldsFId(44).Length);
        }

        [Fact]
        public void Field_TellsNumbersFromTexts()
        {
            var table = LoadOther500().DefDbWorld.Tables[500];

            // The decimal field counts as numeric and not text; the multi-language string field
            // counts as text and not numeric.
            Assert.True(table.FieldsFId(20).IsNumeric);
            Assert.False(table.FieldsFId(20).IsText);
            Assert.True(table.FieldsFId(11).IsText);
            Assert.False(table.FieldsFId(11).IsNumeric);
        }

        [Fact]
        public void ViewWorld_BuildsAViewForEachKnownTableOnly()
        {
            var world = LoadOther500();

            // World names ignore case, so DEF and def reach the same view world. The view of table
            // 500 is a DefViewOther over the very DefDb the table world holds.
            var view = world["DEF"].Tables(500);

            Assert.IsType<DefViewOther>(view);
            Assert.Same(world.DefDbWorld.Tables[500], view.DefDb);
            // Table 100 was dropped from the table world, so no view is built for it even though a
            // core view was supplied.
            Assert.Null(world["def"].Tables(100));
        }

        [Fact]
        public void CardRange_WithFieldsButNoColumnDefinitions_IsBuilt()
        {
            var other = NewOther(502, NewField(1000, FieldType.Number), NewField(11, FieldType.String, 40));
            // The range names a card field but has no column or row definitions.
            var range = new DefLib.Core.View.CardRange { CardFields = new List<DefLib.Core.View.CardField> { new DefLib.Core.View.CardField { FId = 11 } } };
            var view = new DefLib.Core.View.DefView(other) { CardView = new DefLib.Core.View.CardView { CardRanges = new List<DefLib.Core.View.CardRange> { range } } };
            var world = new DataWorld(InstallId, name => new List<DefLib.Core.View.DefView> { view }, name => new DefLib.Core.View.Ribbon.Ribbon());
            world.Add(other);
            world.DbDefsLoaded(false);

            // A view over an other table yields a CardViewNormal, and the range keeps its one
            // field.
            var card = (CardViewNormal)world["def"].Tables(502).CardView;

            Assert.Equal(11, card.CardRanges.Single().CardFields.Single().FId);
        }

        [Fact]
        public void TrimmedCatalog_WhoseTabsAllShowTransactions_KeepsNoTab()
        {
            // Table 65 is kept as a catalog without a licence, so its object view is trimmed.
            var mandator = new DefDbObjectBase { TableNo = DefLib.Common.Enum.NamedTables.CatMandator, DBTable = "T_MANDANT", Name = new MultiLangString("Mandant", true), Fields = new[] { NewField(1000, FieldType.Number), NewField(11, FieldType.String) } };
            // The only card tab shows transaction table 70, which is never loaded here.
            var view = new DefLib.Core.View.DefView(mandator)
            {
                CardView = new DefLib.Core.View.CardView { CardTabs = new List<DefLib.Core.View.CardTab> { new DefLib.Core.View.CardTab { TransTableNo = 70 } } },
                CatalogView = new DefLib.Core.View.CatalogView(),
                SelectionView = new DefLib.Core.View.Selection.SelectionView(),
                OverviewView = new DefLib.Core.View.OverviewView()
            };
            var world = new DataWorld(InstallId, name => new List<DefLib.Core.View.DefView> { view }, name => new DefLib.Core.View.Ribbon.Ribbon());
            world.Add(mandator);
            world.DbDefsLoaded(false);

            // The mandator is reached as a catalog, whose card is a CardViewObjCat. With its sole
            // tab dropped, no tab is left.
            var card = (CardViewObjCat)world["def"].Catalogs(DefLib.Common.Enum.NamedTables.CatMandator).CardView;

            Assert.Empty(card.CardTabs);
        }

        [Fact]
        public void HierarchyOfOneTreeView_FollowsTheTableAndOrderAskedFor()
        {
            var top = NewOther(510, NewField(1000, FieldType.Number));
            var child = NewOther(511, NewField(1000, FieldType.Number), NewField(12, FieldType.String));
            // Both tables are tagged as members of the tree view Org.
            top.Tags = new DefLib.Core.Db.FieldTags { Tags = new[] { new DefLib.Core.Db.FieldTag("treeviews", "Org", 0) } };
            child.Tags = new DefLib.Core.Db.FieldTags { Tags = new[] { new DefLib.Core.Db.FieldTag("treeviews", "Org", 0) } };
            // The child's field 12 names its parent by table number and tree name, here 510 in
            // Org.
            child.Fields[1].Tags = new DefLib.Core.Db.FieldTags { Tags = new[] { new DefLib.Core.Db.FieldTag("OrgTree", "510-Org", 0) } };
            var hira = new HiraStructure(Load(top, child).DefDbWorld);

            // With the last flag true, the path runs from the top table down, 510 then 511, and
            // starting at the top gives just 510. With the flag false, the order is reversed.
            Assert.Equal(new[] { 510, 511 }, hira.GetHierarchyOfOneTreeView(511, "Org", false, true));
            Assert.Equal(new[] { 510 }, hira.GetHierarchyOfOneTreeView(510, "Org", false, true));
            Assert.Equal(new[] { 511, 510 }, hira.GetHierarchyOfOneTreeView(511, "Org", false, false));
        }

        [Fact]
        public void HierarchyOfOneTreeView_SkipsAParentOfAnotherTree()
        {
            var proj = NewOther(514, NewField(1000, FieldType.Number));
            var top = NewOther(512, NewField(1000, FieldType.Number));
            var child = NewOther(513, NewField(1000, FieldType.Number), NewField(12, FieldType.String));
            proj.Tags = new DefLib.Core.Db.FieldTags { Tags = new[] { new DefLib.Core.Db.FieldTag("treeviews", "Proj", 0) } };
            top.Tags = new DefLib.Core.Db.FieldTags { Tags = new[] { new DefLib.Core.Db.FieldTag("treeviews", "Org", 0) } };
            child.Tags = new DefLib.Core.Db.FieldTags { Tags = new[] { new DefLib.Core.Db.FieldTag("treeviews", "Org", 0) } };
            // Parents are separated by a bar. Table 514 belongs to tree Proj, so asking for Org
            // follows only 512.
            child.Fields[1].Tags = new DefLib.Core.Db.FieldTags { Tags = new[] { new DefLib.Core.Db.FieldTag("OrgTree", "514-Proj|512-Org", 0) } };
            var hira = new HiraStructure(Load(proj, top, child).DefDbWorld);

            Assert.Equal(new[] { 512, 513 }, hira.GetHierarchyOfOneTreeView(513, "Org", false, true));
        }

        [Fact]
        public void FormatFunction_NamesResultTypeAndFormat()
        {
            // Day yields a date with view format DayNum, Year yields a number, and None carries no
            // attribute at all.
            var day = FormatFunction.Day.GetFieldTypeAttribute();

            Assert.Equal(FieldType.Date, day.FieldType);
            Assert.Equal("DayNum", day.ViewFormat);
            Assert.Equal(FieldType.Number, FormatFunction.Year.GetFieldTypeAttribute().FieldType);
            Assert.Null(FormatFunction.None.GetFieldTypeAttribute());
        }

        [Fact]
        public void UniqueLhFieldIdentifier_ParsesItsOwnText()
        {
            // The parts are separated by underscores: the first is main table 10, the third trans
            // table 20 and the sixth field id 5. ToString writes the same text back.
            var identifier = new UniqueLhFieldIdentifier("10_0_20_0_0_5");

            Assert.Equal(10, identifier.MainTableNr);
            Assert.Equal(20, identifier.TransTableNr);
            Assert.Equal(5, identifier.Fid);
            Assert.Equal("10_0_20_0_0_5", identifier.ToString());
        }

        [Fact]
        public void UniqueLhFieldIdentifier_RefusesTooFewPartsOrATextFieldId()
        {
            // Three parts are too few, and a non-numeric last part cannot be a field id; both give
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new UniqueLhFieldIdentifier(new[] { "10", "0", "20" }));
            Assert.Throws<ArgumentException>(() => new UniqueLhFieldIdentifier(new[] { "10", "0", "20", "0", "0", "x" }));
        }
    }
}
