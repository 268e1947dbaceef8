/*
 * Evaluates one formula term in three stages: a variable handler produces the starting value, an
 * optional operator adjusts it through an interval handler, and a format function extracts a part
 * such as day, month, quarter or minute. Each handler is a public static method tagged with an
 * attribute naming the enum member it serves. Calc finds the matching method by reflection and
 * invokes it with arguments passed by position. Variable handlers can resolve personnel function
 * names against rights and record services. Options can expand a name into several values, and
 * when options are present the operator and format stages are skipped. Handlers whose input cannot
 * be converted return a result holding "ERROR".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalneVio.Common.Formula.Formula.Attributes;
using ZalneVio.Common.Formula.FormulaIntervals;
using ZalneVio.Common.Formula.FormulaOperators;
using ZalneVio.Common.Formula.FormulaOptions;
using ZalneVio.Common.Formula.FormulaVariables;
using ZalneVio.Common.Formula.Helpers;
using ZalneVio.Common.RightContext;
using CyroTix.DefLib.Access.Enum;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.PersonnelFunction;
using DateTime = System.DateTime;

namespace ZalneVio.Common.Formula.Formula
{
    /// <summary>
    /// Handlers must stay public and static: Calc looks them up with GetMethods(), which returns
    /// only public members, and invokes them with a null target.
    /// </summary>
    public static class FormulaCalcFunctions
    {
        #region Private formula methods

        #region Formula intervals

        /// <summary>
        /// Used when no unit applies, for example by Divide with interval None, which passes an
        /// offset of 0.
        /// </summary>
        [FormulaInterval(FormulaInterval.None)]
        public static FormulaCalcResult CalcFormulaIntervalNone(FormulaCalcResult op1, decimal op2)
        {
            return op1;
        }

        [FormulaInterval(FormulaInterval.Days)]
        public static FormulaCalcResult CalcFormulaIntervalDays(FormulaCalcResult op1, decimal op2)
        {
            DateTime date;
            // If the value is not a date, op1 comes back unchanged with no error marker. The cast
            // truncates toward zero, so 2.9 adds 2 days, and a decimal beyond the int range throws
            // OverflowException.
            if (op1.ValueToDate(false, out date))
                op1.Value = date.AddDays((int) op2);
            return op1;
        }

        [FormulaInterval(FormulaInterval.Months)]
        public static FormulaCalcResult CalcFormulaIntervalMonths(FormulaCalcResult op1, decimal op2)
        {
            DateTime date;
            // AddMonths clamps to the last valid day, so the 31st of a month plus one month lands
            // on the last day of the next month when that month is shorter.
            if (op1.ValueToDate(false, out date))
                op1.Value = date.AddMonths((int) op2);
            return op1;
        }

        [FormulaInterval(FormulaInterval.Weeks)]
        public static FormulaCalcResult CalcFormulaIntervalWeeks(FormulaCalcResult op1, decimal op2)
        {
            DateTime date;
            // The cast binds tighter than the multiplication, so truncation happens first: 1.5
            // weeks becomes 1*7 = 7 days, not 10.5.
            if (op1.ValueToDate(false, out date))
                op1.Value = date.AddDays((int) op2*7);
            return op1;
        }

        [FormulaInterval(FormulaInterval.Years)]
        public static FormulaCalcResult CalcFormulaIntervalYears(FormulaCalcResult op1, decimal op2)
        {
            DateTime date;
            // AddYears from February 29 into a non-leap year yields February 28.
            if (op1.ValueToDate(false, out date))
                op1.Value = date.AddYears((int) op2);
            return op1;
        }

        [FormulaInterval(FormulaInterval.Number)]
        public static FormulaCalcResult CalcFormulaIntervalNumber(FormulaCalcResult op1, decimal op2)
        {
            int number;
            // Both sides are integers here, so 5 plus 2.7 gives 7.
            if (op1.ValueToInt(out number))
                op1.Value = number + (int) op2;
            return op1;
        }

        [FormulaInterval(FormulaInterval.Decimal)]
        public static FormulaCalcResult CalcFormulaIntervalDecimal(FormulaCalcResult op1, decimal op2)
        {
            decimal number;
            // Unlike Number, the fraction is kept: 5 plus 2.7 gives 7.7.
            if (op1.ValueToDecimal(out number))
                op1.Value = number + op2;
            return op1;
        }

        [FormulaInterval(FormulaInterval.Hours)]
        public static FormulaCalcResult CalcFormulaIntervalHours(FormulaCalcResult op1, decimal op2)
        {
            // Hours are scaled to minutes before any truncation, so 1.5 hours becomes 90 minutes
            // instead of 60.
            return CalcFormulaIntervalMinutes(op1, op2*60);
        }

        [FormulaInterval(FormulaInterval.Minutes)]
        public static FormulaCalcResult CalcFormulaIntervalMinutes(FormulaCalcResult op1, decimal op2)
        {
            // A null value returns early, so the Intervall and integer branches never see null.
            if (op1.Value == null)
                return op1;

            DateTime date;
            // Dates are tried first, passing true where the day, week, month and year handlers
            // pass false. The offset is truncated to whole minutes.
            if (op1.ValueToDate(true, out date))
            {
                op1.Value = date.AddMinutes((int) op2);
                return op1;
            }

            // Intervall values wrap around a 24-hour clock instead of carrying into days.
            if (op1.Value is Intervall)
            {
                // Negative totals are lifted by whole days: 0:30 minus 60 gives -30, and adding
                // 1440 gives 1410, which is 23:30.
                var minutes = ((Intervall) op1.Value).TotalMinutes + (int) op2;
                while (minutes < 0) minutes += 24*60;

                // Only Hour and Minute are read from the resulting DateTime, so whole days fall
                // away: 23:00 plus 120 gives 1500 minutes, which becomes 1:00.
                var newdate = new DateTime(TimeSpan.FromMinutes(minutes).Ticks);
                op1.Value = new Intervall(newdate.Hour, newdate.Minute);
                return op1;
            }

            // The last fallback treats the value as a plain integer; otherwise op1 is returned
            // untouched.
            int number;
            if (op1.ValueToInt(out number))
                op1.Value = number + (int) op2;
            return op1;
        }

        #endregion

        #region Formula operator

        /// <summary>
        /// Ignores both the amount and the interval and returns the input object itself.
        /// </summary>
        [FormulaOperator(FormulaOperator.None)]
        public static FormulaCalcResult CalcFormulaOperatorNone(FormulaCalcResult op1, decimal op2,
            FormulaInterval addinterval)
        {
            return op1;
        }

        [FormulaOperator(FormulaOperator.Plus)]
        public static FormulaCalcResult CalcFormulaOperatorPlus(FormulaCalcResult op1, decimal op2,
            FormulaInterval addinterval)
        {
            // The interval decides the unit of op2, so Plus 3 with Days moves a date three days
            // forward, and with Number adds 3 to an integer.
            return CalcFormulaInterval(addinterval, op1, op2);
        }

        [FormulaOperator(FormulaOperator.Minus)]
        public static FormulaCalcResult CalcFormulaOperatorMinus(FormulaCalcResult op1, decimal op2,
            FormulaInterval addinterval)
        {
            // Subtraction reuses the same interval path with a negated amount, for example
            // AddDays(-3).
            return CalcFormulaInterval(addinterval, op1, -op2);
        }

        [FormulaOperator(FormulaOperator.Multiply)]
        public static FormulaCalcResult CalcFormulaOperatorMultiply(FormulaCalcResult op1, decimal op2,
            FormulaInterval addinterval)
        {
            // addinterval is ignored. A result that fails to convert becomes a new "ERROR" result
            // instead of keeping op1.
            if (op1.Value == null)
                return op1;

            var result = new FormulaCalcResult("ERROR");

            decimal number;
            if (op1.ValueToDecimal(out number))
                result.Value = number*op2;

            return result;
        }

        [FormulaOperator(FormulaOperator.Divide)]
        public static FormulaCalcResult CalcFormulaOperatorDivide(FormulaCalcResult op1, decimal op2,
            FormulaInterval addinterval)
        {
            if (op1.Value == null)
                return op1;

            // A fresh result is built, so op1 is never mutated by Divide.
            var result = new FormulaCalcResult("ERROR");

            decimal number;
            // op2 is never zero when reached through CalcResult, which calls operators only when
            // |addvalue| > 0.001. A direct call with 0 throws DivideByZeroException.
            if (op1.ValueToDecimal(out number))
                result.Value = number/op2;

            // The quotient is passed through the interval handler with a zero offset, so an
            // interval such as Number stores it again through ValueToInt. An "ERROR" result is not
            // a number and passes through as it is.
            return CalcFormulaInterval(addinterval, result, 0);
        }

        #endregion

        #region Formula language function

        [FormatFunction(FormatFunction.Day)]
        public static FormulaCalcResult CalcFormatFunctionDay(FormulaCalcResult value)
        {
            // The result starts as "ERROR" and keeps that value when neither conversion succeeds.
            var result = new FormulaCalcResult("ERROR");
            int number;
            // Integers are checked before dates and pass through unchanged, so 7 stays 7 even
            // though it is not a date.
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(false, out date))
                    result.Value = date.Day;
            }
            return result;
        }

        [FormatFunction(FormatFunction.DayOfWeek)]
        public static FormulaCalcResult CalcFormatFunctionDayOfWeek(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            DayOfWeek dayOfWeek;
            // A value that is already a day of week is kept as it is; only otherwise is a date's
            // DayOfWeek taken.
            if (value.ValueToDayOfWeek(out dayOfWeek))
                result.Value = dayOfWeek;
            else
            {
                DateTime date;
                if (value.ValueToDate(false, out date))
                    result.Value = date.DayOfWeek;
            }
            return result;
        }

        [FormatFunction(FormatFunction.Month)]
        public static FormulaCalcResult CalcFormatFunctionMonth(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(false, out date))
                    result.Value = date.Month;
            }
            return result;
        }

        [FormatFunction(FormatFunction.None)]
        public static FormulaCalcResult CalcFormatFunctionNone(FormulaCalcResult value)
        {
            // Returns the same object, so the format stage is a no-op when no function is chosen.
            return value;
        }

        [FormatFunction(FormatFunction.WeekOfYear)]
        public static FormulaCalcResult CalcFormatFunctionWeekOfYear(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(false, out date))
                {
                    // The week number follows the current thread culture's calendar, week rule and
                    // first day of week, so the same date can yield different week numbers under
                    // different cultures.
                    var calendar = CultureInfo.CurrentCulture.Calendar;
                    var calendarWeekRule = CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
                    var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    result.Value = calendar.GetWeekOfYear(date, calendarWeekRule, firstDayOfWeek);
                }
            }
            return result;
        }

        [FormatFunction(FormatFunction.Year)]
        public static FormulaCalcResult CalcFormatFunctionYear(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(false, out date))
                    result.Value = date.Year;
            }
            return result;
        }

        [FormatFunction(FormatFunction.Quarter)]
        public static FormulaCalcResult CalcFormatFunctionQuarter(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(false, out date))
                {
                    // Months map to quarters in blocks of three, so August gives 3 and November
                    // gives 4.
                    switch (date.Month)
                    {
                        case 1:
                        case 2:
                        case 3:
                            result.Value = 1;
                            break;
                        case 4:
                        case 5:
                        case 6:
                            result.Value = 2;
                            break;
                        case 7:
                        case 8:
                        case 9:
                            result.Value = 3;
                            break;
                        case 10:
                        case 11:
                        case 12:
                            result.Value = 4;
                            break;
                    }
                }
            }
            return result;
        }

        [FormatFunction(FormatFunction.Hour)]
        public static FormulaCalcResult CalcFormatFunctionHour(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                // Time-of-day handlers convert with true, like CalcFormulaIntervalMinutes, and the
                // day, month and year handlers use false.
                if (value.ValueToDate(true, out date))
                    result.Value = date.Hour;
            }
            return result;
        }

        [FormatFunction(FormatFunction.HalfHour)]
        public static FormulaCalcResult CalcFormatFunctionHalfHour(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(true, out date))
                {
                    var minutes = date.Minute;
                    // Minutes 0 to 29 give 1 and minutes 30 to 59 give 2.
                    result.Value = minutes < 30 ? 1 : 2;
                }
            }
            return result;
        }

        [FormatFunction(FormatFunction.QuarterHour)]
        public static FormulaCalcResult CalcFormatFunctionQuarterHour(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(true, out date))
                {
                    var minutes = date.Minute;
                    // Minute 14 gives 1, 15 gives 2, 44 gives 3 and 45 gives 4.
                    result.Value = minutes < 15 ? 1 : minutes < 30 ? 2 : minutes < 45 ? 3 : 4;
                }
            }
            return result;
        }

        [FormatFunction(FormatFunction.Minute)]
        public static FormulaCalcResult CalcFormatFunctionMinute(FormulaCalcResult value)
        {
            var result = new FormulaCalcResult("ERROR");
            int number;
            // An integer passes through unchecked, so 75 is returned as 75 even though no minute
            // has that value.
            if (value.ValueToInt(out number))
                result.Value = number;
            else
            {
                DateTime date;
                if (value.ValueToDate(true, out date))
                    result.Value = date.Minute;
            }
            return result;
        }

        #endregion

        #region Formula variable

        /// <summary>
        /// Only a string value with at least one option is expanded; anything else is wrapped as it
        /// is. formulaOptions must not be null because Count is read unconditionally.
        /// </summary>
        [FormulaVariable(FormulaVariable.None)]
        public static FormulaCalcResult CalcFormulaVariableNone(object value, PersonnelFunction personnelFunction,
            List<FormulaOption> formulaOptions, int personnelFunctionField)
        {
            // We handle a list of roles.
            if (value is string && formulaOptions.Count > 0)
            {
                return new FormulaCalcResult(ResolveOptions(value.ToString(), false, formulaOptions,
                    personnelFunctionField));
            }
            else
                return new FormulaCalcResult(value);
        }

        [FormulaVariable(FormulaVariable.Today)]
        public static FormulaCalcResult CalcFormulaVariableToday(object value, PersonnelFunction personnelFunction,
            List<FormulaOption> formulaOptions, int personnelFunctionField)
        {
            // Today carries the current date only, with the time of day at midnight.
            return new FormulaCalcResult(DateTime.Today);
        }

        /// <summary>
        /// Includes the time of day and is read fresh on every evaluation, so two calls can differ.
        /// </summary>
        [FormulaVariable(FormulaVariable.Now)]
        public static FormulaCalcResult CalcFormulaVariableNow(object value, PersonnelFunction personnelFunction,
            List<FormulaOption> formulaOptions, int personnelFunctionField)
        {
            return new FormulaCalcResult(DateTime.Now);
        }

        [FormulaVariable(FormulaVariable.PersonnelFunction)]
        public static FormulaCalcResult CalcFormulaVariablePersonnelFunction(object value,
            PersonnelFunction personnelFunction, List<FormulaOption> formulaOptions, int personnelFunctionField)
        {
            // The passed-in instance is replaced by what the factory returns, and only that
            // instance's Name and IsPersFunctionalGroup are used afterwards.
            personnelFunction = PersonnelFunctionFactory.GetOrCreatePersonnelFunction(personnelFunction);

            // The return inside this block makes the following unlabelled block act as the else
            // branch: without options a single field value is produced.
            if (formulaOptions.Count > 0)
            {
                return
                    new FormulaCalcResult(ResolveOptions(personnelFunction.Name, personnelFunction.IsPersFunctionalGroup,
                        formulaOptions, personnelFunctionField));
            }
            {
                return
                    new FormulaCalcResult(GetPersonnelFunctionValue(personnelFunction.Name,
                        personnelFunction.IsPersFunctionalGroup, personnelFunctionField));
            }
        }

        #endregion

        #endregion

        #region Public static methods

        /// <summary>
        /// FormulaCompareValueDb is the value handed to the variable stage.
        /// </summary>
        public static FormulaCalcResult CalcResult(Formula formula, PersonnelFunction personnelFunction)
        {
            return CalcResult(formula.FormulaVariable, formula.FormulaCompareValueDb, formula.FormulaOptions,
                formula.FormulaOperator, formula.FormulaValue, formula.FormulaInterval,
                formula.FormatFunction, formula.PersonnelFunctionField, personnelFunction);
        }

        public static FormulaCalcResult CalcResult(FormulaVariable variab, object value,
            List<FormulaOption> formulaOptions, FormulaOperator addop, decimal addvalue,
            FormulaInterval addinterval, FormatFunction func, int personnelFunctionField, PersonnelFunction personnelFunction)
        {
            // The stages run in a fixed order: variable, then operator, then format function.
            var result = CalcFormulaVariable(variab, value, personnelFunction, formulaOptions,
                personnelFunctionField);

            // With options the result may be a list of values, so it is returned before the
            // operator and format stages, which work on one value.
            if (formulaOptions.Count > 0)
                return result;

            // Amounts within 0.001 of zero skip the operator entirely, including its interval, so
            // 0.0005 leaves the value unchanged. This also keeps Divide from seeing 0.
            if (Math.Abs(addvalue) > 0.001M)
                result = CalcFormulaOperator(addop, result, addvalue, addinterval);

            // The format function always runs; with None it returns the value unchanged.
            result = CalcFormatFunction(func, result);
            return result;
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Arguments are passed by position, so their order here must match the handlers'
        /// signatures.
        /// </summary>
        private static FormulaCalcResult CalcFormulaInterval(FormulaInterval member, FormulaCalcResult op1, decimal op2)
        {
            return Calc<FormulaInterval, FormulaIntervalAttribute>(member, op1, op2);
        }

        private static FormulaCalcResult CalcFormulaOperator(FormulaOperator member, FormulaCalcResult op1, decimal op2,
            FormulaInterval addinterval)
        {
            // addinterval is passed as the fourth argument because operator handlers take it after
            // op2.
            return Calc<FormulaOperator, FormulaOperatorAttribute>(member, op1, op2, addinterval);
        }

        /// <summary>
        /// Public, unlike the other dispatch helpers, so the format stage can be applied on its
        /// own.
        /// </summary>
        public static FormulaCalcResult CalcFormatFunction(FormatFunction member, FormulaCalcResult value)
        {
            return Calc<FormatFunction, FormatFunctionAttribute>(member, value);
        }

        private static FormulaCalcResult CalcFormulaVariable(FormulaVariable member, object value,
            PersonnelFunction personnelFunction, List<FormulaOption> formulaOptions, int personnelFunctionField)
        {
            return Calc<FormulaVariable, FormulaVariableAttribute>(member, value, personnelFunction, formulaOptions,
                personnelFunctionField);
        }

        /// <summary>
        /// All public methods are scanned on every call, and the attribute's Member is compared by
        /// its ToString text. If two methods carry the same member, the first one GetMethods
        /// returns wins.
        /// </summary>
        private static FormulaCalcResult Calc<TEnum, TAttribute>(TEnum member, params object[] parameters)
            where TAttribute : FormulaAttributeBase
        {
            var methodInfo =
                typeof (FormulaCalcFunctions).GetMethods().FirstOrDefault(
                    item =>
                        item.GetCustomAttributes(typeof (TAttribute), false).Length > 0 &&
                        ((TAttribute) item.GetCustomAttributes(typeof (TAttribute), false)[0]).Member.ToString() ==
                        member.ToString());
            // An enum member with no tagged handler fails here, and the message names the enum
            // type and member.
            if (methodInfo == null)
            {
                throw new MissingMethodException(string.Format("No calc method found for {0} {1}",
                    typeof (TEnum).Name, member));
            }

            // Exceptions thrown inside a handler reach the caller wrapped in
            // TargetInvocationException by reflection.
            return (FormulaCalcResult) methodInfo.Invoke(null, parameters);
        }

        private static IEnumerable<object> GetValuesByOption(string value, FormulaOption option, int personnelFunctionField)
        {
            // The thread's security token supplies the InstallId that scopes every rights call
            // below.
            SecurityToken secToken = SecurityToken.FromThread();

            switch (option)
            {
                case FormulaOption.AddMembersOfPersonnelFunctionGroup:
                    // Here value is read as a role name. The role is used only if it exists,
                    // matches by exact name, is a personnel function group and passes
                    // Role.IsValid.
                    if (CallableFactory.Call<IRightsApiExtended>().RoleExist(secToken.InstallId, value))
                    {
                        // We are interested only in personnel function groups
                        var role = CallableFactory.Call<IRightsApiExtended>().GetAllRoles(secToken.InstallId)
                            .FirstOrDefault(r => r.Name == value);
                        if (role != null && role.IsPersFunctionalGroup && Role.IsValid(role))
                        {
                            var gets = CallableFactory.Call<IRightsApiExtended>().GetUserListOfRole(value, secToken.InstallId, false);
                            // Each user of the role is mapped to the requested field with
                            // isPersFunctionalGroup false, so members are looked up as
                            // individuals.
                            return new List<object>(from str in gets.Select(u => u.Username).ToList()
                                                    select GetPersonnelFunctionValue(str, false, personnelFunctionField));
                        }
                    }
                    // Any failed check yields an empty list, so the option adds nothing instead of
                    // failing.
                    return new List<object>();
                case FormulaOption.AddPersonnelFunctionGroupsOfMember:
                    // Here value is read as a user name, and roles are gathered recursively
                    // through GetRolesRecursive.
                    if (CallableFactory.Call<IRightsApiExtended>().UserExist(secToken.InstallId, value))
                    {
                        // We are interested only in personnel function groups
                        var gets = CallableFactory.Call<IRightsApiExtended>().GetRoleListOfUser(secToken.InstallId, value, null, false).GetRolesRecursive();
                        // Groups are looked up with isPersFunctionalGroup true, so unless the
                        // field is 5 they map to null and are then removed by ResolveOptions.
                        return new List<object>(from r in gets.Where(r => r.IsPersFunctionalGroup && Role.IsValid(r)).
                            Select(r => r.Name)
                                                select GetPersonnelFunctionValue(r, true, personnelFunctionField));
                    }
                    return new List<object>();
                default:
                    // Any other option throws, and through Calc the exception surfaces wrapped by
                    // reflection.
                    throw new ArgumentOutOfRangeException("option");
            }
        }
        #region Roles and options

        /// <summary>
        /// Collects the value's own field value plus every option's additions, then drops nulls and
        /// duplicates.
        /// </summary>
        private static object ResolveOptions(string value, bool isPersFunctionalGroup,
            IEnumerable<FormulaOption> options, int personnelFunctionField)
        {
            // The value itself always comes first, so a single surviving entry is returned as a
            // scalar, not a list.
            var pfNames = new List<object> { GetPersonnelFunctionValue(value, isPersFunctionalGroup, personnelFunctionField) };

            foreach (var option in options)
            {
                pfNames.AddRange(GetValuesByOption(value, option, personnelFunctionField));
            }

            // Remove potential duplicates (such as the person is the owner, and is in a role, list, etc.)
            pfNames = pfNames.Where(r => r != null).Distinct().ToList();

            // If every entry was null the list is empty and is returned as an empty list, not
            // null. Two or more entries are returned as a List<object>.
            if (pfNames.Count == 1)
                return pfNames[0];
            return pfNames;
        }

        /// <summary>
        /// Field 5 and null or empty names return the name unchanged. Groups return null for any
        /// other field. Otherwise the named record's field is read.
        /// </summary>
        public static string GetPersonnelFunctionValue(string name, bool isPersFunctionalGroup, int fid)
        {
            if (fid == 5 || string.IsNullOrEmpty(name))
                return name;

            if (isPersFunctionalGroup)
                return null;

            // The lookup uses object category 126 with the name as key; the cast throws if the
            // returned object is of another type.
            var tr =
                (StateTableReader) CallableFactory.Call<IRecordApi>().GetObjCatByObjCatId(126, name);

            // Reads field fid as a string, passing null for the adapter and the last argument.
            return tr.Value<string>((ChangeRangeAdapter)null, fid, null);
        }

        #endregion
        
        #endregion
    }
}
