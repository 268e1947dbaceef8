using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DbLayer.Lib;
using CyroTix.Toolkit.Enums;
using Xunit;

namespace CyroTix.Tests.Part002
{
    public class SqlWhereConditionTests
    {
        [Fact]
        public void AndOr_BuildNestedBracketedWhereText()
        {
            // A column number other than -1 renders as a #column(n, name)# placeholder; -1 renders
            // the name in brackets.
            var a = new SqlWhereSingleCondition(12, "5", "@p0", CompareOperators.Equal);
            var b = new SqlWhereSingleCondition(-1, "NAME", "@p1", CompareOperators.Like);
            var c = new SqlWhereString("X IS NULL");

            // Every And/Or wraps both sides in brackets, so the nesting follows the call order.
            var where = a.And(b).Or(c);

            Assert.Equal("((#column(12, 5)# = @p0 AND [NAME] LIKE @p1) OR (X IS NULL))", where.ToString());
        }

        [Fact]
        public void SetWithoutOperatorOrConditions_RendersNothing()
        {
            Assert.Equal(string.Empty, new SqlWhereConditionSet(JoinOperators.AND).ToString());
            // The collection initializer leaves the join operator unset, and without one the set
            // renders empty even with a condition in it.
            var noOp = new SqlWhereConditionSet { new SqlWhereString("A = 1") };
            Assert.Equal(string.Empty, noOp.ToString());
        }

        [Fact]
        public void SingleCondition_UnmappedOperatorFallsBackToItsName()
        {
            Assert.Equal("[F] != 3", new SqlWhereSingleCondition(-1, "F", 3, CompareOperators.NotEqual).ToString());
            // An operator without an SQL mapping is written by its enum name.
            Assert.Equal("[F] GreaterThan 3", new SqlWhereSingleCondition(-1, "F", 3, CompareOperators.GreaterThan).ToString());
        }
    }
}
