using System;
using CyroTix.DefLib.Access.Enum;
using ZalneVio.Common.Formula.Formula;
using ZalneVio.Common.Formula.Formula.FormatFunctions;
using ZalneVio.Common.Formula.FormulaIntervals;
using ZalneVio.Common.Formula.FormulaOperators;
using ZalneVio.Common.Formula.FormulaOptions;
using Xunit;

namespace CyroTix.Tests.Part015
{
    public class FormulaEditorListsTests
    {
        [Fact]
        public void Operators_DatesAndTimesOnlyShift_NumbersAlsoScale()
        {
            // Dates and times can only be shifted. Numbers and decimals can also be multiplied or
            // divided, and personnel fields take no operator.
            var shift = new[] { FormulaOperator.None, FormulaOperator.Plus, FormulaOperator.Minus };
            var all = new[] { FormulaOperator.None, FormulaOperator.Plus, FormulaOperator.Minus, FormulaOperator.Multiply, FormulaOperator.Divide };

            Assert.Equal(shift, FormulaOperatorsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypeDate).FormulaOperators4Field);
            Assert.Equal(shift, FormulaOperatorsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypeTime).FormulaOperators4Field);
            Assert.Equal(all, FormulaOperatorsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypeNumeric).FormulaOperators4Field);
            Assert.Equal(all, FormulaOperatorsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypeDecimal).FormulaOperators4Field);
            Assert.Equal(new[] { FormulaOperator.None }, FormulaOperatorsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypePersonnel).FormulaOperators4Field);
        }

        /// <summary>
        /// Each field kind offers None plus only its own units, and the default kind offers None
        /// alone.
        /// </summary>
        [Theory]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeDate, new[] { FormulaInterval.None, FormulaInterval.Days, FormulaInterval.Weeks, FormulaInterval.Months, FormulaInterval.Years })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeTime, new[] { FormulaInterval.None, FormulaInterval.Hours, FormulaInterval.Minutes })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeDecimal, new[] { FormulaInterval.None, FormulaInterval.Decimal })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeNumeric, new[] { FormulaInterval.None, FormulaInterval.Number })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeDefault, new[] { FormulaInterval.None })]
        public void Intervals_MatchTheValueKindOfTheField(FormulaEditorSourceType type, FormulaInterval[] expected)
        {
            Assert.Equal(expected, FormulaIntervalsFactory.Create(type).FormulaIntervals4Field);
        }

        /// <summary>
        /// Both values of restrictionsMode are run, because the offered options are expected not to
        /// depend on it.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Options_OnlyPersonnelFieldsCanWidenTheFilter(bool restrictionsMode)
        {
            Assert.Equal(new[] { FormulaOption.AddMembersOfPersonnelFunctionGroup, FormulaOption.AddPersonnelFunctionGroupsOfMember },
                FormulaOptionsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypePersonnel, restrictionsMode).FormulaOptions4Field);
            Assert.Empty(FormulaOptionsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypeDate, restrictionsMode).FormulaOptions4Field);
        }

        [Fact]
        public void EditorSource_GathersTheListsOfTheFieldKind()
        {
            // A time field gets the time editor icon, time-of-day parts, hour and minute units,
            // and no options.
            var source = new FormulaEditorSource(FormulaEditorSourceType.FormulaEditorSourceTypeTime, false);

            Assert.Equal("FormulaEditorTimeEdit", source.FormulaEditorIcon);
            Assert.Equal(new[] { FormatFunction.None, FormatFunction.Hour, FormatFunction.Minute, FormatFunction.QuarterHour, FormatFunction.HalfHour },
                source.FormatFunctions);
            Assert.Equal(new[] { FormulaInterval.None, FormulaInterval.Hours, FormulaInterval.Minutes }, source.FormulaIntervals);
            Assert.Empty(source.FormulaOptions);
        }

        [Fact]
        public void EditorSource_PersonnelOffersBothOptions_NumbersHaveNoEditor()
        {
            var source = new FormulaEditorSource(FormulaEditorSourceType.FormulaEditorSourceTypePersonnel, true);

            // The source wraps each option, so the plain values are projected out for the
            // comparison.
            Assert.Equal(new[] { FormulaOption.AddMembersOfPersonnelFunctionGroup, FormulaOption.AddPersonnelFunctionGroupsOfMember },
                System.Linq.Enumerable.Select(source.FormulaOptions, o => o.FormulaOption));
            Assert.Equal(new[] { FormatFunction.None }, source.FormatFunctions);
            // Numeric fields have no editor source, and creating one throws.
            Assert.Throws<InvalidOperationException>(() => new FormulaEditorSource(FormulaEditorSourceType.FormulaEditorSourceTypeNumeric, false));
        }

        [Fact]
        public void FormatFunctions_DatesOfferEveryDatePart()
        {
            // Assert.Equal compares in sequence, so this fixes the order of the date parts as
            // offered.
            Assert.Equal(new[] { FormatFunction.None, FormatFunction.Year, FormatFunction.DayOfWeek, FormatFunction.WeekOfYear, FormatFunction.Month, FormatFunction.Quarter, FormatFunction.Day },
                FormatFunctionsFactory.Create(FormulaEditorSourceType.FormulaEditorSourceTypeDate).FormatFunctions4Field);
        }
    }
}
