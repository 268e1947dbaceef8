using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access.Enum;
using ZalneVio.Common.Formula.Formula;
using ZalneVio.Common.Formula.FormulaIntervals;
using ZalneVio.Common.Formula.FormulaOperators;
using ZalneVio.Common.Formula.FormulaOptions;
using ZalneVio.Common.Formula.FormulaVariables;
using Xunit;

namespace CyroTix.Tests.Part015
{
    public class FormulaCalcTests
    {
        /// <summary>
        /// There is no variable and there are no options, so the given value is the starting point.
        /// </summary>
        private static FormulaCalcResult Calc(object value, FormulaOperator op, decimal amount, FormulaInterval interval, FormatFunction func)
            => FormulaCalcFunctions.CalcResult(FormulaVariable.None, value, new List<FormulaOption>(), op, amount, interval, func, 5, null);

        [Fact]
        public void StoredDate_PlusDays_ThenMonth_GivesTheMonthOfTheShiftedDate()
        {
            // 2026-01-25 plus 10 days is 2026-02-04, so the month is 2.
            var result = Calc("2026.01.25", FormulaOperator.Plus, 10, FormulaInterval.Days, FormatFunction.Month);

            Assert.Equal(2, result.Value);
        }

        [Fact]
        public void StoredDate_MinusMonths_IsStoredForTheFilterAsDotDate()
        {
            // 31 March minus one month is clamped to 28 February, since 2026 has no 29th. The
            // filter form is yyyy.MM.dd.
            var result = Calc("2026.03.31", FormulaOperator.Minus, 1, FormulaInterval.Months, FormatFunction.None);

            Assert.Equal("2026.02.28", result.Value4Filter);
        }

        [Fact]
        public void ZeroAmount_SkipsTheOperator()
        {
            // With amount 0 the date stays in May, which is quarter 2.
            var result = Calc("2026.05.10", FormulaOperator.Plus, 0, FormulaInterval.Years, FormatFunction.Quarter);

            Assert.Equal(2, result.Value);
        }

        [Fact]
        public void Multiply_OfADate_GivesError_AndStoredNumbersAreMultiplied()
        {
            // A date cannot be multiplied and yields "ERROR". The stored text "12.50" is read as a
            // number: 12.50 × 3 = 37.5.
            Assert.Equal("ERROR", Calc(new DateTime(2026, 1, 1), FormulaOperator.Multiply, 3, FormulaInterval.Decimal, FormatFunction.None).Value);
            Assert.Equal(37.5m, Calc("12.50", FormulaOperator.Multiply, 3, FormulaInterval.Decimal, FormatFunction.None).Value);
        }

        [Fact]
        public void Minutes_OnATimeOfDay_WrapAroundMidnight()
        {
            // 00:30 minus 90 minutes is −60, which wraps to 23:00, that is 1380 minutes.
            var result = FormulaCalcFunctions.CalcFormulaIntervalMinutes(new FormulaCalcResult(new CyroTix.Toolkit.DB.Intervall(0, 30)), -90);

            var time = Assert.IsType<CyroTix.Toolkit.DB.Intervall>(result.Value);
            Assert.Equal(23 * 60, time.TotalMinutes);
        }

        [Fact]
        public void Formula_RoundTripsThroughItsStoredForm_AndAnUnusedOneStoresNothing()
        {
            var formula = new Formula { FormulaVariable = FormulaVariable.Today, FormulaOperator = FormulaOperator.Plus, FormulaValue = 7, FormulaInterval = FormulaInterval.Days };

            var back = FormulaFactory.Deserialize(FormulaFactory.Serialize(formula));

            Assert.Equal(FormulaVariable.Today, back.FormulaVariable);
            Assert.Equal(7m, back.FormulaValue);
            Assert.Equal(FormulaInterval.Days, back.FormulaInterval);
            // A formula without a variable serializes to nothing, even with an operator and value
            // set.
            Assert.Equal("", FormulaFactory.Serialize(new Formula { FormulaOperator = FormulaOperator.Plus, FormulaValue = 3 }));
        }

        [Fact]
        public void Today_PlusOneDay_IsTomorrow()
        {
            var formula = new Formula { FormulaVariable = FormulaVariable.Today, FormulaOperator = FormulaOperator.Plus, FormulaValue = 1, FormulaInterval = FormulaInterval.Days };

            var result = FormulaCalcFunctions.CalcResult(formula, null);

            Assert.Equal(DateTime.Now.Date.AddDays(1), ((DateTime)result.Value).Date);
        }
    }
}
