using System;
using System.Linq;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.DBLayer.Traditional.Utils.TopologicalSorting;
using Xunit;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The part's helpers that bricks build on: the dependency sorter (order of linked transaction tables)
    /// and SqlString (where clauses handed to the record set bricks).
    /// </summary>
    public class UtilsTests
    {
        [Fact]
        public void TopologicalSorter_PutsEveryItemBeforeItsFollowers()
        {
            var sorter = new TopologicalSorter<int>("not sortable");
            // AddFollower(a, b, ...) puts a before b. The labels show up in the cycle message.
            sorter.AddFollower(3, 1, "three", "one");
            sorter.AddFollower(2, 3, "two", "three");
            // An item with no links is still part of the result, which is why there are four
            // items.
            sorter.AddItem(7, "seven");

            var sorted = sorter.GetSortedList();

            Assert.Equal(4, sorted.Count);
            Assert.True(sorted.IndexOf(2) < sorted.IndexOf(3));
            Assert.True(sorted.IndexOf(3) < sorted.IndexOf(1));
            Assert.Contains(7, sorted);
        }

        [Fact]
        public void TopologicalSorter_CycleThrowsNamingBothEnds()
        {
            var sorter = new TopologicalSorter<int>("not sortable");
            // 1 and 2 each follow the other, so there is no valid order.
            sorter.AddFollower(1, 2, "one", "two");
            sorter.AddFollower(2, 1, "two", "one");

            var ex = Assert.Throws<NotSortableException>(() => sorter.GetSortedList());

            // The message joins the two labels with "<->".
            Assert.Contains("<->", ex.Message);
            Assert.Contains("one", ex.Message);
            Assert.Contains("two", ex.Message);
        }

        [Fact]
        public void SqlString_NestedStatementIsRenumberedAndOnlyUsedArgumentsArePassed()
        {
            var inner = new SqlString("B = @0", "x");
            // {1} takes the nested statement. Its @0 is renumbered so it cannot clash with the
            // outer @0.
            var outer = new SqlString("A = @0 AND {1}", 5, inner);

            var statement = outer.GetStatementArgSet();

            Assert.Equal("A = @0 AND B = @2", statement.Item1);
            // Only placeholders that occur in the text are passed. The slot holding the nested
            // statement is no parameter.
            Assert.Equal(new[] { "@0", "@2" }, statement.Item2.Select(a => a.Key).OrderBy(k => k));
            Assert.Equal("x", statement.Item2.Single(a => a.Key == "@2").Value);
            // The replaced form inlines the values, and the string x is not quoted.
            Assert.Equal("A = 5 AND B = x", outer.GetReplacedString());
        }

        [Fact]
        public void SqlString_QuotedAtIsNoPlaceholderAndALoneAtIsRejected()
        {
            // An @ inside quotes is text, so one argument is enough.
            Assert.Equal("A = '@1' AND B = 3", new SqlString("A = '@1' AND B = @0", 3).GetReplacedString());
            // An @ must be followed directly by a digit.
            Assert.Throws<FormatException>(() => new SqlString("A = @ 1").GetReplacedString());
            // @1 needs a second argument, and there is only one.
            Assert.Throws<FormatException>(() => new SqlString("A = @1", 3).GetReplacedString());
        }

        [Fact]
        public void SqlString_AppendedBraceSlotsKeepTheirOwnArguments()
        {
            // Each appended part reads {0} from its own arguments, so B gets 7 and not 5.
            var where = new SqlString("A = {0}", 5).Add(new SqlString(" AND B = {0}", 7));

            Assert.Equal("A = 5 AND B = 7", where.GetReplacedString());
        }
    }
}
