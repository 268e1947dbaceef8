/*
 * Builds core table definitions and views in memory and checks the core layer's repairs and
 * plumbing. Fixes.FixViews, FixStupidFieldDefinitions and FixDbs run on prepared definitions, and
 * the tests assert both the changes made and the entries added to a DefProblemList. Other tests
 * round-trip views and ribbons through XmlSerializerCache, parse row heights, copy definitions,
 * load worlds from a directory of numbered files, and let TabOrderer sort card fields by grid
 * position. Views are wired to their tables with WireUp, passing a dictionary of table number to
 * DefDb where fields of other tables must be resolved.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Erb;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.DefLib.Core.View.Ribbon.Impl;
using CyroTix.DefLib.Core.View.Search;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using Xunit;

namespace CyroTix.Tests.Part006
{
    public class DefLibCoreTests
    {
        private static Field NewField(int fId, FieldType type)
        {
            // No length and no table name are set; only the id, the type, the column (F plus the
            // id) and a name.
            return new Field { FId = fId, FieldType = type, ColumnName = "F" + fId, Name = new MultiLangString("Feld " + fId, true) };
        }

        /// <summary>
        /// Object table with its id (5) and name (12) fields and the given ones.
        /// </summary>
        private static DefDbObjectBase NewObject(int tableNo, params Field[] fields)
        {
            // Fields 5 and 12 always come first and the given ones after them, so views filled by
            // default list 5 and 12.
            var all = new List<Field> { NewField(5, FieldType.String), NewField(12, FieldType.String) };
            all.AddRange(fields);
            return new DefDbObjectBase { TableNo = tableNo, Name = new MultiLangString("Objekt " + tableNo, true), Fields = all.ToArray() };
        }

        private static DefView NewView(DefDb defDb)
        {
            var view = new DefView(defDb);
            // The dictionary holds only the table itself, which is enough to resolve the view's
            // own fields.
            view.WireUp(defDb, false, new Dictionary<int, DefDb> { { defDb.TableNo, defDb } });
            return view;
        }

        private static DefProblemList Fix(DefView view)
        {
            // FixViews runs with the name def, with only the view's own table known, and reports
            // into the list returned.
            var problems = new DefProblemList("test");
            Fixes.FixViews(problems, view, new Dictionary<int, DefDb> { { view.TableNo, view.DefDb } }, "def", false);
            return problems;
        }

        [Fact]
        public void FixViews_RemovesBinaryAndImageFieldsFromSearchView()
        {
            // Binary field 100 and image field 102 sit in the search view next to string field
            // 101.
            var defDb = NewObject(10, NewField(100, FieldType.Binary), NewField(101, FieldType.String), NewField(102, FieldType.Image));
            var view = new DefView(defDb)
            {
                CardView = new CardView(),
                SearchView = new SearchView
                {
                    SearchFields = new List<SearchField> { new SearchField { FId = 100 }, new SearchField { FId = 101 }, new SearchField { FId = 102 } }
                }
            };
            view.WireUp(defDb, false, null);

            var problems = Fix(view);

            // Only the string field survives, and the removal is reported as an Info mentioning
            // Suchansicht.
            Assert.Equal(new[] { 101 }, view.SearchView.SearchFields.Select(f => f.FId));
            Assert.Contains(problems, p => p.ProblemType == DefProblem.DefProblemType.Info && p.Message.Contains("Suchansicht"));
        }

        [Fact]
        public void FixViews_DropsRepeatedOverviewColumnOfSameTable()
        {
            var defDb = NewObject(10, NewField(101, FieldType.String));
            // ShowTree holds only blanks, and field 101 appears twice.
            var view = new DefView(defDb)
            {
                CardView = new CardView(),
                OverviewView = new OverviewView
                {
                    ShowTree = "  ",
                    OverviewFields = new List<OverviewField> { new OverviewField { FId = 101 }, new OverviewField { FId = 5 }, new OverviewField { FId = 101 } }
                }
            };
            view.WireUp(defDb, false, null);

            var problems = Fix(view);

            // The second 101 is dropped and the first is kept in place, and the blank ShowTree
            // becomes null. The duplicate is reported under Navigator for field 101.
            Assert.Equal(new[] { 101, 5 }, view.OverviewView.OverviewFields.Select(f => f.FId));
            Assert.Null(view.OverviewView.ShowTree);
            Assert.Contains(problems, p => p.Section == DefProblem.ProblemSections.Navigator && p.FieldKenn == 101);
        }

        [Fact]
        public void FixViews_FillsEmptyErbRangeAndReportsDoubleRangeNames()
        {
            var defDb = NewObject(10, NewField(101, FieldType.String));
            // The two range names differ only in case, and the first range has no fields.
            var view = new DefView(defDb)
            {
                CardView = new CardView(),
                ErbView = new ErbView
                {
                    Ranges = new List<ErbRange> { new ErbRange { Name = "Kopf" }, new ErbRange { Name = "KOPF", Fields = new List<ErbField> { new ErbField { FId = 101 } } } }
                }
            };

            // No WireUp runs first, yet the second range's field ends up linked to the table's
            // field 101.
            var problems = Fix(view);

            // The empty range is filled with fields 5 and 12, the table's first two. The names
            // that match when case is ignored are reported as an Error in the ErbView section.
            Assert.Equal(new[] { 5, 12 }, view.ErbView.Ranges[0].Fields.Select(f => f.FId));
            Assert.Equal(new[] { 101 }, view.ErbView.Ranges[1].Fields.Select(f => f.FId));
            Assert.Same(defDb.FieldsFId(101), view.ErbView.Ranges[1].Fields[0].DbField);
            Assert.Contains(problems, p => p.Section == DefProblem.ProblemSections.ErbView && p.ProblemType == DefProblem.DefProblemType.Error);
        }

        [Fact]
        public void WireUp_ResolvesOverviewColumnOfAnotherTable()
        {
            // Field 20 of table 10 is a catalog field pointing at table 30.
            var catalog = NewField(20, FieldType.Catalog);
            catalog.Catalog = 30;
            var own = NewObject(10, catalog);
            var other = NewObject(30, NewField(40, FieldType.String));
            var view = new DefView(own)
            {
                OverviewView = new OverviewView { OverviewFields = new List<OverviewField> { new OverviewField { FId = 40, TableNo = 30 }, new OverviewField { FId = 5 } } }
            };

            // Both tables are passed, so the column naming table 30 can be resolved.
            view.WireUp(own, false, new Dictionary<int, DefDb> { { 10, own }, { 30, other } });

            var foreign = view.OverviewView.OverviewFields[0];
            Assert.Same(other.FieldsFId(40), foreign.DbField);
            // The foreign column records field 20, the catalog field through which table 30 is
            // reached. A column without a table number gets the view's own table 10.
            Assert.Equal(20, foreign.CatalogSourceFId);
            Assert.Equal(10, view.OverviewView.OverviewFields[1].TableNo);
        }

        [Fact]
        public void DefView_XmlRoundTripKeepsViewsAndMobileElementTypes()
        {
            var defDb = NewObject(10, NewField(101, FieldType.String));
            var view = NewView(defDb);
            // Covers a search field with ListOnly and PackageId, a mobile view holding both
            // element kinds, and a utrans table view.
            view.SearchView = new SearchView { SearchFields = new List<SearchField> { new SearchField { FId = 101, ListOnly = true, PackageId = new[] { 3, 7 } } } };
            view.MobileView = new MobileView
            {
                MobileElements = new List<MobileElement> { new MobileField(defDb.FieldsFId(101)), new MobileSeparator { Name = new MultiLangString("Trenner", true) } }
            };
            view.UtransTableView = new UtransTableView { CanSort = false, UtransTableFields = new List<UtransTableField> { new UtransTableField { FId = 5, Width = 80 } } };

            // The view is wrapped in Def for serializing and taken back out through DefView.
            var xml = XmlSerializerCache.Serialize(new Def(view));
            var back = XmlSerializerCache.Deserialize<Def>(xml).DefView;

            var searchField = Assert.Single(back.SearchView.SearchFields);
            Assert.Equal(101, searchField.FId);
            Assert.True(searchField.ListOnly);
            Assert.Equal(new[] { 3, 7 }, searchField.PackageId);
            // The mobile elements come back as their concrete types, and the field keeps its id.
            Assert.IsType<MobileField>(back.MobileView.MobileElements[0]);
            Assert.Equal(101, ((MobileField) back.MobileView.MobileElements[0]).FId);
            Assert.IsType<MobileSeparator>(back.MobileView.MobileElements[1]);
            Assert.False(back.UtransTableView.CanSort);
            // CanFilter was never set yet reads true after the round trip, while the given CanSort
            // false is kept.
            Assert.True(back.UtransTableView.CanFilter);
            Assert.Equal(80, back.UtransTableView.UtransTableFields[0].Width);
        }

        [Fact]
        public void Ribbon_XmlRoundTripKeepsGroupTypesAndHashIgnoresStoredHash()
        {
            var ribbon = new Ribbon();
            var tab = new RibbonTab { Name = new MultiLangString("Start", true) };
            // The tab holds one object group and one custom group, so the serializer must keep the
            // two group types apart.
            tab.RibbonGroups.Add(new RibbonGroupObject { TableNo = 12 });
            tab.RibbonGroups.Add(new RibbonGroupCustom { Icon = "custom" });
            ribbon.RibbonTabs.Add(tab);

            var back = XmlSerializerCache.Deserialize<Ribbon>(XmlSerializerCache.Serialize(ribbon));

            var groups = back.RibbonTabs.Single().RibbonGroups;
            Assert.Equal(12, Assert.IsType<RibbonGroupObject>(groups[0]).TableNo);
            // IsVisible was never set yet reads true after reading back.
            Assert.True(((RibbonGroupObject) groups[0]).IsVisible);
            Assert.Equal("custom", Assert.IsType<RibbonGroupCustom>(groups[1]).Icon);

            var hash = Main.CalcHash(ribbon);
            // The stored Hash takes no part in CalcHash: setting it leaves the result unchanged,
            // and CalcHash does not overwrite it.
            ribbon.Hash = "anything";
            Assert.Equal(hash, Main.CalcHash(ribbon));
            Assert.Equal("anything", ribbon.Hash);
            // Removing the custom group changes the content and therefore the hash.
            tab.RibbonGroups.RemoveAt(1);
            Assert.NotEqual(hash, Main.CalcHash(ribbon));
        }

        /// <summary>
        /// Auto gives height 1 and 3* a star row of 3. x* is still a star row but with height 1,
        /// since x is no number, and 15 gives a normal row of 15.
        /// </summary>
        [Theory]
        [InlineData("Auto", RowColType.Auto, 1)]
        [InlineData("3*", RowColType.Asterix, 3)]
        [InlineData("x*", RowColType.Asterix, 1)]
        [InlineData("15", RowColType.Normal, 15)]
        public void RowDefinition_ReadsHeightDef(string value, RowColType type, int height)
        {
            var row = new RowDefinition { HeightDef = value };

            Assert.Equal(type, row.RowColType);
            Assert.Equal(height, row.Height);
        }

        [Fact]
        public void DefDb_DrawnFieldsFIdFindsDrawnFieldAndCopyKeepsIt()
        {
            var defDb = NewObject(10);
            // Drawn field 13001 carries the formula [5].
            defDb.DrawnFields = new[] { new DbDrawnField { FId = 13001, Formula = "[5]", Description = new MultiLangString("Summe", true) } };

            Assert.Equal("[5]", defDb.DrawnFieldsFId(13001).Formula);
            // An id with no drawn field gives null.
            Assert.Null(defDb.DrawnFieldsFId(13002));

            // Copy yields a new DbDrawnField with the same formula instead of sharing the
            // instance.
            var copy = defDb.Copy();
            var drawn = copy.DrawnFieldsFId(13001);
            Assert.NotSame(defDb.DrawnFields[0], drawn);
            Assert.Equal("[5]", drawn.Formula);
        }

        [Fact]
        public void FixStupidFieldDefinitions_ChecksDefCatMembers()
        {
            // Three cases: a DefCat field with no members, a string field carrying a DefCat, and a
            // DefCat field with one complete member whose Pattern is empty.
            var empty = NewField(101, FieldType.DefCat);
            empty.DefCat = new DefCat { DefCatMembers = new DefCatMember[0] };
            var stray = NewField(102, FieldType.String);
            stray.DefCat = new DefCat { DefCatMembers = new[] { new DefCatMember { Key = 1 } } };
            var good = NewField(103, FieldType.DefCat);
            good.DefCat = new DefCat { DefCatMembers = new[] { new DefCatMember { Key = 1, Value = new MultiLangString("Ja", true), Pattern = "" } } };
            var defDb = NewObject(10, empty, stray, good);
            var problems = new DefProblemList("test");

            Fixes.FixStupidFieldDefinitions(defDb, problems);

            // The empty member list is an Error for field 101, and the correct field 103 gets no
            // entry.
            Assert.Contains(problems, p => p.FieldKenn == 101 && p.ProblemType == DefProblem.DefProblemType.Error);
            Assert.DoesNotContain(problems, p => p.FieldKenn == 103);
            // A DefCat on a non-DefCat field is removed, and the empty Pattern is turned into
            // null.
            Assert.Null(stray.DefCat);
            Assert.Null(good.DefCat.DefCatMembers[0].Pattern);
        }

        [Fact]
        public void FixDbs_LetsAMovementShareItsTableWithItsMirrorOnly()
        {
            var movement = new DefDbTransBase { TableNo = 71, DBTable = "T_BEW", Name = new MultiLangString("Bewegung", true), Fields = new[] { NewField(101, FieldType.String) } };
            // Table 70 is the mirror of 71 and uses the same SQL table T_BEW. Table 72 uses it too
            // without being a mirror.
            var mirror = new DefDbTransBase { TableNo = 70, DBTable = "T_BEW", MirrorTrans = 71, Name = new MultiLangString("Spiegel", true), Fields = new[] { NewField(101, FieldType.String) } };
            var other = new DefDbTransBase { TableNo = 72, DBTable = "T_BEW", Name = new MultiLangString("Andere", true), Fields = new[] { NewField(101, FieldType.String) } };
            var all = new Dictionary<int, DefDb> { { 70, mirror }, { 71, movement } };
            var problems = new DefProblemList("test");

            // The dictionary holds the tables the given one is compared with. With only its mirror
            // sharing T_BEW, no duplicate name is reported.
            Fixes.FixDbs(problems, movement, all);
            Assert.DoesNotContain(problems, p => p.Message == "Doppelter Sql-Tabellenname ist nicht möglich");

            all.Add(72, other);
            // Once 72 is present, the same problem list gets the duplicate name error naming
            // tables 71 and 72.
            Fixes.FixDbs(problems, movement, all);
            Assert.Contains(problems, p => p.Message == "Doppelter Sql-Tabellenname ist nicht möglich" && p.TableNo == 71 && p.TableNo2 == 72);
        }

        [Fact]
        public void Worlds_ReadNumberedFilesAndWireViewsToTheirTables()
        {
            // A fresh folder under the temp path, unique per run through its Guid, deleted with
            // all its content in the finally.
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "part006-" + System.Guid.NewGuid());
            System.IO.Directory.CreateDirectory(dir);
            try
            {
                var defDb = NewObject(10, NewField(101, FieldType.String));
                System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "10.defdb"), XmlSerializerCache.Serialize(new DbDef(defDb)));
                // Next to 10.defdb lies a file whose name is not a bare number and whose content
                // is not XML.
                System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "x10.defdb"), "kein xml");
                var view = new DefView(defDb) { SearchView = new SearchView { SearchFields = new List<SearchField> { new SearchField { FId = 101 } } } };
                System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "10.defview"), XmlSerializerCache.Serialize(new Def(view)));

                // Create reads the folder without failing, and the only table is 10, so the x10
                // file is skipped.
                var dbWorld = DefDbWorld.Create(dir);
                var requested = 0;
                // The ribbon factory counts its calls.
                var viewWorld = new DefViewWorld("def", _ => { requested++; return new Ribbon(); });
                // ReadDefViews reads the .defview files, and AddRange wires each view to the table
                // of the same number in dbWorld.
                viewWorld.AddRange(DefViewWorld.ReadDefViews(dir), dbWorld);

                Assert.Equal(new[] { 10 }, dbWorld.DefDbs.Keys);
                var searchField = viewWorld[10].SearchView.SearchFields.Single();
                // The search field now points at the very field object of the loaded table.
                Assert.Same(dbWorld[10].FieldsFId(101), searchField.DbField);
                // Two reads of Ribbon give the same instance and the factory ran once, so the
                // ribbon is built once and kept.
                Assert.Same(viewWorld.Ribbon, viewWorld.Ribbon);
                Assert.Equal(1, requested);
            }
            finally
            {
                System.IO.Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TabOrderer_OrdersCardFieldsRowByRowInsideTheGrid()
        {
            var defDb = NewObject(10, NewField(101, FieldType.String));
            // The grid has two columns and two rows. Field 12 sits in row 1 and field 5 in row 0,
            // both in column 1, listed in the wrong order.
            var range = new CardRange
            {
                ColumnDefinitions = new List<ColumnDefinition> { new ColumnDefinition(50), new ColumnDefinition(100) },
                RowDefinitions = new List<RowDefinition> { new RowDefinition(15), new RowDefinition(15) },
                CardFields = new List<CardField>
                {
                    new CardField { FId = 12, LabelRow = 1, ValueRow = 1, ValueColumn = 1 },
                    new CardField { FId = 5, LabelRow = 0, ValueRow = 0, ValueColumn = 1 }
                }
            };
            var view = new DefView(defDb) { CardView = new CardView { CardRanges = new List<CardRange> { range } } };

            var result = new TabOrderer().Execute("def", view);

            // Execute reports work done and sorts row by row, putting field 5 from row 0 before
            // field 12 from row 1.
            Assert.True(result.TaskExecuted);
            Assert.Equal(new[] { 5, 12 }, range.CardFields.Select(f => f.FId));

            // Field 5, now first, moves to row 2, past the two defined rows 0 and 1. Check then
            // reports entries and a task not executed.
            range.CardFields[0].ValueRow = 2;
            var check = new TabOrderer().Check("def", view);
            Assert.False(check.TaskExecuted);
            Assert.NotEmpty(check);
        }

        [Fact]
        public void TabOrderer_KeepsACardFieldWithoutValuePosition()
        {
            // Field 101 has ValueRow -1, so it has no value position; the other two are given in
            // reverse row order.
            var range = new CardRange
            {
                ColumnDefinitions = new List<ColumnDefinition> { new ColumnDefinition(50), new ColumnDefinition(100) },
                RowDefinitions = new List<RowDefinition> { new RowDefinition(15), new RowDefinition(15) },
                CardFields = new List<CardField>
                {
                    new CardField { FId = 101, ValueRow = -1 },
                    new CardField { FId = 12, ValueRow = 1, ValueColumn = 1 },
                    new CardField { FId = 5, ValueRow = 0, ValueColumn = 1 }
                }
            };
            var view = new DefView(NewObject(10, NewField(101, FieldType.String))) { CardView = new CardView { CardRanges = new List<CardRange> { range } } };

            new TabOrderer().Execute("def", view);

            // The placed fields are sorted, and 101 goes to the end.
            Assert.Equal(new[] { 5, 12, 101 }, range.CardFields.Select(f => f.FId));
        }

        [Fact]
        public void CardRange_CopyKeepsFieldsThatWereNeverLinked()
        {
            // The range was never wired to a view or table, yet Copy still keeps the field's
            // ValueRow.
            var range = new CardRange { CardFields = new List<CardField> { new CardField { FId = 101, ValueRow = 2 } } };

            Assert.Equal(2, range.Copy().CardFields.Single().ValueRow);
        }

        [Fact]
        public void DefView_RejectsUnknownDefDbType()
        {
            // An object base table maps to DefTypes.Object, and null is refused with
            // ArgumentException.
            Assert.Equal(DefTypes.Object, DefView.GetDefTypeFromDefDb(new DefDbObjectBase()));
            Assert.Throws<System.ArgumentException>(() => DefView.GetDefTypeFromDefDb(null));
        }
    }
}
