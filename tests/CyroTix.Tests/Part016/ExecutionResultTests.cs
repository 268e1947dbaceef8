using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Components.Impl.Field;
using CyroTix.Selection.Common.Output;
using CyroTix.Toolkit.Serialization;
using Xunit;

namespace CyroTix.Tests.Part016
{
	public class ExecutionResultTests
	{
		/// <summary>
		/// Builds a one-column result whose field map names that column, with type info (10, 20)
		/// and TotalRecords equal to the row count; tests vary one of these at a time.
		/// </summary>
		private static ExecutionResult Result(string columnName, params string[] values)
		{
			var table = new DataTable("t");
			table.Columns.Add(columnName, typeof(string));
			foreach (var value in values)
				table.Rows.Add(value);
			var result = new ExecutionResult
			{
				SelectionComponentTypeInfo = new SelectionComponentTypeInfo(10, 20),
				DataTableSurrogate = new DataTableSurrogate(table, 0, -1),
				TotalRecords = values.Length
			};
			result.Fieldmap.Add(new FieldMapEntry { ColumnName = columnName });
			return result;
		}

		private static string[] Column(ExecutionResult result)
		{
			var column = result.DataTableSurrogate.DataColumnSurrogates[0];
			// Reads the first column row by row up to RecordCount; null cells stay null.
			return Enumerable.Range(0, result.DataTableSurrogate.RecordCount).Select(i => column[i]?.ToString()).ToArray();
		}

		[Fact]
		public void Merge_AppendsTheOtherResultsRows()
		{
			var result = Result("1_2_3_F5", "a", "b");
			result.Merge(Result("1_2_3_F5", "c"));

			Assert.Equal(new[] { "a", "b", "c" }, Column(result));
		}

		[Fact]
		public void Merge_RefusesOtherType_Readers_ParentPaging_AndOtherColumns()
		{
			// Each case changes one property of an otherwise matching result, and each must throw,
			// as must a different column or null.
			var other = Result("1_2_3_F5", "c");
			other.SelectionComponentTypeInfo = new SelectionComponentTypeInfo(10, 21);
			Assert.Throws<InvalidOperationException>(() => Result("1_2_3_F5", "a").Merge(other));

			other = Result("1_2_3_F5", "c");
			other.ReaderRecordSetWrapperId = Guid.NewGuid();
			Assert.Throws<InvalidOperationException>(() => Result("1_2_3_F5", "a").Merge(other));

			other = Result("1_2_3_F5", "c");
			other.TotalRecordsMaxRownumber = 5;
			Assert.Throws<InvalidOperationException>(() => Result("1_2_3_F5", "a").Merge(other));

			Assert.Throws<InvalidOperationException>(() => Result("1_2_3_F5", "a").Merge(Result("1_2_3_F6", "a")));
			Assert.Throws<InvalidOperationException>(() => Result("1_2_3_F5", "a").Merge(null));
		}

		[Fact]
		public void Equals_UnsortedColumnsMatchInAnyOrder_SortedOnlyInOrder()
		{
			// Without a sort direction, row order and letter case are ignored: a, B equals b, A.
			Assert.True(Result("x_F5", "a", "B").Equals(Result("x_F5", "b", "A")));
			Assert.False(Result("x_F5", "a", "b").Equals(Result("x_F5", "a", "c")));

			var sorted = Result("x_F5", "a", "b");
			// Once sorted ascending, row order counts but case still does not.
			sorted.Fieldmap[0].SortDirection = ListSortDirection.Ascending;
			Assert.False(sorted.Equals(Result("x_F5", "b", "a")));
			Assert.True(sorted.Equals(Result("x_F5", "A", "b")));
		}

		[Fact]
		public void PagingBarCount_ParentPagingMaxRowNumberWins()
		{
			var result = Result("x_F5", "a", "b");
			Assert.Equal(2, result.GetTotalRecordsForPagingbar);
			result.TotalRecordsMaxRownumber = 40;
			// A parent paging maximum replaces the row count for the paging bar: 2 rows, but 40
			// reported.
			Assert.Equal(40, result.GetTotalRecordsForPagingbar);
		}

		[Fact]
		public void FindUniqueOfRecord_RowOrColumnOutsideTheResult_FindsNothing()
		{
			var result = Result("x_F5", "a");
			// Column 1 and row 1 both lie outside a one-row, one-column result; the out values are
			// still set.
			Assert.False(result.FindUniqueOfRecord(0, 1, out var value, out var tableNo, out var fid));
			Assert.False(result.FindUniqueOfRecord(1, 0, out value, out tableNo, out fid));
			Assert.Equal("", value);
			Assert.Equal(0, tableNo);
		}

		[Fact]
		public void HeaderInMobile_FlaggedColumns_ElseMainId_ElseLowestVisibleIndex()
		{
			var result = new ExecutionResult { SelectionComponentTypeInfo = new SelectionComponentTypeInfo(10, 20) };
			var late = new FieldMapEntry { ColumnName = "late", IsSelectedColumn = true, VisibleIndex = 3, TableNo = 10, FId = 12 };
			var early = new FieldMapEntry { ColumnName = "early", IsSelectedColumn = true, VisibleIndex = 1, TableNo = 10, FId = 13 };
			result.Fieldmap.Add(late);
			result.Fieldmap.Add(early);
			// With no flag and no main id column, the lowest VisibleIndex wins: early (1) over
			// late (3).
			Assert.Same(early, result.FieldMapperIsHeaderInMobile().Single());

			var mainId = new FieldMapEntry { ColumnName = "id", IsSelectedColumn = true, VisibleIndex = 5, TableNo = 10, FId = 5 };
			result.Fieldmap.Add(mainId);
			// The mainId entry (FId 5) wins over the lowest visible index, although its index is
			// 5.
			Assert.Same(mainId, result.FieldMapperIsHeaderInMobile().Single());

			late.IsHeaderInMobile = true;
			// An explicit IsHeaderInMobile flag overrides both other rules.
			Assert.Same(late, result.FieldMapperIsHeaderInMobile().Single());
		}
	}
}
