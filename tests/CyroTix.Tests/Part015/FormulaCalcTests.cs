/*
 * Exercises the formula engine from three sides. The Calc helper drives
 * FormulaCalcFunctions.CalcResult with a literal value, operator, amount, interval and format
 * function, and the tests check the computed value. FormulaFactory is checked to turn a Formula
 * into its stored text and back. CalculateFormulas is run over an ItemValue whose formula names a
 * personnel function group. For that group test the global Unity container is swapped for one
 * whose proxy factory hands out GroupRightsStub, so the rights lookup is answered in process; both
 * the container and CallableFactory's stored factory are reset afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.DbLayer.Lib;
using CyroTix.DefLib.Access.Enum;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Restricts.Helpers;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Toolkit.Enums;
using Unity;
using ZalneVio.Common;
using ZalneVio.Common.Formula.Formula;
using ZalneVio.Common.Formula.FormulaIntervals;
using ZalneVio.Common.Formula.FormulaOperators;
using ZalneVio.Common.Formula.FormulaOptions;
using ZalneVio.Common.Formula.FormulaVariables;
using ZalneVio.Common.Formula.Helpers;
using ZalneVio.Common.RightContext;
using Xunit;

namespace CyroTix.Tests.Part015
{
    /// <summary>
    /// Shares the collection of the other tests that replace the global Unity container; xUnit runs
    /// the tests of one collection one after another, so the container swap in the group test
    /// cannot overlap theirs.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class FormulaCalcTests
    {
        /// <summary>Stands in for the server's IRightsApiExtended: "Monteure" is a personnel function group of anna and bert.</summary>
        public class GroupRightsStub : DispatchProxy
        {
            /// <summary>
            /// DispatchProxy routes every interface call here by method. Only the three lookups
            /// below are answered, and any other call throws with the method's name, so an
            /// unexpected lookup shows up as a test failure.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case nameof(IRightsApiExtended.RoleExist): return true;
                    case nameof(IRightsApiExtended.GetAllRoles):
                        // One role flagged as a personnel function group, with start and end dates
                        // spanning the whole DateTime range.
                        return new List<Role> { new Role { Name = "Monteure", IsPersFunctionalGroup = true, StartDate = DateTime.MinValue, EndDate = DateTime.MaxValue } };
                    // The members of the role; the group test expects them as extra compare
                    // values, in this order.
                    case nameof(IRightsApiExtended.GetUserListOfRole): return new List<User> { new User("anna"), new User("bert") };
                }
                throw new InvalidOperationException(targetMethod.Name);
            }
        }

        private sealed class StubProxyFactory : IProxyFactory
        {
            /// <summary>
            /// Ignores the interface, channel and blocking flag and returns a new stub typed as
            /// IRightsApiExtended on each call.
            /// </summary>
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => DispatchProxy.Create<IRightsApiExtended, GroupRightsStub>();
        }

        /// <summary>
        /// Runs a calculation with no formula variable and no options, so the given value is the
        /// starting point; amount and interval feed the operator, and func formats the result.
        /// </summary>
        private static FormulaCalcResult Calc(object value, FormulaOperator op, decimal amount, FormulaInterval interval, FormatFunction func)
            => FormulaCalcFunctions.CalcResult(FormulaVariable.None, value, new List<FormulaOption>(), op, amount, interval, func, 5, null);

        [Fact]
        public void StoredDate_PlusDays_ThenMonth_GivesTheMonthOfTheShiftedDate()
        {
            // Stored dates use the year.month.day form: 25 January 2026 plus 10 days is 4
            // February, whose month is 2.
            var result = Calc("2026.01.25", FormulaOperator.Plus, 10, FormulaInterval.Days, FormatFunction.Month);

            Assert.Equal(2, result.Value);
        }

        [Fact]
        public void StoredDate_MinusMonths_IsStoredForTheFilterAsDotDate()
        {
            // 31 March minus one month lands on 28 February, since 2026 has no 29 February;
            // Value4Filter keeps the dotted form.
            var result = Calc("2026.03.31", FormulaOperator.Minus, 1, FormulaInterval.Months, FormatFunction.None);

            Assert.Equal("2026.02.28", result.Value4Filter);
        }

        [Fact]
        public void ZeroAmount_SkipsTheOperator()
        {
            // With amount 0 the year shift is not applied: 10 May stays in quarter 2.
            var result = Calc("2026.05.10", FormulaOperator.Plus, 0, FormulaInterval.Years, FormatFunction.Quarter);

            Assert.Equal(2, result.Value);
        }

        [Fact]
        public void Multiply_OfADate_GivesError_AndStoredNumbersAreMultiplied()
        {
            // Multiplying a DateTime yields the text ERROR, while a stored decimal string is
            // parsed first: 12.50 times 3 is 37.5.
            Assert.Equal("ERROR", Calc(new DateTime(2026, 1, 1), FormulaOperator.Multiply, 3, FormulaInterval.Decimal, FormatFunction.None).Value);
            Assert.Equal(37.5m, Calc("12.50", FormulaOperator.Multiply, 3, FormulaInterval.Decimal, FormatFunction.None).Value);
        }

        [Fact]
        public void ValueToDecimal_OfPlainText_Fails()
        {
            // Text that does not parse as a number fails ValueToDecimal, and the multiplication
            // then gives ERROR.
            Assert.False(new FormulaCalcResult("Müller").ValueToDecimal(out _));
            Assert.Equal("ERROR", Calc("Müller", FormulaOperator.Multiply, 3, FormulaInterval.Decimal, FormatFunction.None).Value);
        }

        [Fact]
        public void Minutes_OnATimeOfDay_WrapAroundMidnight()
        {
            // 0:30 minus 90 minutes is -60 minutes, which wraps to 23:00, that is 1380 minutes.
            var result = FormulaCalcFunctions.CalcFormulaIntervalMinutes(new FormulaCalcResult(new CyroTix.Toolkit.DB.Intervall(0, 30)), -90);

            var time = Assert.IsType<CyroTix.Toolkit.DB.Intervall>(result.Value);
            Assert.Equal(23 * 60, time.TotalMinutes);
        }

        [Fact]
        public void Formula_RoundTripsThroughItsStoredForm_AndAnUnusedOneStoresNothing()
        {
            var formula = new Formula { FormulaVariable = FormulaVariable.Today, FormulaOperator = FormulaOperator.Plus, FormulaValue = 7, FormulaInterval = FormulaInterval.Days };

            // A round trip through the stored text must keep the variable, the amount and the
            // interval.
            var back = FormulaFactory.Deserialize(FormulaFactory.Serialize(formula));

            Assert.Equal(FormulaVariable.Today, back.FormulaVariable);
            Assert.Equal(7m, back.FormulaValue);
            Assert.Equal(FormulaInterval.Days, back.FormulaInterval);
            // Without a formula variable the operator and amount are not stored at all, and the
            // stored text is empty.
            Assert.Equal("", FormulaFactory.Serialize(new Formula { FormulaOperator = FormulaOperator.Plus, FormulaValue = 3 }));
        }

        [Fact]
        public void EqualToAGroupWithItsMembers_MatchesAnyOfThem()
        {
            // A fresh container whose proxy factory hands out GroupRightsStub; Reinit makes it the
            // global one for this test.
            var container = new UnityContainer();
            container.RegisterInstance<IProxyFactory>(new StubProxyFactory());
            container.RegisterInstance<ICultureSettings>(new IgnoreCultureSettings());
            UnityBase.Reinit(container);
            try
            {
                CallableFactory.Server = null;
                var formula = new Formula { FormulaCompareValueDb = "Monteure", PersonnelFunctionField = 5,
                    FormulaOptions = new List<FormulaOption> { FormulaOption.AddMembersOfPersonnelFunctionGroup } };
                var item = new ItemValue { JoinOp = JoinOperators.AND, CompOp = CompareOperators.Equal, Formula = FormulaFactory.Serialize(formula) };
                var parameters = new Dictionary<string, object>();
                List<ItemValue> items;
                // The formulas are calculated with this token bound as the current session.
                using (new SecurityToken("planner", "inst15", 1, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE",
                    LHCurrencies.Euro, LHCurrencies.Euro, "1").Bind())
                    items = new[] { item }.CalculateFormulas(null, ref parameters).ToList();

                // The group item keeps its own compare value and one item per member follows it.
                // The first keeps its AND and the added ones are joined with OR, so a row matches
                // the group or any of its members.
                Assert.Equal(new[] { "Monteure", "anna", "bert" }, items.Select(i => i.CompVal));
                Assert.Equal(new[] { JoinOperators.AND, JoinOperators.OR, JoinOperators.OR }, items.Select(i => i.JoinOp));
            }
            finally
            {
                // CallableFactory keeps the first proxy factory it resolved: drop the stub for later tests.
                typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // Reinit without an argument restores the global container for the tests that
                // follow.
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void Today_PlusOneDay_IsTomorrow()
        {
            var formula = new Formula { FormulaVariable = FormulaVariable.Today, FormulaOperator = FormulaOperator.Plus, FormulaValue = 1, FormulaInterval = FormulaInterval.Days };

            // Today plus one day is resolved against the clock, so only the date part is compared.
            var result = FormulaCalcFunctions.CalcResult(formula, null);

            Assert.Equal(DateTime.Now.Date.AddDays(1), ((DateTime)result.Value).Date);
        }
    }
}
