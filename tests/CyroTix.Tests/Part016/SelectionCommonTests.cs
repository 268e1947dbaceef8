using System;
using System.Collections.ObjectModel;
using System.Linq;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Server.Data;
using CyroTix.Selection.Common.ServiceCoordinator;
using Xunit;

namespace CyroTix.Tests.Part016
{
	public class SelectionCommonTests
	{
		[Fact]
		public void TypeInfo_IsDerivedFromTables_AndSurvivesItsStringForm()
		{
			// Main table 999999 with no join gives SelectionAllObjects, and 0 gives
			// CombiSelection; other pairs such as (12, 34) give Matrix.
			Assert.Equal(SelectionComponentType.SelectionAllObjects, new SelectionComponentTypeInfo(999999, 0).GetSelectionComponentType());
			Assert.Equal(SelectionComponentType.CombiSelection, new SelectionComponentTypeInfo(0, 0).GetSelectionComponentType());
			var info = new SelectionComponentTypeInfo(12, 34);
			Assert.Equal(SelectionComponentType.Matrix, info.GetSelectionComponentType());
			// The string form round-trips: parsing ToString gives an equal info with the same
			// trans table.
			var back = new SelectionComponentTypeInfo(info.ToString());
			Assert.Equal(info, back);
			Assert.Equal(34, back.GetTransTable());
			Assert.Equal(info, info.Clone());
		}

		[Fact]
		public void TypeInfo_FreeSqlDiffersFromCombined_AndBadStringThrows()
		{
			var freeSql = new SelectionComponentTypeInfo(SelectionComponentType.FreeSqlSelection);
			var combi = new SelectionComponentTypeInfo(SelectionComponentType.CombiSelection);
			// Both types share a main table, but they must still differ and keep their own type
			// through ToString.
			Assert.Equal(combi.GetMainTable(), freeSql.GetMainTable());
			Assert.NotEqual(combi, freeSql);
			Assert.Equal(SelectionComponentType.FreeSqlSelection, new SelectionComponentTypeInfo(freeSql.ToString()).GetSelectionComponentType());
			// A string with only one number is refused.
			Assert.Throws<FormatException>(() => new SelectionComponentTypeInfo("12"));
		}

		[Fact]
		public void ComponentData_SelectionTypeIdRebuildsTypeInfo()
		{
			// Setting SelectionTypeId from the string form fills MainTable and TransTable.
			var data = new FiltersetData(Guid.NewGuid()) { SelectionTypeId = new SelectionComponentTypeInfo(7, 9).ToString() };
			Assert.Equal(7, data.MainTable);
			Assert.Equal(9, data.TransTable);
			Assert.Equal("Alle Objekte und Kataloge:", new FiltersetData(Guid.NewGuid(), new CyroTix.MultiLang.MultiLangString(), false, new SelectionComponentTypeInfo(999999, 0), false, null).PreName);
		}

		[Fact]
		public void TreeSource_AddGroupWithJoinTable_NestsUnderMainGroupOnce()
		{
			var source = new TreeviewItemsSource();
			source.AddGroup(999999, 12);
			// A second AddGroup with the same pair adds nothing: one main group, one sub group.
			source.AddGroup(999999, 12);
			var main = Assert.Single(source.Groups);
			Assert.Equal(new SelectionComponentTypeInfo(999999, 0), main.SelectionComponentTypeInfo);
			var sub = Assert.IsType<GroupInfo>(Assert.Single(main.Children));
			Assert.Equal(12, sub.SelectionComponentTypeInfo.GetTransTable());

			// Removing by the full pair drops the sub group but keeps the main group.
			source.RemoveGroup(new SelectionComponentTypeInfo(999999, 12));
			Assert.Empty(source.Groups[0].Children);
		}

		[Fact]
		public void Group_SwapMyFavoriteIndex_RemovingClosesGapAcrossSubgroups()
		{
			var root = new GroupInfo("r", null, new SelectionComponentTypeInfo(5, 0), false);
			var sub = new GroupInfo("s", null, new SelectionComponentTypeInfo(5, 6), false);
			root.Children.Add(sub);
			var favs = Enumerable.Range(1, 4).Select(i => new FavoriteInfo { MyFavoriteIndex = i }).ToList();
			root.Children.Add(favs[0]);
			root.Children.Add(favs[1]);
			sub.Children.Add(favs[2]);
			sub.Children.Add(favs[3]);

			// Target 0 takes the index away: 2 becomes 0, and 3 and 4 close the gap to 2 and 3, in
			// the subgroup too.
			root.SwapMyFavoriteIndex(2, 0);
			Assert.Equal(new[] { 1, 0, 2, 3 }, favs.Select(f => f.MyFavoriteIndex));
			// A non-zero target swaps the two indexes: 1 and 3 exchange.
			root.SwapMyFavoriteIndex(1, 3);
			Assert.Equal(new[] { 3, 0, 2, 1 }, favs.Select(f => f.MyFavoriteIndex));
			Assert.Equal(3, root.GetMaxMyFavoriteIndex());
			Assert.Equal("Favorite", root.IconFilename);
		}

		[Fact]
		public void Favorite_RecordcountShowsWaitCursorOnlyWhileUnknown()
		{
			// "?" marks a count not yet known.
			var fav = new FavoriteInfo { Recordcount = "?" };
			Assert.True(fav.WaitCursorIsVisible);
			fav.Recordcount = "12";
			Assert.False(fav.WaitCursorIsVisible);
		}

		[Fact]
		public void FilterData_WithoutFieldOrCompareValue_EqualsItsCopy_WithTheSameHash()
		{
			// A missing formula and an empty one must compare equal and hash alike, or hashed
			// lookups would keep them apart.
			var a = new FilterData { NoCheckSelectionField = true };
			var b = new FilterData { Formula = "", NoCheckSelectionField = true };
			Assert.Equal(a, b);
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
		}
	}
}
