using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Restricts.Extension;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Helpers;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Session;
using Xunit;

namespace CyroTix.Tests.Part014
{
    public class FilterOperationTests
    {
        /// <summary>
        /// All compared fields belong to table 500.
        /// </summary>
        private static FilterCompareOperation Compare(int fid, CompareOperators op, string value) =>
            new FilterCompareOperation(new FilterFieldOperand(500, fid), op, new FilterLiteralOperand(value));

        [Fact]
        public void Compare_GivesColumnPlaceholderOperatorAndQuotedLiteral()
        {
            // Fields become "#ColumnName(table,field)#" placeholders. Strings are quoted with
            // inner quotes doubled, e.g. O'Neil gives 'O''Neil'. Numbers stay unquoted.
            Assert.Equal("#ColumnName(500,11)# = 'O''Neil'", Compare(11, CompareOperators.Equal, "O'Neil").GenerateValue());
            Assert.Equal("#ColumnName(500,1000)# > 3",
                new FilterCompareOperation(new FilterFieldOperand(500, 1000), CompareOperators.GreaterThan, new FilterLiteralOperand(3)).GenerateValue());
        }

        [Fact]
        public void IsNull_DropsTheRightOperand()
        {
            // The literal "x" is ignored. Note the trailing space after IS NULL.
            Assert.Equal("#ColumnName(500,11)# IS NULL ", Compare(11, CompareOperators.IsNull, "x").GenerateValue());
        }

        [Fact]
        public void AndOr_JoinTheirOperandsInsideTheirBrackets()
        {
            var filter = new FilterAndOperation(new FilterOrOperation(Compare(11, CompareOperators.Equal, "a"), Compare(11, CompareOperators.Like, "b%"), 1, 1),
                Compare(12, CompareOperators.NotEqual, "c"));
            // The OR keeps its own brackets inside the AND. The AND itself adds none.
            Assert.Equal("(#ColumnName(500,11)# = 'a' OR #ColumnName(500,11)# LIKE 'b%') AND #ColumnName(500,12)# <> 'c'", filter.GenerateValue());
            // a bracketed copy adds one more pair around the whole
            Assert.Equal("(" + filter.GenerateValue() + ")", filter.Copy(true, null).GenerateValue());
        }

        [Fact]
        public void Filter_SurvivesTheXmlItIsStoredAs()
        {
            var filter = new FilterOrOperation(Compare(11, CompareOperators.Equal, "a"), Compare(12, CompareOperators.IsNotNull, null), 1, 1);
            // The filter is stored as XML and must generate the same text after reading back.
            var back = UserRestriction.DeserializeFilter(UserRestriction.SerializeFilter(filter));
            Assert.IsType<FilterOrOperation>(back);
            Assert.Equal(filter.GenerateValue(), back.GenerateValue());
            // the operands are found again from their stored positions
            Assert.Equal(filter.GenerateValue(), back.Copy(false, null).GenerateValue());
        }
    }

    public class FilterOperandTests
    {
        [Fact]
        public void ColumnPlaceholder_NamesTheSideOnlyForParentAndChild()
        {
            // Without an origin the placeholder holds only table and field. Parent and Child add
            // ",null,<side>".
            Assert.Equal("#ColumnName(9051,60076)#", FilterFieldOperand.CreateColumnNameFunction(9051, 60076));
            Assert.Equal("#ColumnName(9051,60076,null,Parent)#", FilterFieldOperand.CreateColumnNameFunction(9051, 60076, UTransFieldOrigin.Parent));
            Assert.Equal("#ColumnName(9051,60076,null,Child)#", FilterFieldOperand.CreateColumnNameFunction(9051, 60076, UTransFieldOrigin.Child));
        }

        [Fact]
        public void ParseColumnPlaceholder_TakesTheSideFromTheTextOnlyWhenNoneIsGiven()
        {
            // Passed as Current, the origin is taken from the text.
            var origin = UTransFieldOrigin.Current;
            FilterFieldOperand.ParseColumnNameFunction("#ColumnName(9051,60076,null,Parent)#", out var tblno, out var fid, ref origin);
            Assert.Equal((9051, 60076, UTransFieldOrigin.Parent), (tblno, fid, origin));

            // Any other origin passed in wins over the text.
            origin = UTransFieldOrigin.Child;
            FilterFieldOperand.ParseColumnNameFunction("#ColumnName(9051,60076,null,Parent)#", out tblno, out fid, ref origin);
            Assert.Equal(UTransFieldOrigin.Child, origin);
        }

        [Fact]
        public void ParseColumnPlaceholder_RefusesOtherTextAndNegativeFieldsUnlessAsked()
        {
            var origin = UTransFieldOrigin.Current;
            // Text that is not a placeholder throws, and so does a negative field, unless the last
            // argument allows it.
            Assert.Throws<NotImplementedException>(() => FilterFieldOperand.ParseColumnNameFunction("F11", out _, out _, ref origin));
            Assert.Throws<NotImplementedException>(() => FilterFieldOperand.ParseColumnNameFunction("#ColumnName(1,-5)#", out _, out _, ref origin));
            FilterFieldOperand.ParseColumnNameFunction("#ColumnName(1,-5)#", out _, out var fid, ref origin, true);
            Assert.Equal(-5, fid);
        }

        [Fact]
        public void Subselect_IsBracketedOnce()
        {
            // The subselect gets one leading space and one pair of brackets. Input already
            // bracketed and padded is not wrapped again.
            Assert.Equal(" (SELECT G FROM T)", new FilterSubselectOperand("SELECT G FROM T").Value);
            Assert.Equal(" (SELECT G FROM T)", new FilterSubselectOperand(" (SELECT G FROM T) ").Value);
        }
    }

    public class ItemValueTests
    {
        [Fact]
        public void GetFilter_ChoosesTheRightOperandByFormulaParameterSubselectOrLiteral()
        {
            // Formula and parameter name both take precedence over CompVal.
            Assert.Equal("#ColumnName(500,11)# = $x+1",
                new ItemValue { TableNo = 500, Fid = 11, CompOp = CompareOperators.Equal, CompVal = "v", Formula = "$x+1" }.GetFilter().GenerateValue());
            Assert.Equal("#ColumnName(500,11)# = @p",
                new ItemValue { TableNo = 500, Fid = 11, CompOp = CompareOperators.Equal, CompVal = "v", CompValParameterName = "@p" }.GetFilter().GenerateValue());
            // For NotIn, CompVal is a subselect, hence the two spaces after NOT IN.
            Assert.Equal("#ColumnName(500,11)# NOT IN  (SELECT F FROM T)",
                new ItemValue { TableNo = 500, Fid = 11, CompOp = CompareOperators.NotIn, CompVal = "SELECT F FROM T" }.GetFilter().GenerateValue());
            // Bracket text is copied as given, even when unbalanced.
            Assert.Equal("((#ColumnName(500,11)# = 'v')",
                new ItemValue { OpenBrackets = "((", TableNo = 500, Fid = 11, CompOp = CompareOperators.Equal, CompVal = "v", CloseBrackets = ")" }.GetFilter().GenerateValue());
        }

        [Fact]
        public void ItemValues_ListTheFilterRowByRow_AndBuildItAgain()
        {
            var filter = new FilterAndOperation(
                new FilterOrOperation(new ItemValue { TableNo = 500, Fid = 11, CompOp = CompareOperators.Equal, CompVal = "a" }.GetFilter(),
                                      new ItemValue { TableNo = 500, Fid = 12, CompOp = CompareOperators.Like, CompVal = "b%" }.GetFilter(), 1, 1),
                new ItemValue { TableNo = 500, Fid = 13, CompOp = CompareOperators.IsNull }.GetFilter());

            // The tree is flattened into one row per comparison. The first row opens the OR
            // bracket, the second closes it, and each following row carries its join operator.
            var items = ItemValueFactory.GetItemValues(filter).ToList();

            Assert.Equal(3, items.Count);
            Assert.Equal(("(", 11, CompareOperators.Equal, "a", (string)null), (items[0].OpenBrackets, items[0].Fid, items[0].CompOp, items[0].CompVal, items[0].CloseBrackets));
            Assert.Equal((JoinOperators.OR, 12, CompareOperators.Like, "b%", ")"), (items[1].JoinOp, items[1].Fid, items[1].CompOp, items[1].CompVal, items[1].CloseBrackets));
            Assert.Equal((JoinOperators.AND, 13, CompareOperators.IsNull), (items[2].JoinOp, items[2].Fid, items[2].CompOp));
            // The rows must rebuild a filter with the same text.
            Assert.Equal(filter.GenerateValue(), ItemValueFactory.GetFilterFromItemValues(items).GenerateValue());
        }

        [Fact]
        public void ItemValues_OfASubselectAreNotListed()
        {
            var filter = new ItemValue { TableNo = 500, Fid = 11, CompOp = CompareOperators.In, CompVal = "SELECT F FROM T" }.GetFilter();
            // Subselect rows cannot be listed. An empty row list gives no filter (null).
            Assert.Throws<NotImplementedException>(() => ItemValueFactory.GetItemValues(filter));
            Assert.Null(ItemValueFactory.GetFilterFromItemValues(new List<ItemValue>()));
        }
    }

    public class RestrictionSetExtensionTests
    {
        [Fact]
        public void ChangeMandator_ReplacesTheTenantOption_AndDropsItForNoId()
        {
            var set = new RestrictionSet().CloneAndChangeMandatorRestriction(3).CloneAndChangeTemplateRestrictionOption(true);
            // Id 0 is dropped. The set is cloned, so the original keeps 3, and the template option
            // survives the change.
            var changed = set.CloneAndChangeMandatorRestriction(new List<int> { 5, 0, 7 });

            Assert.Equal(new[] { 5, 7 }, changed.GetMandatorIds());
            Assert.Equal(new[] { 3 }, set.GetMandatorIds());
            // An id of 0 alone removes the option entirely.
            Assert.False(changed.CloneAndChangeMandatorRestriction(0).HasMandatorRestrictions());
            Assert.Single(changed.OfType<TemplateRestrictionOption>());
        }

        [Fact]
        public void GetMandatorIds_GathersEachIdOnce()
        {
            var set = new RestrictionSet(new List<IRestrictionOption> { new MandatorRestrictionOption(new[] { 3, 5 }), new MandatorRestrictionOption(new[] { 5, 9 }) });
            // Ids from all options are gathered in first-seen order, each once; 5 appears in both
            // options.
            Assert.Equal(new[] { 3, 5, 9 }, set.GetMandatorIds());
        }

        [Fact]
        public void ChangeParentOption_KeepsOneParentOption()
        {
            // The second call replaces the first parent option. Its description lists the ids and
            // the second number as "101; 102-9101".
            var set = new RestrictionSet().CloneAndChangeParentOption(100, 9100).CloneAndChangeParentOption(new List<int> { 101, 102 }, 9101);
            Assert.Equal("ParentOption: 101; 102-9101", set.GetParentOption().Description);
            // An empty id list removes the parent option.
            Assert.Null(set.CloneAndChangeParentOption(new List<int>(), 1).GetParentOption());
        }
    }
}
