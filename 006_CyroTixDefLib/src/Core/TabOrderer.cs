/*
 * Reorders a card view's fields so that their stored sequence follows the visual layout, and
 * reports layout items that lie outside their range's grid. For each card range, CheckFields,
 * CheckDrawnFields and CheckLines mark every grid cell covered by a field label, value or unit, a
 * drawn field or a line. In Check mode the first out-of-grid item of a range is reported and ends
 * that range. In Execute mode such items are trimmed to fit and reported as Info, or are reported
 * as Error and restored when nothing is left of them. Execute then cuts the filled grid into
 * blocks at vertical lines, reads each block row by row and rewrites the range's CardFields in
 * that order, using one DefProblemList that both public methods clear and return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core
{
  public class TabOrderer
  {
    /// <summary>
    /// Messages is created once here and reused, so every Check or Execute call clears and returns
    /// this same list object.
    /// </summary>
    public TabOrderer()
    {
      Messages = new DefProblemList(LangHelper.T("2732#Feldreihenfolge anpassen"));
    }

    /// <summary>
    /// Runs with check on and cleanup off, so nothing in the view is changed; TaskExecuted gets the
    /// value CardRangeHelper returns.
    /// </summary>
    public DefProblemList Check(string viewWorldId, DefView view)
    {
      Messages.Clear();
      bool cleaned = false;
      bool taskExecuted = CheckAndCleanup(viewWorldId, view, true, false, ref cleaned);
      Messages.TaskExecuted = taskExecuted;
      return Messages;
    }

    /// <summary>
    /// Runs with cleanup only; TaskExecuted is true only if some range's CardFields were replaced,
    /// while trimming spans alone leaves it false.
    /// </summary>
    public DefProblemList Execute(string viewWorldId, DefView view)
    {
      Messages.Clear();
      bool cleaned = false;
      CheckAndCleanup(viewWorldId, view, false, true, ref cleaned);
      Messages.TaskExecuted = cleaned;
      return Messages;
    }

    /// <summary>
    /// Check passes only check and Execute passes only cleanup, so in Execute out-of-grid items are
    /// trimmed before the range is reordered.
    /// </summary>
    private bool CheckAndCleanup(string viewWorldId, DefView defView, bool check, bool cleanup, ref bool cleaned)
    {
      // A lambda cannot capture a ref parameter, so the flag is kept in this local and copied back
      // to cleaned after CardRangeHelper returns.
      var midCleaned = cleaned;
      // The callback gets the view, the range and the range's index, which is passed on as the
      // problem's RangeId; returning false leaves that range's field order untouched.
      var b = Fixes.CardRangeHelper(defView, (dv, cr, ri) =>
      {
        // A range without both column and row definitions gets no grid and passes unchanged.
        if (cr.ColumnDefinitions != null && cr.ColumnDefinitions.Count > 0 && cr.RowDefinitions != null && cr.RowDefinitions.Count > 0)
        {
          // Indexed [column, row]; each cell holds a list because labels, values, units, drawn
          // fields and lines may cover the same cell.
          var grid = new List<TabOrderCell>[cr.ColumnDefinitions.Count, cr.RowDefinitions.Count];
          // Each step returns false on an out-of-grid item it cannot fix, and the later kinds of
          // items are then not placed for this range.
          if (!CheckFields(viewWorldId, dv, cr, ri, check, cleanup, grid)) return false;
          if (!CheckDrawnFields(viewWorldId, dv, cr, ri, check, cleanup, grid)) return false;
          if (!CheckLines(viewWorldId, dv, cr, ri, check, cleanup, grid)) return false;
          if (cleanup)
          {
            var blocks = FindBlocks(grid, cr.ColumnDefinitions.Count, cr.RowDefinitions.Count);
            if (blocks != null)
            {
              var fields = new List<CardField>();
              foreach (var block in blocks)
              {
                // Rows are the outer loop, so each block is read left to right along a row, then
                // downward. Only the top-left cell of a value (FirstInSpan) adds its field, so a
                // value spanning several cells is added once; e.g. a value at column 1, rows 0-1
                // comes after a value at column 2, row 0.
                for (var rowCount = block.Item3; rowCount < block.Item4; rowCount++)
                {
                  for (var columnCount = block.Item1; columnCount < block.Item2; columnCount++)
                  {
                    if (grid[columnCount, rowCount] != null)
                    {
                      foreach (var cell in grid[columnCount, rowCount])
                      {
                        if (cell.Celltype == TabOrderCellTypes.FieldValue && cell.FirstInSpan)
                        {
                          fields.Add(cell.CardField);
                        }
                      }
                    }
                  }
                }
              }
              // Fields without a placed value keep their relative order at the end.
              foreach (var cf in cr.CardFields)
                if (!fields.Contains(cf))
                  fields.Add(cf);
              // Replaces the list only when the FId sequence changed, so cleaned stays false when
              // the layout already matched.
              if (Differing(cr.CardFields, fields))
              {
                cr.CardFields = fields;
                midCleaned = true;
              }
            }
          }
        }
        return true;
      }, false);
      cleaned = midCleaned;
      return b;
    }

    /// <summary>
    /// Compares FIds position by position; e.g. [3, 5] against [5, 3] differs, and lists of unequal
    /// length always differ.
    /// </summary>
    private static bool Differing(List<CardField> l1, List<CardField> l2)
    {
      if (l1 == null && l2 == null)
        return false;
      if (l1 == null || l2 == null)
        return true;
      if (l1.Count != l2.Count)
        return true;
      return l1.Where((t, i) => t.FId != l2[i].FId).Any();
    }

    /// <summary>
    /// Splits a row band at the first column holding a vertical line, at or left of m, and from m+1
    /// to the right, recursing on each half. Column m itself is read as its own block between them.
    /// </summary>
    private static IEnumerable<Tuple<int, int, int, int>> FindHorzBlocks(List<TabOrderCell>[,] grid, int cl, int cr, int rt, int rb)
    {
      // Callers reach this only for bands whose first row rt holds a vertical line, so m is the
      // leftmost such column in that row, not -1. E.g. in a 4x3 grid with a vertical line down
      // column 1, the blocks are column 0, then column 1, then columns 2-3.
      var m = FindVertLine(grid, cl, cr, rt);
      var result = new List<Tuple<int, int, int, int>>();
      // The left part can still hold vertical lines in lower rows, which the recursion splits
      // again; when m equals cl it yields a zero-width block that adds no fields.
      result.AddRange(FindVertBlocks(grid, cl, m, rt, rb));
      result.Add(new Tuple<int, int, int, int>(m, m + 1, rt, rb));
      result.AddRange(FindVertBlocks(grid, m + 1, cr, rt, rb));
      return result;
    }

    /// <summary>
    /// Groups consecutive rows of the column span [cl, cr) by whether they contain a vertical line.
    /// A band without one becomes a single block spanning the full width, and a band with one is
    /// split into columns by FindHorzBlocks.
    /// </summary>
    private static IEnumerable<Tuple<int, int, int, int>> FindVertBlocks(List<TabOrderCell>[,] grid, int cl, int cr, int rt, int rb)
    {
      var result = new List<Tuple<int, int, int, int>>();
      var start = rt;
      var end = rt;
      while (end < rb)
      {
        var line = HasVertLine(grid, cl, cr, end);
        // The condition holds on the first test, so end advances at least one row on each outer
        // pass and the loop ends.
        while (end < rb && line == HasVertLine(grid, cl, cr, end))
          ++end;
        if (line)
          result.AddRange(FindHorzBlocks(grid, cl, cr, start, end));
        else
          result.Add(new Tuple<int, int, int, int>(cl, cr, start, end));
        start = end;
      }
      return result;
    }

    /// <summary>
    /// Returns the leftmost column in [cl, cr) of row r that holds any vertical-line cell, or -1
    /// when there is none.
    /// </summary>
    private static int FindVertLine(List<TabOrderCell>[,] grid, int cl, int cr, int r)
    {
      for (var c = cl; c < cr; ++c)
      {
        if (grid[c, r] != null)
        {
          foreach (var t in grid[c, r])
          {
            if (t.Celltype == TabOrderCellTypes.VerticalLine)
              return c;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// A cell holding both a vertical and a horizontal line does not count, so a row where a
    /// horizontal line crosses the only vertical line ends a split band.
    /// </summary>
    private static bool HasVertLine(List<TabOrderCell>[,] grid, int cl, int cr, int r)
    {
      for (var c = cl; c < cr; ++c)
      {
        if (grid[c, r] != null)
        {
          foreach (var t in grid[c, r])
          {
            if (t.Celltype == TabOrderCellTypes.VerticalLine && grid[c, r].All(x => x.Celltype != TabOrderCellTypes.HorizontalLine))
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Starts the block search on the whole grid; the resulting blocks come top band first, and
    /// within a split band go left part, line column, right part.
    /// </summary>
    private static IEnumerable<Tuple<int, int, int, int>> FindBlocks(List<TabOrderCell>[,] grid, int cc, int rc)
    {
      return FindVertBlocks(grid, 0, cc, 0, rc);
    }

    /// <summary>
    /// Marks line cells in the grid. Lines with a negative position or a span of zero are skipped
    /// and are not counted in lineNo, so LineNr numbers only the placed lines.
    /// </summary>
    private bool CheckLines(string viewWorldId, DefView defView, CardRange cardRange, int rangeIndex, bool check, bool cleanup, List<TabOrderCell>[,] grid)
    {
      if (cardRange.CardLines == null)
        return true;
      var lineNo = 0;
      foreach (var cardLine in cardRange.CardLines)
      {
        if (cardLine.Row >= 0 && cardLine.Rowspan > 0 && cardLine.Column >= 0 && cardLine.Colspan > 0)
        {
          // The last covered index is Column + Colspan - 1; e.g. with 5 columns, column 3 and
          // colspan 4 reaches 6, past the last index 4.
          if (cardLine.Column + cardLine.Colspan - 1 > cardRange.ColumnDefinitions.Count - 1 || cardLine.Row + cardLine.Rowspan - 1 > cardRange.RowDefinitions.Count - 1)
          {
            var desc = $"{cardLine.Orientation} ({cardLine.Column}:{cardLine.Colspan}, {cardLine.Row}:{cardLine.Rowspan})";
            if (check)
            {
              var msg = $"Linie ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
              var p = AddProblem(DefProblem.DefProblemType.Warning, viewWorldId, defView, rangeIndex, cardRange, null, desc, msg);
              p.LineNr = lineNo;
              // Check mode stops at the first out-of-grid line, so later items of the range are
              // neither reported nor placed.
              return false;
            }
            if (cleanup)
            {
              var origColspan = cardLine.Colspan;
              var origRowspan = cardLine.Rowspan;
              // Shrinks the span one step at a time; e.g. column 3, colspan 4 in 5 columns ends at
              // colspan 2, covering columns 3 and 4.
              while (cardLine.Column + cardLine.Colspan - 1 > cardRange.ColumnDefinitions.Count - 1 && cardLine.Colspan > 0)
                cardLine.Colspan -= 1;
              while (cardLine.Row + cardLine.Rowspan - 1 > cardRange.RowDefinitions.Count - 1 && cardLine.Rowspan > 0)
                cardLine.Rowspan -= 1;
              if (cardLine.Colspan > 0 && cardLine.Rowspan > 0)
              {
                var msg = $"Linie war außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                var p = AddProblem(DefProblem.DefProblemType.Info, viewWorldId, defView, rangeIndex, cardRange, null, desc, msg);
                p.LineNr = lineNo;
              }
              else
              {
                // A line starting beyond the grid shrinks to zero span, so its original spans are
                // restored and the range is abandoned with an Error.
                var msg = $"Linie ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                var p = AddProblem(DefProblem.DefProblemType.Error, viewWorldId, defView, rangeIndex, cardRange, null, desc, msg);
                p.LineNr = lineNo;
                cardLine.Colspan = origColspan;
                cardLine.Rowspan = origRowspan;
                return false;
              }
            }
          }
          // The extra bound against the column and row counts keeps indexes inside the grid array.
          for (var c = cardLine.Column; c < cardLine.Column + cardLine.Colspan && c < cardRange.ColumnDefinitions.Count; ++c)
          {
            for (var r = cardLine.Row; r < cardLine.Row + cardLine.Rowspan && r < cardRange.RowDefinitions.Count; ++r)
            {
              if (grid[c, r] == null)
                grid[c, r] = new List<TabOrderCell>();
              // Only the top-left cell is marked FirstInSpan; line cells carry FId 0 and no
              // CardField.
              grid[c, r].Add(new TabOrderCell((cardLine.Orientation == Common.Enum.CardLineOrientation.Horizontal) ? TabOrderCellTypes.HorizontalLine : TabOrderCellTypes.VerticalLine, c == cardLine.Column && r == cardLine.Row, 0, null));
            }
          }
          lineNo++;
        }
      }
      return true;
    }

    /// <summary>
    /// Follows the same check, trim and restore rules as CheckLines, but reports the drawn field's
    /// FId and its Value instead of a line number.
    /// </summary>
    private bool CheckDrawnFields(string viewWorldId, DefView defView, CardRange cardRange, int rangeIndex, bool check, bool cleanup, List<TabOrderCell>[,] grid)
    {
      if (cardRange.DrawnFields == null) return true;
      foreach (var drawnField in cardRange.DrawnFields)
      {
        if (drawnField.Row >= 0 && drawnField.Rowspan > 0 && drawnField.Column >= 0 && drawnField.Colspan > 0)
        {
          if (drawnField.Column + drawnField.Colspan - 1 > cardRange.ColumnDefinitions.Count - 1 || drawnField.Row + drawnField.Rowspan - 1 > cardRange.RowDefinitions.Count - 1)
          {
            var desc = drawnField.Value;
            if (check)
            {
              var msg = $"Gez. Feld ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
              AddProblem(DefProblem.DefProblemType.Warning, viewWorldId, defView, rangeIndex, cardRange, drawnField.FId, (string)desc, msg);
              return false;
            }
            if (cleanup)
            {
              var origColspan = drawnField.Colspan;
              var origRowspan = drawnField.Rowspan;
              while (drawnField.Column + drawnField.Colspan - 1 > cardRange.ColumnDefinitions.Count - 1 && drawnField.Colspan > 0)
                drawnField.Colspan -= 1;
              while (drawnField.Row + drawnField.Rowspan - 1 > cardRange.RowDefinitions.Count - 1 && drawnField.Rowspan > 0)
                drawnField.Rowspan -= 1;
              if (drawnField.Colspan > 0 && drawnField.Rowspan > 0)
              {
                var msg = $"Gez. Feld war außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                AddProblem(DefProblem.DefProblemType.Info, viewWorldId, defView, rangeIndex, cardRange, drawnField.FId, (string)desc, msg);
              }
              else
              {
                var msg = $"Gez. Feld ist außerhalb des Gitters: ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                AddProblem(DefProblem.DefProblemType.Error, viewWorldId, defView, rangeIndex, cardRange, drawnField.FId, (string)desc, msg);
                drawnField.Colspan = origColspan;
                drawnField.Rowspan = origRowspan;
                return false;
              }
            }
          }
          for (var column = drawnField.Column; column < drawnField.Column + drawnField.Colspan && column < cardRange.ColumnDefinitions.Count; ++column)
          {
            for (var row = drawnField.Row; row < drawnField.Row + drawnField.Rowspan && row < cardRange.RowDefinitions.Count; ++row)
            {
              if (grid[column, row] == null)
                grid[column, row] = new List<TabOrderCell>();
              // Drawn-field cells carry no CardField, so they occupy the grid but never add a
              // field to the new order.
              grid[column, row].Add(new TabOrderCell(TabOrderCellTypes.DrawnField, column == drawnField.Column && row == drawnField.Row, drawnField.FId, null));
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Places up to three spans per card field: label, value and unit, each only if its position
    /// and spans are non-negative and non-zero.
    /// </summary>
    private bool CheckFields(string viewWorldId, DefView defView, CardRange cardRange, int rangeIndex, bool check, bool cleanup, List<TabOrderCell>[,] grid)
    {
      foreach (var cardField in cardRange.CardFields)
      {
        // May be null when the view's DefDb has no field with this FId; the checks below allow
        // that.
        var f = defView.DefDb.FieldsFId(cardField.FId);
        if (!MultiLangString.MlsEmpty(cardField.NameWithDefault))
        {
          // A label is placed only when NameWithDefault is not MlsEmpty and either the field
          // definition has a name or NameWithDefault is not null.
          if ((f != null && !MultiLangString.MlsNothing(f.Name)) || cardField.NameWithDefault != null)
          {
            if (cardField.LabelRow >= 0 && cardField.LabelRowspan > 0 && cardField.LabelColumn >= 0 && cardField.LabelColspan > 0)
            {
              if (cardField.LabelColumn + cardField.LabelColspan - 1 > cardRange.ColumnDefinitions.Count - 1 || cardField.LabelRow + cardField.LabelRowspan - 1 > cardRange.RowDefinitions.Count - 1)
              {
                var desc = cardField.NameWithDefault;
                // An out-of-grid label is an Error in Check mode; in cleanup mode it is neither
                // trimmed nor reported, and the loops below clip it to the grid.
                if (check)
                {
                  var msg = $"Feldbezeichner ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                  AddProblem(DefProblem.DefProblemType.Error, viewWorldId, defView, rangeIndex, cardRange, cardField.FId, (string)desc, msg);
                  return false;
                }
              }
              for (var column = cardField.LabelColumn; column < cardField.LabelColumn + cardField.LabelColspan && column < cardRange.ColumnDefinitions.Count; ++column)
              {
                for (var row = cardField.LabelRow; row < cardField.LabelRow + cardField.LabelRowspan && row < cardRange.RowDefinitions.Count; ++row)
                {
                  if (grid[column, row] == null)
                    grid[column, row] = new List<TabOrderCell>();
                  grid[column, row].Add(new TabOrderCell(TabOrderCellTypes.FieldLabel, column == cardField.LabelColumn && row == cardField.LabelRow, cardField.FId, cardField));
                }
              }
            }
          }
        }
        // The value span is considered for every card field, whatever its name or unit.
        if (cardField.ValueRow >= 0 && cardField.ValueRowspan > 0 && cardField.ValueColumn >= 0 && cardField.ValueColspan > 0)
        {
          if (cardField.ValueColumn + cardField.ValueColspan - 1 > cardRange.ColumnDefinitions.Count - 1 || cardField.ValueRow + cardField.ValueRowspan - 1 > cardRange.RowDefinitions.Count - 1)
          {
            var desc = cardField.NameWithDefault;
            if (check)
            {
              var msg = $"Feldinhalt ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
              AddProblem(DefProblem.DefProblemType.Warning, viewWorldId, defView, rangeIndex, cardRange, cardField.FId, (string)desc, msg);
              return false;
            }
            if (cleanup)
            {
              var origColspan = cardField.ValueColspan;
              var origRowspan = cardField.ValueRowspan;
              while (cardField.ValueColumn + cardField.ValueColspan - 1 > cardRange.ColumnDefinitions.Count - 1 && cardField.ValueColspan > 0)
                cardField.ValueColspan -= 1;
              while (cardField.ValueRow + cardField.ValueRowspan - 1 > cardRange.RowDefinitions.Count - 1 && cardField.ValueRowspan > 0)
                cardField.ValueRowspan -= 1;
              if (cardField.ValueColspan > 0 && cardField.ValueRowspan > 0)
              {
                var msg = $"Feldinhalt war außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                AddProblem(DefProblem.DefProblemType.Info, viewWorldId, defView, rangeIndex, cardRange, cardField.FId, (string)desc, msg);
              }
              else
              {
                var msg = $"Feldinhalt ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                AddProblem(DefProblem.DefProblemType.Error, viewWorldId, defView, rangeIndex, cardRange, cardField.FId, (string)desc, msg);
                cardField.ValueColspan = origColspan;
                cardField.ValueRowspan = origRowspan;
                return false;
              }
            }
          }
          for (var column = cardField.ValueColumn; column < cardField.ValueColumn + cardField.ValueColspan && column < cardRange.ColumnDefinitions.Count; ++column)
          {
            for (var row = cardField.ValueRow; row < cardField.ValueRow + cardField.ValueRowspan && row < cardRange.RowDefinitions.Count; ++row)
            {
              if (grid[column, row] == null)
                grid[column, row] = new List<TabOrderCell>();
              // Value cells keep the CardField itself because the reordering in CheckAndCleanup
              // collects these objects.
              grid[column, row].Add(new TabOrderCell(TabOrderCellTypes.FieldValue, column == cardField.ValueColumn && row == cardField.ValueRow, cardField.FId, cardField));
            }
          }
        }
        if (!MultiLangString.MlsEmpty(cardField.Unit))
        {
          // Same condition as for the label, applied to the unit of the card field and of the
          // field definition.
          if ((f != null && !MultiLangString.MlsNothing(f.Unit)) || !(cardField.Unit == null))
          {
            if (cardField.UnitRow >= 0 && cardField.UnitRowspan > 0 && cardField.UnitColumn >= 0 && cardField.UnitColspan > 0)
            {
              if (cardField.UnitColumn + cardField.UnitColspan - 1 > cardRange.ColumnDefinitions.Count - 1 || cardField.UnitRow + cardField.UnitRowspan - 1 > cardRange.RowDefinitions.Count - 1)
              {
                var desc = cardField.NameWithDefault;
                if (check)
                {
                  // Unlike the label, an out-of-grid unit is a Warning in Check mode and is
                  // trimmed in cleanup mode.
                  var msg = $"Feldeinheit ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count}).";
                  AddProblem(DefProblem.DefProblemType.Warning, viewWorldId, defView, rangeIndex, cardRange, cardField.FId, (string)desc, msg);
                  return false;
                }
                if (cleanup)
                {
                  var origColspan = cardField.UnitColspan;
                  var origRowspan = cardField.UnitRowspan;
                  while (cardField.UnitColumn + cardField.UnitColspan - 1 > cardRange.ColumnDefinitions.Count - 1 && cardField.UnitColspan > 0)
                    cardField.UnitColspan -= 1;
                  while (cardField.UnitRow + cardField.UnitRowspan - 1 > cardRange.RowDefinitions.Count - 1 && cardField.UnitRowspan > 0)
                    cardField.UnitRowspan -= 1;
                  if (cardField.UnitColspan > 0 && cardField.UnitRowspan > 0)
                  {
                    var msg = $"Feldeinheit war außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                    AddProblem(DefProblem.DefProblemType.Info, viewWorldId, defView, rangeIndex, cardRange, cardField.FId, (string)desc, msg);
                  }
                  else
                  {
                    var msg = $"Feldeinheit ist außerhalb des Gitters ({cardRange.ColumnDefinitions.Count}, {cardRange.RowDefinitions.Count})";
                    AddProblem(DefProblem.DefProblemType.Error, viewWorldId, defView, rangeIndex, cardRange, cardField.FId, (string)desc, msg);
                    cardField.UnitColspan = origColspan;
                    cardField.UnitRowspan = origRowspan;
                    return false;
                  }
                }
              }
              for (var column = cardField.UnitColumn; column < cardField.UnitColumn + cardField.UnitColspan && column < cardRange.ColumnDefinitions.Count; ++column)
              {
                for (var row = cardField.UnitRow; row < cardField.UnitRow + cardField.UnitRowspan && row < cardRange.RowDefinitions.Count; ++row)
                {
                  if (grid[column, row] == null)
                    grid[column, row] = new List<TabOrderCell>();
                  grid[column, row].Add(new TabOrderCell(TabOrderCellTypes.FieldUnit, column == cardField.UnitColumn && row == cardField.UnitRow, cardField.FId, cardField));
                }
              }
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// What a grid cell entry represents; only FieldValue entries drive the field order, and the
    /// two line kinds drive the block split.
    /// </summary>
    public enum TabOrderCellTypes
    {
      None,
      FieldLabel,
      FieldValue,
      FieldUnit,
      DrawnField,
      HorizontalLine,
      VerticalLine,
    }

    /// <summary>
    /// Immutable record of one item covering one grid cell, with FirstInSpan marking the item's
    /// top-left cell.
    /// </summary>
    public class TabOrderCell
    {
      public TabOrderCellTypes Celltype { get; }

      public bool FirstInSpan { get; }

      public int FId { get; }

      public CardField CardField { get; }

      public TabOrderCell(TabOrderCellTypes celltype, bool firstInSpan, int fId, CardField cardField)
      {
        Celltype = celltype;
        FirstInSpan = firstInSpan;
        FId = fId;
        CardField = cardField;
      }
    }

    /// <summary>
    /// Fills a DefProblem with the view's table number, name and world plus the range, adds it to
    /// Messages and returns it so callers can set extra fields such as LineNr.
    /// </summary>
    private DefProblem AddProblem(DefProblem.DefProblemType problemType, string viewWorld, DefView defView, int rangeId, CardRange range, int? fKenn, string objectDesc, string msg)
    {
      var p = new DefProblem
              {
                ProblemType = problemType,
                TableNo = defView.TableNo,
                FileLabel = (string)defView.Name,
                ViewWorld = viewWorld,
                Section = DefProblem.ProblemSections.CardView,
                Message = msg,
                RangeId = rangeId,
                RangeLabel = range != null ? range.InternalName : "",
                ObjectLabel = objectDesc,
                FieldKenn = fKenn
              };
      Messages.Add(p);
      return p;
    }

    /// <summary>
    /// Set only in the constructor; each public call starts by clearing it.
    /// </summary>
    private DefProblemList Messages { get; }
  }
}
