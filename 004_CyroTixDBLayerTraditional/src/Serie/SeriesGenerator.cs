/*
 * Generates the occurrences of a recurring series as a sorted map from calculation date to a
 * start/end item, along with the week and calendar-week helpers that this needs. GetSeriesDates
 * runs a loop. In each round, a GetPlanDate variant for the interval type snaps the calculation
 * date to the rule and corrects it to a valid plan date through Series. SerieEndReached then
 * decides whether to stop, the pair is stored, and GetNextCalcDate steps ahead until the date
 * strictly advances. The date, the stored pairs, the remaining count, a skip flag and a budget of
 * dates past the view are passed by ref, so the helpers steer the loop. All week logic follows the
 * current culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using CyroTix.Vfm.Common.Types;

namespace CyroTix.DBLayer.Traditional.Serie
{
    /// <summary>
    /// Stateless class: every member works only on its arguments, the cached culture and the
    /// current day. The current day feeds the view end, the 50-year horizon and the search bound in
    /// GetXthDayInIntervall.
    /// </summary>
    [Guid("305D33FE-6294-4D78-A59B-D7B72C8EF781")]
    public static class SeriesGenerator
    {
        /// <summary>
        /// Read once, when the class is first used. Members that go through this field keep that
        /// culture's first day of week and calendar week rule even if the thread culture changes
        /// later.
        /// </summary>
        private static readonly CultureInfo CurrentCulture = CultureInfo.CurrentCulture;

        /// <summary>
        /// Returns the series occurrences keyed by calculation date. When baseDate is given, every
        /// date on or before it is dropped from the result. allowedDatesOutsideOfView is a budget
        /// of extra dates that may still be stored after a soft limit is hit (view end, unlimited
        /// view, 50 years ahead). It is decremented only for stored dates after baseDate. An
        /// unlimited view makes SerieEndReached report an end for every date, so with ViewInMonths
        /// 0 only this budget lets dates through.
        /// </summary>
        public static SortedDictionary<DateTime, DateSeriesItem> GetSeriesDates(
            DateSeriesDefinition dateSeriesDefinition, DateTime? baseDate, int allowedDatesOutsideOfView)
        {
            //Im Sortiable dict landen unsere berechneten Plantermine und PlanEndtermine, als Key sortiert nach Plantermin
            var dates = new SortedDictionary<DateTime, DateTime>();
            // nicht weiter machen, wenn Terminserie ungültig.
            if (!dateSeriesDefinition.ValidDateSerie) return ConvertToReturnList(dateSeriesDefinition, baseDate, dates);

            // Working copy of the day type. The daily, weekly and any-day monthly or yearly rules
            // overwrite it by ref, and the daily step in GetNextCalcDate then counts only valid
            // days of this type.
            var validType = dateSeriesDefinition.ValidDayType;

            // The view ends ViewInMonths months after today. A value of 0 means no view limit and
            // is marked with year 9999, which SerieEndReached treats as unlimited.
            var endView = DateTime.Today.AddMonths(dateSeriesDefinition.ViewInMonths);
            if (dateSeriesDefinition.ViewInMonths == 0)
                endView = new DateTime(9999, 1, 1);
            else
            {
                // Stretches the view end to the last day of its month. If the view ends on the
                // 10th, the next day is the 11th, not a 1st, so the code goes back to the 1st,
                // adds a month and subtracts a day, giving the month's last day. If it already
                // ends on the last day, the next day is a 1st and the end is kept.
                var lastDayDate = endView.AddDays(1);
                if (lastDayDate.Day != 1)
                {
                    lastDayDate = endView.AddDays(-endView.Day + 1);
                    lastDayDate = lastDayDate.AddMonths(1);
                    endView = lastDayDate.AddDays(-1);
                }
            }
            // Counts down once per stored date. SerieEndReached tests it only against zero, and
            // only when the end kind is Count.
            var leftCountDates = dateSeriesDefinition.SerieCount;
            var calcDate = dateSeriesDefinition.SerieStartDate;
            // False means the loop must not store this round's candidate: either it was rejected,
            // or a helper (weekly fixed days) already stored its dates itself. It is set back to
            // true after each skipped round.
            var addDatePair = true;
            //Das Datum beim berechnen wird PLANDATE genannt,wird dann iterativ erhöht
            var lastCalcDate = new DateTime(1, 1, 1);
            // Plan date of the current round: the calculation date after snapping to the rule and
            // moving to a valid day. It is the value stored beside the calculation date.
            DateTime planDate;
            // Left only through a false GetPlanDate, which returns at once, or through the break
            // once an end is reached and no budget is left.
            while (true)
            {
                //Ggf. Plandaten-Berechnung so korrigieren, daß es gültige Tage sind.
                if (!GetPlanDate(dateSeriesDefinition, endView, baseDate, ref calcDate, ref dates,
                    ref validType, ref leftCountDates, ref addDatePair, ref allowedDatesOutsideOfView, out planDate)) 
                    return ConvertToReturnList(dateSeriesDefinition, baseDate, dates);
                // weiter machen, wenn Planendedatum nicht kleiner als heute, Anzahl abzuarbeitender Termine nicht erschöpft, Enddatum nicht überschritten ist bzw. Ansichtsdatum nicht überschritten wird bzw. 50 J- nicht überschritten ist/sind
                if (SerieEndReached(calcDate, dateSeriesDefinition.SerieEndKindType, leftCountDates, dateSeriesDefinition.SerieEndDate,
                    endView, ref allowedDatesOutsideOfView))
                {
                    // Hard ends (count used up, until-date passed, year 9999) force the budget to
                    // 0 inside SerieEndReached. Soft ends leave it as it is, so with budget left
                    // the round goes on and the date is stored even though it lies past the view.
                    if (allowedDatesOutsideOfView == 0)
                        break;
                }
                // When false, nothing is stored and the flag is rearmed for the next round.
                if (addDatePair)
                {
                    //ggf nur bei Anzahl und der ist noch nicht erschöpft
                    if (!dates.ContainsKey(calcDate)) //prüfung wichtig bei fixen Datum 15 des Monats in der Serie 
                    {
                        // The key is the calculation date and the value is the corrected plan
                        // date. ConvertToReturnList later builds the item from the value, not from
                        // the key.
                        dates.Add(calcDate, planDate);
                        leftCountDates--; //wenn er in dates kommt-> runterzählen
                        // Only dates that will survive the baseDate filter use up the budget. With
                        // no baseDate every stored date counts; otherwise only those strictly
                        // after it count.
                        if (allowedDatesOutsideOfView > 0)
                        {
                            if (!baseDate.HasValue)
                                allowedDatesOutsideOfView--;
                            else if (DateTime.Compare(calcDate, baseDate.Value) > 0)
                                allowedDatesOutsideOfView--;
                        }
                    }
                }
                else addDatePair = true;
                //Berechnung des nächsten Start_Termines. Vorher sicherstellen, das man nicht wegen ACHTUNG mit dem RTermin rechnet.
                //Das geht, wenn man nur den PlanDatePunkt im Intervall weitersetzt. Oder an den nächsten Tag, wenn nicht gültiges Datum dann noch auf letzten gültigen korrigiert wird.
                if (!dateSeriesDefinition.PeriodicUpdateBasisPlanned)
                    calcDate = planDate;
                // j multiplies the interval until the step lands after lastCalcDate. A correction
                // that moves calcDate backwards can make a single step fall short. Example: daily
                // interval 1, with calcDate moved two days back from the last calculation date; j
                // = 1 and j = 2 reach at most that date, so j = 3 is taken.
                var j = 0;
                DateTime nextDate;
                do
                {
                    j++;
                    nextDate = GetNextCalcDate(calcDate, dateSeriesDefinition, (j * dateSeriesDefinition.Intervall), validType);
                } while (nextDate.Year != 9999 && DateTime.Compare(nextDate, lastCalcDate) <= 0);
                calcDate = nextDate;
                // Remembered so the next round's step search can enforce strict progress.
                lastCalcDate = calcDate;
            }

            return ConvertToReturnList(dateSeriesDefinition, baseDate, dates);
        }

        /// <summary>
        /// Builds the result from the stored pairs in key order, turning each plan date into an
        /// item with its period end.
        /// </summary>
        private static SortedDictionary<DateTime, DateSeriesItem> ConvertToReturnList(
            DateSeriesDefinition dateSeriesDefinition, DateTime? baseDate, SortedDictionary<DateTime, DateTime> dates)
        {
            var ret = new SortedDictionary<DateTime, DateSeriesItem>();
            foreach (var date in dates)
            {
                if (!baseDate.HasValue)
                {
                    var dateSeriesItem = CalcEnddate(dateSeriesDefinition, date.Value);
                    ret.Add(date.Key, dateSeriesItem);
                }
                else
                {
                    // With a baseDate, keys on or before it are skipped; only keys strictly after
                    // it reach the result.
                    if (DateTime.Compare(date.Key, baseDate.Value) <= 0) continue;
                    {
                        // The item's start is the plan date, not the key; its end comes from
                        // CalcEnddate.
                        var dateSeriesItem = CalcEnddate(dateSeriesDefinition, date.Value);
                        ret.Add(date.Key, dateSeriesItem);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Pairs a start with the last day of the calendar period it falls in, for the rule kinds
        /// that describe whole periods: a week (first day of week plus 6), a month or a year. Every
        /// other combination, including weekly rules with fixed days, gets a null end.
        /// </summary>
        public static DateSeriesItem CalcEnddate(DateSeriesDefinition dateSeriesDefinition, DateTime start)
        {
            switch (dateSeriesDefinition.IntervalType)
            {
                case IntervalTypes.Weekly:
                    // Example: with weeks starting on Monday, a Wednesday start ends on the
                    // following Sunday.
                    if (dateSeriesDefinition.WeeklyDayType == WeeklyDayTypes.NoFixDay)
                        return new DateSeriesItem(start, FirstDayOfWeek(start).AddDays(6));
                    break;
                case IntervalTypes.Monthly:
                    switch (dateSeriesDefinition.MonthlyDayType)
                    {
                        case MonthlyDayTypes.CalendarWeek:
                            return new DateSeriesItem(start, FirstDayOfWeek(start).AddDays(6));
                        case MonthlyDayTypes.CalendarMonth:
                            // The end is the first of the start's month plus one month minus one
                            // day. A start on the 14th of a 30-day month ends on the 30th; in
                            // February of a leap year it ends on the 29th.
                            return new DateSeriesItem(start, new DateTime(start.Year, start.Month, 1).AddMonths(1).AddDays(-1));
                    }
                    break;
                // Yearly rules may describe a week, a month or the whole year. The fixed-date and
                // x-th day rules fall through to a null end.
                case IntervalTypes.Yearly:
                    switch (dateSeriesDefinition.YearlyDayType)
                    {
                        case YearlyDayTypes.CalendarWeek:
                            return new DateSeriesItem(start, FirstDayOfWeek(start).AddDays(6));
                        case YearlyDayTypes.CalendarMonth:
                            return new DateSeriesItem(start, new DateTime(start.Year, start.Month, 1).AddMonths(1).AddDays(-1));
                        case YearlyDayTypes.CalendarYear:
                            // Last day of the start's year, whatever day the start falls on.
                            return new DateSeriesItem(start, new DateTime(start.Year, 1, 1).AddYears(1).AddDays(-1));
                    }
                    break;
            }

            return new DateSeriesItem(start, null);
        }

        /// <summary>
        /// Routes by interval type. Each variant may move calcDate, set planDate, and change
        /// validType and addDatePair; the weekly one may also write into dates, the count and the
        /// budget directly. A false return tells GetSeriesDates to stop and return what it has.
        /// </summary>
        private static bool GetPlanDate(DateSeriesDefinition dateSeriesDefinition, DateTime endView, DateTime? baseDate, ref DateTime calcDate,
            ref SortedDictionary<DateTime, DateTime> dates, ref ValidDayTypes validType, ref int leftCountDates, ref bool addDatePair, ref int allowedDatesOutsideOfView, out DateTime planDate)
        {
            // Default for interval types that none of the cases handle: the plan date equals the
            // calculation date and the round goes on.
            planDate = calcDate;
            switch (dateSeriesDefinition.IntervalType)
            {
                case IntervalTypes.Dayly:
                    return GetPlanDateDaily(dateSeriesDefinition, dates, ref calcDate, ref validType, ref addDatePair, out planDate);
                case IntervalTypes.Weekly:
                    return GetPlanDateWeekly(dateSeriesDefinition, endView, baseDate, ref dates, ref calcDate, ref validType, ref addDatePair, ref leftCountDates, ref allowedDatesOutsideOfView, out planDate);
                case IntervalTypes.Monthly:
                    return GetPlanDateMonthly(dateSeriesDefinition, dates, leftCountDates, endView, ref calcDate, ref validType, ref addDatePair, out planDate);
                case IntervalTypes.Yearly:
                    return GetPlanDateYearly(dateSeriesDefinition, dates, leftCountDates, endView, ref calcDate, ref validType, ref addDatePair, out planDate);
            }
            return true;
        }

        /// <summary>
        /// For a rule without a fixed day, the candidate is checked and corrected only when a day
        /// type is set. For a fixed working-day or free-day rule, the dates move forward to the
        /// next such day and calcDate follows, so later steps count from the found day. This
        /// variant never ends the series.
        /// </summary>
        private static bool GetPlanDateDaily(DateSeriesDefinition dateSeriesDefinition, SortedDictionary<DateTime, DateTime> dates, ref DateTime calcDate, ref ValidDayTypes validType, ref bool addDatePair, out DateTime planDate)
        {
            planDate = calcDate;
            if (dateSeriesDefinition.DaylyDayType == DaylyDayTypes.NoFixDay)
            {
                if (dateSeriesDefinition.ValidDayType != ValidDayTypes.Ignore)
                {
                    // Drops candidates that are not after the last stored key, or, while nothing
                    // is stored yet, candidates before the series start. This stops a correction
                    // from producing an earlier or repeated date.
                    if (DateBeforeLastDate(calcDate, dates, dateSeriesDefinition.SerieStartDate))
                        addDatePair = false;
                    else if (!Series.IsValidDate(calcDate, validType, dateSeriesDefinition.Calendar))
                    {
                        // BeforeIgnore drops an invalid day. Any other correction type lets
                        // Series.GetValidDate replace planDate, while calcDate keeps the raw day.
                        if (dateSeriesDefinition.ValidDayCorrType == ValidDayCorrTypes.BeforeIgnore)
                            addDatePair = false;
                        else
                            Series.GetValidDate(planDate, ref planDate, validType, dateSeriesDefinition.ValidDayCorrType,
                                dateSeriesDefinition.Calendar);
                    }
                }
            }
            else
            {
                // The rule's own day type replaces validType for the rest of the run because it is
                // passed by ref, so GetNextCalcDateDaily then steps over days of that type only.
                // Anything other than WorkingDay maps to FreeDay.
                validType =
                    (ValidDayTypes)(dateSeriesDefinition.DaylyDayType == DaylyDayTypes.WorkingDay ? ValidDayTypes.WorkDay : ValidDayTypes.FreeDay);
                // Walks forward one day at a time and ends only once the calendar yields a valid
                // day of the chosen type.
                while (!Series.IsValidDate(planDate, validType, dateSeriesDefinition.Calendar))
                    planDate = planDate.AddDays(1);
                calcDate = planDate;
            }

            return true;
        }

        /// <summary>
        /// Handles three rules: fixed weekdays, the x-th working or free day of the week, and whole
        /// weeks. The fixed-weekday branch stores every selected day of the week itself and then
        /// leaves addDatePair false, so GetSeriesDates only steps ahead.
        /// </summary>
        private static bool GetPlanDateWeekly(DateSeriesDefinition dateSeriesDefinition, DateTime endView, DateTime? baseDate,
            ref SortedDictionary<DateTime, DateTime> dates, ref DateTime calcDate, ref ValidDayTypes validType, ref bool addDatePair, ref int leftCountDates, ref int allowedDatesOutsideOfView, out DateTime planDate)
        {
            planDate = calcDate;

            switch (dateSeriesDefinition.WeeklyDayType)
            {
                // Starts from the first day of calcDate's week. If that week start lies before the
                // series start, further weeks are scanned until a valid day is found or a hard end
                // is reached.
                case WeeklyDayTypes.FixCalculation:
                    var bDateFound = false;
                    calcDate = FirstDayOfWeek(calcDate);
                    var incrementCalcDate = false;
                    if (DateTime.Compare(calcDate, dateSeriesDefinition.SerieStartDate) < 0)
                        incrementCalcDate = true;
                    do
                    {
                        // Checks each of the seven days in turn. Candidates are only days flagged
                        // in the definition that lie after the last stored key (or not before the
                        // start while nothing is stored), so days before the series start in the
                        // first week are passed over.
                        for (var i = 0; i < 7; i++)
                        {
                            if (WeekDaySet(calcDate, dateSeriesDefinition) && !DateBeforeLastDate(calcDate, dates, dateSeriesDefinition.SerieStartDate))
                            {
                                //Prüfung auf korrektes Planungsdatum
                                if (Series.GetValidDate(calcDate, ref planDate, dateSeriesDefinition.ValidDayType, dateSeriesDefinition.ValidDayCorrType, dateSeriesDefinition.Calendar))
                                {
                                    // A valid plan day exists for this weekday. The end test runs
                                    // per day, so a count or until-date can stop the series in
                                    // mid-week by returning false, which ends the whole run.
                                    addDatePair = true; //es gibt einen Plantermin
                                    if (SerieEndReached(calcDate, dateSeriesDefinition.SerieEndKindType, leftCountDates, dateSeriesDefinition.SerieEndDate, endView, ref allowedDatesOutsideOfView))
                                    {
                                        if (allowedDatesOutsideOfView == 0)
                                            return false;
                                    }
                                    // A day was found, so scanning does not continue into further
                                    // weeks.
                                    incrementCalcDate = false;
                                    // Checks against the stored plan dates (the values), not the
                                    // keys. A new day is stored, counted and charged to the budget
                                    // in the same way as in GetSeriesDates.
                                    if (!dates.ContainsValue(calcDate))
                                    {
                                        dates.Add(calcDate, planDate);
                                        leftCountDates--; //wenn er in dates kommt-> runterzählen
                                        if (allowedDatesOutsideOfView > 0)
                                        {
                                            if (!baseDate.HasValue)
                                                allowedDatesOutsideOfView--;
                                            else if (DateTime.Compare(calcDate, baseDate.Value) > 0)
                                                allowedDatesOutsideOfView--;
                                        }
                                        // Records that the last planDate belongs to a stored day,
                                        // which allows the nearest-pattern realignment below to
                                        // run.
                                        bDateFound = true;//wir noch werktagbezogen gebraucht
                                    }
                                }
                                else if (DateTime.Compare(calcDate, dateSeriesDefinition.SerieStartDate) >= 0)
                                    incrementCalcDate = false;

                            }
                            //dann werden bezogen auf den PlanTermin die richtig Startwerte für die nächste Nächste serie berechnet
                            calcDate = calcDate.AddDays(1);
                        }
                        // After a week with nothing found before the series start, calcDate
                        // already points at the next week's first day. The end test bounds this
                        // scan and returns false when a hard end is reached.
                        if (incrementCalcDate)
                        {
                            if (SerieEndReached(calcDate, dateSeriesDefinition.SerieEndKindType, leftCountDates, dateSeriesDefinition.SerieEndDate, endView, ref allowedDatesOutsideOfView))
                                if (allowedDatesOutsideOfView == 0) return false;
                        }
                    } while (incrementCalcDate);

                    // If days were stored and the basis is not planned, calcDate becomes the
                    // pattern day nearest to the last plan date. Otherwise it goes back seven days
                    // to the scanned week's start, from which GetNextCalcDate adds the interval.
                    if (bDateFound && !dateSeriesDefinition.PeriodicUpdateBasisPlanned)
                    {
                        calcDate = BaseCalcDateUpdateBasisNotPlanned(planDate, calcDate, dateSeriesDefinition, false);
                    }
                    else
                        calcDate = calcDate.AddDays(-7);

                    // Everything in this week is already stored, so GetSeriesDates must not store
                    // the pair again.
                    addDatePair = false;
                    break;
                case WeeklyDayTypes.WeekdayCalculation:
                    // WeeklyWorkingDay chooses working or free days, and the choice persists
                    // through ref. GetXthDayInIntervall then finds the x-th such day in calcDate's
                    // week.
                    validType =
                        (ValidDayTypes)(dateSeriesDefinition.WeeklyWorkingDay ? ValidDayTypes.WorkDay : ValidDayTypes.FreeDay);
                    return GetXthDayInIntervall(ref planDate, ref calcDate, IntervalTypes.Weekly, ref addDatePair,
                        dateSeriesDefinition, leftCountDates, endView, ref validType);
                case WeeklyDayTypes.NoFixDay:
                    // Whole-week rule: both dates become the week's first day, and CalcEnddate
                    // adds the week's end later.
                    calcDate = FirstDayOfWeek(calcDate);
                    planDate = calcDate;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Handles a fixed day number, the x-th working, free or named weekday of the month, a
        /// calendar week of the month, and the whole month. Invalid fixed day numbers throw. A
        /// calendar week that ends before the series start moves the calculation to the next month
        /// by recursion.
        /// </summary>
        private static bool GetPlanDateMonthly(DateSeriesDefinition dateSeriesDefinition, SortedDictionary<DateTime, DateTime> dates, int leftCountDates, DateTime endView, ref DateTime calcDate, ref ValidDayTypes validType, ref bool addDatePair, out DateTime planDate)
        {
            planDate = calcDate;

            switch (dateSeriesDefinition.MonthlyDayType)
            {
                case MonthlyDayTypes.FixCalculation:
                    if (dateSeriesDefinition.MonthlyFixDay)
                    {
                        // Day numbers outside 1 to 31 cannot be placed in any month, so they throw
                        // before anything is computed.
                        if (dateSeriesDefinition.MonthlyFixDayNumber < 1 ||
                            dateSeriesDefinition.MonthlyFixDayNumber > 31)
                            throw new Exception("Invalid Day in Month!");

                        // Only in the first round does calcDate equal the series start. If the
                        // start lies after the fixed day in its month, the first occurrence falls
                        // in the next month. Example: a start on the 20th with fixed day 15 gives
                        // the 15th of the following month.
                        if (calcDate == dateSeriesDefinition.SerieStartDate)
                            if (calcDate.Day > dateSeriesDefinition.MonthlyFixDayNumber)
                                calcDate = calcDate.AddMonths(1);

                        //da wir von einem Monatsersten aus gerechnet haben, muessen wir uns jetzt den naechsten
                        //passenden Tag suchen: entweder den ersten im Monat(immer gültig) fall dates.Count 0,
                        //oder, wenn dates schon eingetragen wurde den Tag im Datum sonst immer
                        if (!GetDayInMonth(calcDate, ref calcDate, 
                            (dateSeriesDefinition.PeriodicUpdateBasisPlanned || dates.Count == 0) ? dateSeriesDefinition.MonthlyFixDayNumber : calcDate.Day))
                        {
                             // The requested day does not exist in this month and calcDate is not
                             // the month's last day, so the round is skipped. The target day is
                             // the fixed number on a planned basis or before the first stored
                             // date; otherwise it is calcDate's own day. If a valid plan date
                             // exists, calcDate is still realigned to the nearest pattern day.
                             addDatePair = false;

                            if (Series.GetValidDate(calcDate,ref planDate, dateSeriesDefinition.ValidDayType, dateSeriesDefinition.ValidDayCorrType, dateSeriesDefinition.Calendar))
                                calcDate = BaseCalcDateUpdateBasisNotPlanned(planDate,calcDate, dateSeriesDefinition, false);
                        }
                        // Normal path: the plan date is corrected through Series.GetValidDate, and
                        // a failed correction skips the round. Without a planned basis, calcDate
                        // is realigned to the fixed day nearest the plan date, and that value is
                        // what GetSeriesDates stores as the key.
                        if (addDatePair)
                        {
                            if (Series.GetValidDate(calcDate, ref planDate, dateSeriesDefinition.ValidDayType, dateSeriesDefinition.ValidDayCorrType,
                              dateSeriesDefinition.Calendar))
                            {
                                if(!dateSeriesDefinition.PeriodicUpdateBasisPlanned )
                                    calcDate = BaseCalcDateUpdateBasisNotPlanned(planDate, calcDate, dateSeriesDefinition, false);
                            }
                            else
                                addDatePair = false;
                        }
                    }
                    else
                    {
                        //Tagart einstellen
                        validType = dateSeriesDefinition.ValidDayType;
                        // validType starts from the definition's day type and becomes WorkDay or
                        // FreeDay for the any-working-day and any-free-day rules. For named
                        // weekdays it stays as defined and is used later to correct the found day.
                        switch (dateSeriesDefinition.MonthlyAnyDayType)
                        {
                            case AnyDayTypes.AnyWorkDay:
                                validType = ValidDayTypes.WorkDay;
                                break;
                            case AnyDayTypes.AnyFreeDay:
                                validType = ValidDayTypes.FreeDay;
                                break;
                        }

                        // Finds the x-th matching day of calcDate's month. When the day is kept
                        // and the basis is not planned, calcDate is realigned. The count and view
                        // are passed on so the end test inside that search uses them.
                        var ret = GetXthDayInIntervall(ref planDate, ref calcDate, IntervalTypes.Monthly, ref addDatePair, dateSeriesDefinition, leftCountDates, endView, ref validType);
                        if (!(addDatePair && !dateSeriesDefinition.PeriodicUpdateBasisPlanned))
                            return ret;
                        calcDate = BaseCalcDateUpdateBasisNotPlanned(planDate, calcDate, dateSeriesDefinition, leftCountDates, endView, false);

                        return ret;
                    }
                    break;
                case MonthlyDayTypes.CalendarWeek:
                    // First day of calcDate's month. The week positions below are derived from it
                    // and from the first of the following month.
                    var backupCalcDate2 = calcDate.AddDays(-calcDate.Day + 1);
                    // Which week counts as a month's first or last depends on the culture's
                    // calendar week rule.
                    switch (CurrentCulture.DateTimeFormat.CalendarWeekRule)
                    {
                        // Last is the week holding the next month's 1st, or the week before it
                        // when that 1st itself starts a week. NextToLast is one week earlier. Any
                        // other number takes the week containing this month's 1st.
                        case CalendarWeekRule.FirstDay:
                            if (dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.NextToLast ||
                                dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.Last)
                            {
                                var nextMonthDate = backupCalcDate2.AddMonths(1);
                                var firstDayInWeek = FirstDayOfWeek(nextMonthDate);
                                var firstWeekMonth = firstDayInWeek.Month == nextMonthDate.Month ? firstDayInWeek.AddDays(-7) : firstDayInWeek;
                                calcDate = dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.Last ? firstWeekMonth : firstWeekMonth.AddDays(-7);
                            }
                            else
                                calcDate = FirstDayOfWeek(backupCalcDate2);
                            break;

                        // A week belongs to the month that holds its fourth day. For Last: if the
                        // week containing the next month's 1st has its fourth day in that next
                        // month, this month's last week starts seven days earlier; otherwise that
                        // straddling week is the last one.
                        case CalendarWeekRule.FirstFourDayWeek:
                            if (dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.NextToLast ||
                                dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.Last)
                            {
                                var nextMonthDate = backupCalcDate2.AddMonths(1);
                                var firstDayInWeek = FirstDayOfWeek(nextMonthDate);
                                var testDate = firstDayInWeek.AddDays(3);
                                var firstWeekMonth = testDate.Month == nextMonthDate.Month ? firstDayInWeek.AddDays(-7) : firstDayInWeek;
                                calcDate = dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.Last ? firstWeekMonth : firstWeekMonth.AddDays(-7);
                            }
                            else
                            {
                                // The first week is the week containing the 1st when its fourth
                                // day is in this month, otherwise the following week. Example: if
                                // the 1st is the week's sixth day, the fourth day lies in the
                                // previous month, so the first week starts on the 3rd. The week
                                // number then adds whole weeks by its integer value minus one.
                                var firstDayInWeek = FirstDayOfWeek(backupCalcDate2);
                                var testDate = firstDayInWeek.AddDays(3);
                                var firstWeekMonth = testDate.Month == calcDate.Month ? firstDayInWeek : firstDayInWeek.AddDays(7);
                                calcDate = firstWeekMonth.AddDays(7 * ((int)dateSeriesDefinition.MonthlyCalenderWeekNumber - 1));
                            }
                            break;
                        // Only full weeks count, so the last week starts seven days before the
                        // week that holds the next month's 1st, and NextToLast starts seven days
                        // before that.
                        case CalendarWeekRule.FirstFullWeek:
                            //capture monthly calendar week
                            if (dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.NextToLast ||
                                               dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.Last)
                            {
                                var nextMonthDate = backupCalcDate2.AddMonths(1);
                                var firstDayInWeek = FirstDayOfWeek(nextMonthDate);
                                var firstWeekMonth = firstDayInWeek.AddDays(-7);
                                calcDate = dateSeriesDefinition.MonthlyCalenderWeekNumber == DayNumberTypes.Last ? firstWeekMonth : firstWeekMonth.AddDays(-7);
                            }
                            else
                            {
                                // The first full week is the week containing the 1st only if its
                                // seventh day is still in this month, which happens only when the
                                // 1st starts a week; otherwise it is the following week.
                                var firstDayInWeek = FirstDayOfWeek(backupCalcDate2);
                                var testDate = firstDayInWeek.AddDays(6);
                                var firstWeekMonth = testDate.Month == calcDate.Month ? firstDayInWeek : firstDayInWeek.AddDays(7);
                                calcDate = firstWeekMonth.AddDays(7 * ((int)dateSeriesDefinition.MonthlyCalenderWeekNumber - 1));
                            }
                            break;
                    }
                    // If the chosen week ends before the series start, the whole calculation
                    // restarts from the first of the next month through recursion, whose result is
                    // returned directly.
                    while (DateTime.Compare(calcDate.AddDays(6), dateSeriesDefinition.SerieStartDate) < 0)
                    {
                        calcDate = backupCalcDate2.AddMonths(1);
                        return GetPlanDateMonthly(dateSeriesDefinition, dates,leftCountDates,endView, ref calcDate, ref validType, ref addDatePair, out planDate);
                    }
                    planDate = calcDate;
                    break;
                // Whole-month rule: both dates become the first of the month, and CalcEnddate
                // supplies the month's end.
                case MonthlyDayTypes.CalendarMonth:
                    calcDate = calcDate.AddDays(-calcDate.Day + 1);
                    planDate = calcDate;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Handles a fixed day and month, the x-th matching day within a configured month, a
        /// calendar week, a calendar month and the whole year. The week and month variants throw on
        /// numbers outside their ranges.
        /// </summary>
        private static bool GetPlanDateYearly(DateSeriesDefinition dateSeriesDefinition, SortedDictionary<DateTime, DateTime> dates, int leftCountDates, DateTime endView, ref DateTime calcDate, ref ValidDayTypes validType, ref bool addDatePair, out DateTime planDate)
        {
            planDate = calcDate;
            // Kept so that a fixed date which does not exist can fall back to the incoming
            // calculation date.
            var backupCalcDate = calcDate;
            switch (dateSeriesDefinition.YearlyDayType)
            {
                case YearlyDayTypes.FixCalculation:
                    if (dateSeriesDefinition.YearlyAnyDayFixDate)
                    {
                        // Moves to the fixed month and day in calcDate's year, adding years until
                        // the result is not before the series start. A day beyond the month's
                        // length rolls into the next month; for example, day 30 in February lands
                        // in March.
                        do
                        {
                            calcDate = calcDate.AddMonths(-calcDate.Month + (int)dateSeriesDefinition.YearlyAnyDayFixMonth);
                            calcDate = calcDate.AddDays(-calcDate.Day + dateSeriesDefinition.YearlyAnyDayFixDay);
                            if (DateTime.Compare(calcDate, dateSeriesDefinition.SerieStartDate) >= 0) break;
                            calcDate = calcDate.AddYears(1);
                        } while (true);

                        // The fixed day did not survive because it rolled over, so calcDate
                        // returns to the incoming value, which planDate still holds as well.
                        if (calcDate.Month != (int)dateSeriesDefinition.YearlyAnyDayFixMonth ||
                            calcDate.Day != dateSeriesDefinition.YearlyAnyDayFixDay)
                            calcDate = backupCalcDate;
                        else
                        {
                            // Without a planned basis, calcDate becomes the fixed date nearest to
                            // planDate before the plan date is corrected. A failed correction
                            // skips the round.
                            if (addDatePair && !dateSeriesDefinition.PeriodicUpdateBasisPlanned)
                                calcDate = BaseCalcDateUpdateBasisNotPlanned(planDate, calcDate, dateSeriesDefinition, false);
                            if (!Series.GetValidDate(calcDate, ref planDate, dateSeriesDefinition.ValidDayType, dateSeriesDefinition.ValidDayCorrType, dateSeriesDefinition.Calendar))
                                addDatePair = false;
                        }
                    }
                    else
                    {
                        //Tagart einstellen
                        validType = dateSeriesDefinition.ValidDayType;
                        // Same day-type selection as in the monthly any-day branch.
                        switch (dateSeriesDefinition.YearlySpecialDayType)
                        {
                            case AnyDayTypes.AnyWorkDay:
                                validType = ValidDayTypes.WorkDay;
                                break;
                            case AnyDayTypes.AnyFreeDay:
                                validType = ValidDayTypes.FreeDay;
                                break;
                        }

                        // Same flow as the monthly any-day branch, except that
                        // GetXthDayInIntervall takes the month from YearlySpecialDayFixMonth.
                        var ret = GetXthDayInIntervall(ref planDate, ref calcDate, IntervalTypes.Yearly, ref addDatePair,
                            dateSeriesDefinition, leftCountDates, endView, ref validType);
                        if (!(addDatePair && !dateSeriesDefinition.PeriodicUpdateBasisPlanned))
                            return ret;
                        calcDate = BaseCalcDateUpdateBasisNotPlanned(planDate, calcDate, dateSeriesDefinition, leftCountDates, endView, false);
                        return ret;
                    }
                    break;
                case YearlyDayTypes.CalendarWeek:
                    // Week numbers above 52 are rejected, so a 53rd week cannot be chosen.
                    if (dateSeriesDefinition.YearlyCalendarWeekNumber > 52 ||
                        dateSeriesDefinition.YearlyCalendarWeekNumber < 1)
                        throw new Exception("Invalid calendarweek!");
                    // In the series' first year, a week number that has already passed moves the
                    // first occurrence into the next year. In later rounds, planDate's year is
                    // used as it is.
                    var check = (planDate.Year == dateSeriesDefinition.SerieStartDate.Year) &&
                                (CurrentCulture.Calendar.GetWeekOfYear(planDate,
                                    CurrentCulture.DateTimeFormat.CalendarWeekRule,
                                    CurrentCulture.DateTimeFormat.FirstDayOfWeek) >
                                 dateSeriesDefinition.YearlyCalendarWeekNumber);
                    if (check)
                    {
                        planDate = planDate.AddYears(1);
                        calcDate = planDate;
                    }
                    // GetStartDayOfKw places the week within planDate's year according to the
                    // culture's rules.
                    planDate = GetStartDayOfKw(planDate.Year, dateSeriesDefinition.YearlyCalendarWeekNumber);
                    calcDate = planDate;
                    break;
                case YearlyDayTypes.CalendarMonth:
                    // Month values outside 1 to 12 throw before a date is built.
                    if ((int)dateSeriesDefinition.YearlyCalendarMonthMonth > 12 ||
                        (int)dateSeriesDefinition.YearlyCalendarMonthMonth < 1)
                        throw new Exception("Invalid Month!");
                    // In the start year, a month that has already passed pushes the occurrence to
                    // the next year. The date is then the first of the configured month.
                    check = ((planDate.Year == dateSeriesDefinition.SerieStartDate.Year)
                             && (planDate.Month > (int)dateSeriesDefinition.YearlyCalendarMonthMonth));
                    if (check)
                        planDate = planDate.AddYears(1);
                    planDate = new DateTime(planDate.Year, (int)dateSeriesDefinition.YearlyCalendarMonthMonth, 1);
                    calcDate = planDate;
                    break;
                case YearlyDayTypes.CalendarYear:
                    // Whole-year rule: January 1 of planDate's year; CalcEnddate adds the year's
                    // last day.
                    planDate = new DateTime(planDate.Year, 1, 1);
                    calcDate = planDate;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Adds intervall periods of the series' interval type to calcDate. Instead of going past
        /// the representable range, each helper returns the year 9999 sentinel. Unknown interval
        /// types return calcDate unchanged.
        /// </summary>
        public static DateTime GetNextCalcDate(DateTime calcDate, DateSeriesDefinition dateSeriesDefinition, int intervall, ValidDayTypes validType)
        {
            var retDate = calcDate;

            switch (dateSeriesDefinition.IntervalType)
            {
                case IntervalTypes.Dayly:
                    GetNextCalcDateDaily(ref retDate, dateSeriesDefinition, intervall, validType);
                    break;
                case IntervalTypes.Weekly:
                    GetNextCalcDateWeekly(ref retDate, dateSeriesDefinition, intervall);
                    break;
                case IntervalTypes.Monthly:
                    GetNextCalcDateMonthly(ref retDate, intervall);
                    break;
                case IntervalTypes.Yearly:
                    GetNextCalcDateYearly(ref retDate, intervall);
                    break;
            }

            return retDate;
        }

        private static void GetNextCalcDateDaily(ref DateTime calcDate, DateSeriesDefinition dateSeriesDefinition, int intervall, ValidDayTypes validType)
        {
            // Rough year estimate at 360 days per year; beyond year 9000 the sentinel is returned.
            // Example: 720 days from year 8999 estimates year 9001, so the sentinel is returned.
            if (calcDate.Year + (intervall / 360) > 9000)
            {
                calcDate = new DateTime(9999, 1, 1);
                return;
            }

            // Without a fixed day type, the interval counts calendar days.
            if (dateSeriesDefinition.DaylyDayType == DaylyDayTypes.NoFixDay)
                calcDate = calcDate.AddDays(intervall);
            else
            {
                // With a working-day or free-day rule, each step counts only days valid for
                // validType. Example: interval 2 from a Friday, with Saturday and Sunday not
                // valid, ends on Tuesday.
                var i = intervall;
                while (i > 0)
                {
                    calcDate = calcDate.AddDays(1);
                    if (Series.IsValidDate(calcDate, validType, dateSeriesDefinition.Calendar))
                        i--;
                }
            }
        }

        private static void GetNextCalcDateWeekly(ref DateTime calcDate, DateSeriesDefinition dateSeriesDefinition, int intervall)
        {
            // Estimates years at 52 weeks each for the range check.
            if ((calcDate.Year + (intervall / 52)) > 9999)
            {
                calcDate = new DateTime(9999, 1, 1);
                return;
            }

            // For the x-th day rule the step starts from the week's first day, because the found
            // day can be anywhere in the week and GetXthDayInIntervall searches from the week
            // start again.
            if (dateSeriesDefinition.WeeklyDayType == WeeklyDayTypes.WeekdayCalculation)
                calcDate = FirstDayOfWeek(calcDate);
            calcDate = calcDate.AddDays(7 * intervall);
        }

        private static void GetNextCalcDateMonthly(ref DateTime calcDate, int intervall)
        {
            // Estimates years at 12 months each for the range check.
            if ((calcDate.Year + (intervall / 12)) > 9999)
            {
                calcDate = new DateTime(9999, 1, 1);
                return;
            }

            calcDate = calcDate.AddMonths(intervall);
        }

        private static void GetNextCalcDateYearly(ref DateTime calcDate, int intervall)
        {
            // The year is compared directly with the range limit before the years are added.
            if ((calcDate.Year + intervall) > 9999)
            {
                calcDate = new DateTime(9999, 1, 1);
                return;
            }

            calcDate = calcDate.AddYears(intervall);
        }

        /// <summary>
        /// Finds the x-th (or x-th from last) day of a week, a month, or a configured month of the
        /// year, counting either days valid for validType or days of one weekday. planDate and
        /// calcDate end on the found day. addDatePair becomes false when nothing is found or the
        /// correction fails. Returns false only when the found day keeps falling before the series
        /// start and a bound is hit: 50 years ahead with calcInAnyCase, otherwise a hard series
        /// end.
        /// </summary>
        private static bool GetXthDayInIntervall(ref DateTime planDate, ref DateTime calcDate, IntervalTypes intervalType, ref bool addDatePair, DateSeriesDefinition dateSeriesDefinition, int leftCountDates, DateTime endView, ref ValidDayTypes validType, bool calcInAnyCase = false)
        {
            //ANLAUFNULL
            switch (intervalType)
            {
                // Moves to the interval start: the week start, the first of the month, or the
                // first day of YearlySpecialDayFixMonth in planDate's year.
                case IntervalTypes.Weekly:
                    planDate = FirstDayOfWeek(planDate);
                    break;
                case IntervalTypes.Monthly:
                    planDate = planDate.AddDays(-planDate.Day + 1);
                    break;
                case IntervalTypes.Yearly:
                    planDate = planDate.AddMonths(-planDate.Month + (int)dateSeriesDefinition.YearlySpecialDayFixMonth);
                    planDate = planDate.AddDays(-planDate.Day + 1);
                    break;
            }

            // Weekly rules and the any-working-day or any-free-day rules count valid days. The
            // other monthly and yearly day types count occurrences of the weekday they name.
            var foundDate = false;
            var isAnyDayEmpty = false;
            var dayType = AnyDayTypes.AnyWorkDay;
            if (intervalType == IntervalTypes.Weekly)
                isAnyDayEmpty = true;
            else
            {
                dayType = intervalType == IntervalTypes.Monthly ? dateSeriesDefinition.MonthlyAnyDayType : dateSeriesDefinition.YearlySpecialDayType;
                if (dayType == AnyDayTypes.AnyWorkDay ||
                    dayType == AnyDayTypes.AnyFreeDay)
                    isAnyDayEmpty = true;
            }
            // One pass per interval. It repeats only when the found day lies before the series
            // start.
            do
            {
                var endIntervalDate = DateTime.Today;
                var startNumber = 0;
                var fromLastCounter = false;
                // calcDate keeps this pass's interval start, which the hard-end test below uses.
                calcDate = planDate;
                switch (intervalType)
                {
                    // DayNumberTypeToInt gives a positive position, or -1 or -2 for last and
                    // next-to-last; a result of zero or less selects counting from the end.
                    case IntervalTypes.Weekly:
                        endIntervalDate = planDate.AddDays(6);
                        startNumber = DayNumberTypeToInt(dateSeriesDefinition.WeeklyWorkingOffDayNumber);

                        if (startNumber <= 0) fromLastCounter = true;
                        break;

                    // Monthly and yearly positions are made zero-based, and the end of the month
                    // bounds the forward count.
                    case IntervalTypes.Monthly:
                        var nextMonth = planDate.AddMonths(1);
                        endIntervalDate = nextMonth.AddDays(-1);
                        startNumber = DayNumberTypeToInt(dateSeriesDefinition.MonthlyAnyDayNumber) - 1;
                        if (dateSeriesDefinition.MonthlyAnyDayNumber == DayNumberTypes.NextToLast ||
                            dateSeriesDefinition.MonthlyAnyDayNumber == DayNumberTypes.Last) fromLastCounter = true;

                        break;
                    case IntervalTypes.Yearly:
                        var backNextMonthBaseDate = planDate.AddMonths(1);
                        endIntervalDate = backNextMonthBaseDate.AddDays(-1);
                        startNumber = DayNumberTypeToInt(dateSeriesDefinition.YearlySpecialDayNumber) - 1;
                        if (dateSeriesDefinition.YearlySpecialDayNumber == DayNumberTypes.NextToLast ||
                            dateSeriesDefinition.YearlySpecialDayNumber == DayNumberTypes.Last) fromLastCounter = true;
                        break;
                }
                // When counting backwards from the last day, add becomes -1, so every match raises
                // startNumber by one until it reaches 0. Last starts at 0 and NextToLast at -1:
                // for NextToLast the first match from the end raises it to 0, and the second match
                // is the result.
                var add = 1;
                if (fromLastCounter)
                {
                    endIntervalDate = planDate;
                    add = -1;
                    switch (intervalType)
                    {
                        case IntervalTypes.Weekly:
                            planDate = planDate.AddDays(6);
                            startNumber = startNumber + 1;
                            break;
                        case IntervalTypes.Monthly:
                            var backNextMonthBaseDate = planDate.AddMonths(1);
                            planDate = backNextMonthBaseDate.AddDays(-1);
                            startNumber = DayNumberTypeToInt(dateSeriesDefinition.MonthlyAnyDayNumber) + 1;
                            break;
                        case IntervalTypes.Yearly:
                            backNextMonthBaseDate = planDate.AddMonths(1);
                            planDate = backNextMonthBaseDate.AddDays(-1);
                            startNumber = DayNumberTypeToInt(dateSeriesDefinition.YearlySpecialDayNumber) + 1;
                            break;
                    }
                }
                else
                    if (intervalType == IntervalTypes.Weekly) startNumber = startNumber - 1;

                // Inner search; the result is the matching day met while startNumber is 0.
                do
                {
                    // Valid-day counting: invalid days are passed over without being counted.
                    if (isAnyDayEmpty)
                    {
                        if (Series.IsValidDate(planDate, validType, dateSeriesDefinition.Calendar))
                        {
                            if (startNumber == 0)
                            {
                                foundDate = true;
                                break;
                            }

                            planDate = planDate.AddDays(add);
                            startNumber -= add;

                        }
                        else planDate = planDate.AddDays(add);
                    }
                    else
                    {
                        //testDatetypestattag dsd, wichtig, erst die IF-Query, dann die Wochenanzahl verringern
                        var addweek = false;
                        // Weekday counting: after a match the search jumps a full week in the
                        // current direction, because the next match is exactly seven days away.
                        if (planDate.DayOfWeek == GetWeekDayFromDsdAnyDayType(dayType))
                        {
                            if (startNumber == 0)
                            {
                                foundDate = true;
                                break;
                            }
                            startNumber -= add;
                            addweek = true;
                        }

                        planDate = addweek
                            ? planDate.AddDays(add*7)
                            : planDate.AddDays(add);
                    }
                    // Ends the pass without a result. For weekly rules, this happens when the day
                    // just examined was the week's last day in the search direction. For monthly
                    // rules it happens only with valid-day counting, when the month is left. Named
                    // weekdays in a month are not bounded here, so their count runs until
                    // startNumber reaches 0.
                    var nextLoop = false;
                    switch (intervalType)
                    {
                        case IntervalTypes.Weekly:
                            if (planDate.AddDays(-add) == endIntervalDate)
                                nextLoop = true;
                            break;
                        case IntervalTypes.Monthly:
                            if (dateSeriesDefinition.MonthlyAnyDayType == AnyDayTypes.AnyFreeDay ||
                                dateSeriesDefinition.MonthlyAnyDayType == AnyDayTypes.AnyWorkDay)
                            {
                                if (planDate.Month != endIntervalDate.Month)
                                    nextLoop = true;
                            }
                            break;
                        case IntervalTypes.Yearly:
                            // The day comparison is multiplied by the direction, so one test
                            // serves both forward and backward search.
                            if (planDate.Day * add > endIntervalDate.Day * add)
                                nextLoop = true;
                            break;
                    }
                    if (nextLoop)
                        break;
                } while (true);
                // No day was found in this interval, so the round is skipped and the outer loop
                // ends.
                if (!foundDate)
                {
                    addDatePair = false;
                    break;
                }

                //Hier noch prüfen, das der Termin größer ist als startdatum der Serie, ansonsten im nächsten Monat starten
                if (DateTime.Compare(planDate, dateSeriesDefinition.SerieStartDate) < 0)
                {
                    // The day precedes the series start, so the search restarts at the next
                    // interval: the next week's start, the next month's 1st, or the 1st of the
                    // same month in the next year.
                    foundDate = false;
                    switch (intervalType)
                    {
                        case IntervalTypes.Weekly:
                            planDate = FirstDayOfWeek(planDate);
                            planDate = planDate.AddDays(7);
                            break;
                        case IntervalTypes.Monthly:
                            planDate = planDate.AddDays(-planDate.Day + 1);
                            planDate = planDate.AddMonths(1);
                            break;
                        case IntervalTypes.Yearly:
                            planDate = planDate.AddDays(-planDate.Day + 1);
                            planDate = planDate.AddYears(1);
                            break;
                    }
                    //Hier noch schleifenprüfung, das die Schleife nicht endlos läuft bei mehr als 50 Jahren

                    if (calcInAnyCase)
                    {
                        // With calcInAnyCase, the bound is 50 years after today.
                        if (DateTime.Compare(planDate, DateTime.Today.AddYears(50)) > 0)
                            return false;
                    }
                    else
                    {
                        // Otherwise, a local budget of 1 keeps soft ends from stopping the search.
                        // Only a hard end (count used up, until-date passed, year 9999) sets it to
                        // 0, which stops the search with false.
                        var allowedDatesOutsideOfView = 1;
                        if (SerieEndReached(calcDate, dateSeriesDefinition.SerieEndKindType, leftCountDates, dateSeriesDefinition.SerieEndDate, endView, ref allowedDatesOutsideOfView))
                        {
                            if (allowedDatesOutsideOfView == 0)
                                return false;
                        }
                    }
                }

            } while (!foundDate);

            // calcDate takes the found day; planDate may still move below.
            calcDate = planDate;
            // Only named weekdays in a month or year can land on an invalid day.
            // Series.GetValidDate corrects planDate, and a failure skips the round. Valid-day
            // counting already guarantees validity.
            if ((intervalType == IntervalTypes.Monthly || intervalType == IntervalTypes.Yearly) && !isAnyDayEmpty
                && !Series.GetValidDate(planDate, ref planDate, validType, dateSeriesDefinition.ValidDayCorrType, dateSeriesDefinition.Calendar))
                addDatePair = false;

            return true;
        }

        /// <summary>
        /// Reports any end, hard or soft, and discards the budget change.
        /// </summary>
        public static bool SerieEndReached(DateTime checkDate, SerieEndKindTypes endType, int leftCountDates, DateTime enddate, DateTime endView)
        {
            var i = 0;
            return SerieEndReached(checkDate, endType, leftCountDates, enddate, endView, ref i);
        }

        /// <summary>
        /// Hard ends set the budget to 0: count exhausted, until-date passed, or sentinel year
        /// 9999. Soft ends return true but keep the budget: more than 50 years after today, past
        /// endView, or an unlimited view with year 9999. Callers with budget left can therefore
        /// continue past a soft end.
        /// </summary>
        private static bool SerieEndReached(DateTime checkDate, SerieEndKindTypes endType, int leftCountDates, DateTime enddate, DateTime endView, ref int allowedDatesOutsideOfView)
        {
            if (endType == SerieEndKindTypes.Count)
            {
                // Only exactly zero ends a count series, and the count is tested before any date
                // check.
                if (leftCountDates == 0)
                {
                    allowedDatesOutsideOfView = 0;
                    return true;
                }
            }
            else if (endType == SerieEndKindTypes.Untildate)
            {
                if ((DateTime.Compare(checkDate, enddate) > 0))
                {
                    allowedDatesOutsideOfView = 0;
                    return true;
                }
            }

            // calendar view date 9999
            if (checkDate.Year == 9999)
            {
                // The step helpers return this year when the interval would leave the date range.
                allowedDatesOutsideOfView = 0;
                return true;
            }
            // unbegrenzte Termine
            if ((DateTime.Compare(checkDate, DateTime.Today.AddYears(50)) > 0))
            {
                return true;
            }
            if ((DateTime.Compare(checkDate, endView) > 0))
            {
                return true;
            }
            // An unlimited view on its own counts as reached for every date, which leaves the
            // budget as the only limit.
            if (endView.Year == 9999)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the definition's flag for the date's weekday; Sunday is the default branch.
        /// </summary>
        private static bool WeekDaySet(DateTime checkDate, DateSeriesDefinition dsd)
        {
            switch (checkDate.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return dsd.Monday;
                case DayOfWeek.Tuesday:
                    return dsd.Tuesday;
                case DayOfWeek.Wednesday:
                    return dsd.Wednesday;
                case DayOfWeek.Thursday:
                    return dsd.Thursday;
                case DayOfWeek.Friday:
                    return dsd.Friday;
                case DayOfWeek.Saturday:
                    return dsd.Saturday;
                default:
                    return dsd.Sunday;
            }
        }

        /// <summary>
        /// For the weekly scheme, find the first day of week of the date given
        /// </summary>
        public static DateTime FirstDayOfWeek(DateTime date)
        {
            // Steps back at most six days to the culture's first day of week; a date already on
            // that day is returned as is. Example: with Monday as the first day, a Thursday goes
            // back three days.
            while (date.DayOfWeek != CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                date = date.AddDays(-1);
            return date;
        }

        /// <summary>
        /// Maps the position enum to a count: Last gives -1, NextToLast gives -2, and every other
        /// value gives its integer value. Callers treat negative results as counting from the end.
        /// </summary>
        private static int DayNumberTypeToInt(DayNumberTypes dnt)
        {
            //next to last=5 last=6
            if (dnt == DayNumberTypes.Last) { return -1; }
            if (dnt == DayNumberTypes.NextToLast) { return -2; }
            return (int)dnt;
        }

        /// <summary>
        /// Moves retDate to the given day of dt's month and returns true. When that day does not
        /// exist in the month, retDate is left as it is, and the result tells whether retDate is
        /// already the last day of its month. Example: day 31 from the 10th of a 30-day month
        /// returns false; from the 30th it returns true.
        /// </summary>
        private static bool GetDayInMonth(DateTime dt, ref DateTime retDate, int day)
        {
            //find a day in the current month of dt(if exists)
            var testdt = dt.AddDays(day - dt.Day);
            if (testdt.Month != dt.Month)
            {
                var takedNextDay = retDate.AddDays(1);
                return takedNextDay.Month == retDate.AddMonths(1).Month;
            }

            retDate = testdt;
            return true;
        }

        /// <summary>
        /// Query DayType to Dayofweek
        /// </summary>
        private static DayOfWeek GetWeekDayFromDsdAnyDayType(AnyDayTypes adt)
        {
            // Maps the ordinal day types to weekdays starting with Monday. Any other value,
            // including the seventh, gives Sunday.
            switch (adt)
            {
                case AnyDayTypes.FirstDay:
                    return DayOfWeek.Monday;
                case AnyDayTypes.SecondDay:
                    return DayOfWeek.Tuesday;
                case AnyDayTypes.ThirdDay:
                    return DayOfWeek.Wednesday;
                case AnyDayTypes.FourthDay:
                    return DayOfWeek.Thursday;
                case AnyDayTypes.FifthDay:
                    return DayOfWeek.Friday;
                case AnyDayTypes.SixthDay:
                    return DayOfWeek.Saturday;
                default:
                    return DayOfWeek.Sunday;
            }
        }
        /// <summary>
        /// get the first day of calenderweek kw of year years
        /// </summary>
        public static DateTime GetStartDayOfKw(int year, int kw)
        {
            // Starts at January 1. If the culture assigns that day to a week above 1, meaning the
            // previous year's last week, the first week begins seven days later. Week kw is then
            // kw minus one weeks further on, snapped back to the first day of its week.
            var baseDate = new DateTime(year, 1, 1);

            if (CurrentCulture.Calendar.GetWeekOfYear(baseDate, CurrentCulture.DateTimeFormat.CalendarWeekRule,
                CurrentCulture.DateTimeFormat.FirstDayOfWeek) > 1)
                baseDate = baseDate.AddDays(7);
            baseDate = baseDate.AddDays(7 * (kw - 1));

            return FirstDayOfWeek(baseDate);
        }

        /// <summary>
        /// True when dt is not after the greatest stored key, or, while nothing is stored, when dt
        /// lies before the series start. The keys are sorted, so Last() gives the greatest.
        /// </summary>
        private static bool DateBeforeLastDate(DateTime dt, SortedDictionary<DateTime, DateTime> dates, DateTime startDate)
        {
            if (dates.Count == 0)
            {
                if(DateTime.Compare(dt,startDate) < 0) 
                    return true;
            }
            else if (DateTime.Compare(dt, dates.Last().Key) <= 0) return true;

            return false;
        }

        /// <summary>
        /// Returns the pattern date nearest to executeDate, a corrected plan date. Candidates come
        /// from calcDate's period and from the neighbouring period in executeDate's direction,
        /// which keeps the series on its pattern after corrections. Ties go to the earlier
        /// candidate.
        /// </summary>
        public static DateTime BaseCalcDateUpdateBasisNotPlanned(DateTime executeDate, DateTime calcDate, DateSeriesDefinition dateSeriesDefinition, int leftCountDates, DateTime endView, bool calcInAnyCase)
        {
            var backupCalcdate = calcDate;
            DateTime retDate;
            var nearRetDate = false;

            // Unless calcInAnyCase is set, nothing is realigned when no working-day or free-day
            // type is configured, or when the correction type drops invalid days; calcDate then
            // comes back unchanged.
            if (!calcInAnyCase && ((dateSeriesDefinition.ValidDayType != ValidDayTypes.WorkDay && dateSeriesDefinition.ValidDayType != ValidDayTypes.FreeDay) || ((dateSeriesDefinition.ValidDayCorrType == ValidDayCorrTypes.BeforeIgnore) || (dateSeriesDefinition.ValidDayCorrType == ValidDayCorrTypes.AfterIgnore)))) return backupCalcdate;

            switch (dateSeriesDefinition.IntervalType)
            {
                case IntervalTypes.Weekly:
                    if (dateSeriesDefinition.WeeklyDayType == WeeklyDayTypes.FixCalculation)
                    {
                        // Fixed weekday: the day WeekdayNumber days after the week start is
                        // compared with executeDate against the same weekday one week later or
                        // earlier. Example: with the pattern on the week's first day and
                        // executeDate three days later, the earlier pattern day is 3 days away and
                        // the next one 4 days away, so the earlier one wins.
                        backupCalcdate = FirstDayOfWeek(backupCalcdate).AddDays(dateSeriesDefinition.WeekdayNumber);
                        if (backupCalcdate == executeDate) return backupCalcdate;//erst einmal exakt übereinstimmendes Datum finden
                        if (backupCalcdate < executeDate)
                            if ((executeDate - backupCalcdate) <= (backupCalcdate.AddDays(7) - executeDate))
                                return backupCalcdate;
                            else return backupCalcdate.AddDays(7);
                        if ((backupCalcdate - executeDate) < (executeDate - backupCalcdate.AddDays(-7)))
                            return backupCalcdate;
                        else return backupCalcdate.AddDays(-7);
                    }
                    else if (calcInAnyCase && dateSeriesDefinition.WeeklyDayType == WeeklyDayTypes.WeekdayCalculation)
                    {
                        // X-th working or free day rule, run only when calcInAnyCase is set: one
                        // candidate is searched in calcDate's week and one a month away in
                        // executeDate's direction, both with the 50-year bound.
                        retDate = backupCalcdate;
                        var restart = true;
                        var validType = ValidDayTypes.FreeDay;

                        if (dateSeriesDefinition.WeeklyWorkingDay) validType = ValidDayTypes.WorkDay;

                        //find a valid date (retDate)
                        if (!GetXthDayInIntervall(ref backupCalcdate, ref retDate, IntervalTypes.Weekly, ref restart,
                            dateSeriesDefinition, leftCountDates, endView, ref validType, true)) return executeDate;
                        if (!restart) nearRetDate = true;
                        if (backupCalcdate == executeDate) return backupCalcdate;//erst einmal exakt übereinstimmendes Datum finden prepare for next month shift
                        var dt = backupCalcdate < executeDate ? backupCalcdate.AddMonths(1) : backupCalcdate.AddMonths(-1);

                        //find a valid date in next month period
                        restart = true;
                        if (!GetXthDayInIntervall(ref dt, ref retDate, IntervalTypes.Monthly, ref restart,
                            dateSeriesDefinition, leftCountDates, endView, ref validType, true)) return executeDate;
                        // restart false marks a failed search. If only the first search failed,
                        // the neighbour is taken; if only the neighbour failed, the first
                        // candidate is taken; if both failed, executeDate is returned.
                        if (!restart)
                        {
                            if (!nearRetDate) return backupCalcdate;
                            return executeDate;
                        }
                        if (nearRetDate) return dt;
                        if (backupCalcdate < executeDate)
                            if ((executeDate - backupCalcdate) <= (dt - executeDate))
                                return backupCalcdate;
                            else return dt;
                        if ((backupCalcdate - executeDate) < (executeDate - dt))
                            return backupCalcdate;
                        return dt;
                    }
                    break;
                case IntervalTypes.Monthly:
                    // Fixed day of month: that day in calcDate's month, rolling into the next
                    // month when it is too large, is compared with the same day one month later or
                    // earlier.
                    if (dateSeriesDefinition.MonthlyDayType == MonthlyDayTypes.FixCalculation &&
                        dateSeriesDefinition.MonthlyFixDay)
                    {
                        backupCalcdate = backupCalcdate.AddDays(dateSeriesDefinition.MonthlyFixDayNumber - backupCalcdate.Day);
                        if (backupCalcdate == executeDate) return backupCalcdate;
                        if (backupCalcdate < executeDate)
                        {
                            if ((executeDate - backupCalcdate) <= (backupCalcdate.AddMonths(1) - executeDate))
                                return backupCalcdate;
                            return backupCalcdate.AddMonths(1);
                        }
                        if ((backupCalcdate - executeDate) <
                            (executeDate - backupCalcdate.AddMonths(-1)))
                            return backupCalcdate;
                        return backupCalcdate.AddMonths(-1);
                    }

                    // X-th day rule of the month. Without calcInAnyCase it runs only when the rule
                    // is not any-working-day. The day type stays Ignore unless any-working-day or
                    // any-free-day is set.
                    if (dateSeriesDefinition.MonthlyDayType == MonthlyDayTypes.FixCalculation &&
                        ((dateSeriesDefinition.MonthlyAnyDayType != AnyDayTypes.AnyWorkDay) || calcInAnyCase))
                    {
                        retDate = backupCalcdate;
                        var restart = true;
                        var validType = ValidDayTypes.Ignore;

                        if (dateSeriesDefinition.MonthlyAnyDayType == AnyDayTypes.AnyWorkDay) validType = ValidDayTypes.WorkDay;
                        if (dateSeriesDefinition.MonthlyAnyDayType == AnyDayTypes.AnyFreeDay) validType = ValidDayTypes.FreeDay;

                        //find a valid date (retDate)
                        if (!GetXthDayInIntervall(ref backupCalcdate, ref retDate, IntervalTypes.Monthly, ref restart,
                            dateSeriesDefinition, leftCountDates, endView, ref validType, calcInAnyCase)) return executeDate;
                        if (!restart) nearRetDate = true;
                        if (backupCalcdate == executeDate) return backupCalcdate;//erst einmal exakt übereinstimmendes Datum finden prepare for next month shift
                        // The neighbour candidate is searched in the month after or before the
                        // first one, toward executeDate.
                        var dt = backupCalcdate < executeDate ? backupCalcdate.AddMonths(1) : backupCalcdate.AddMonths(-1);

                        //find a valid date in next month period
                        restart = true;
                        if (!GetXthDayInIntervall(ref dt, ref retDate, IntervalTypes.Monthly, ref restart,
                            dateSeriesDefinition, leftCountDates, endView, ref validType, calcInAnyCase)) return executeDate;
                        // Same fallback as in the weekly branch: a failed search hands the choice
                        // to the other candidate or, if both failed, to executeDate.
                        if (!restart)
                        {
                            if (!nearRetDate) return backupCalcdate;
                            return executeDate;
                        }
                        if (nearRetDate) return dt;
                        // Nearest of the two candidates, with ties going to the earlier one.
                        if (backupCalcdate < executeDate)
                            return (executeDate - backupCalcdate) <= (dt - executeDate) ? backupCalcdate : dt;
                        return ((backupCalcdate - executeDate) < (executeDate - dt)) ? backupCalcdate : dt;
                    }
                    break;
                case IntervalTypes.Yearly:
                    if (dateSeriesDefinition.YearlyDayType == YearlyDayTypes.FixCalculation &&
                        dateSeriesDefinition.YearlyAnyDayFixDate)
                    {
                        // Uses the fixed day and month in executeDate's year. When that day does
                        // not exist there, executeDate stands as the first candidate and is
                        // returned at once by the equality test below.
                        backupCalcdate = executeDate;
                        var tmpDate = executeDate;

                        tmpDate = tmpDate.AddMonths(-tmpDate.Month + (int)dateSeriesDefinition.YearlyAnyDayFixMonth);
                        tmpDate = tmpDate.AddDays(-tmpDate.Day + dateSeriesDefinition.YearlyAnyDayFixDay);

                        if (tmpDate.Month != (int)dateSeriesDefinition.YearlyAnyDayFixMonth ||
                            tmpDate.Day != dateSeriesDefinition.YearlyAnyDayFixDay) nearRetDate = true;
                        else backupCalcdate = tmpDate;

                        if (backupCalcdate == executeDate) return backupCalcdate;
                        // The neighbour candidate is the same month and day one year toward
                        // executeDate. If that day does not exist there, the first candidate is
                        // returned.
                        tmpDate = backupCalcdate < executeDate ? backupCalcdate.AddYears(1) : backupCalcdate.AddYears(-1);
                        tmpDate = tmpDate.AddMonths(-tmpDate.Month + (int)dateSeriesDefinition.YearlyAnyDayFixMonth);
                        tmpDate = tmpDate.AddDays(-tmpDate.Day + dateSeriesDefinition.YearlyAnyDayFixDay);

                        if (tmpDate.Month != (int)dateSeriesDefinition.YearlyAnyDayFixMonth ||
                            tmpDate.Day != dateSeriesDefinition.YearlyAnyDayFixDay)
                        {
                            if (!nearRetDate) return backupCalcdate;
                            return executeDate;
                        }

                        retDate = tmpDate;
                        if (nearRetDate) return retDate;
                        // Nearest of the two, with ties going to the earlier one.
                        if (backupCalcdate < executeDate)
                        {
                            if ((executeDate - backupCalcdate) <= (retDate - executeDate))
                                return backupCalcdate;
                            return retDate;
                        }
                        if ((backupCalcdate - executeDate) <
                            (executeDate - retDate))
                            return backupCalcdate;
                        return retDate;
                    }

                    // X-th day in the configured month of the year: same flow as the monthly
                    // branch, but the neighbour candidate is one year away.
                    if (dateSeriesDefinition.YearlyDayType == YearlyDayTypes.FixCalculation &&
                        ((dateSeriesDefinition.YearlySpecialDayType != AnyDayTypes.AnyWorkDay) || calcInAnyCase))
                    {
                        retDate = backupCalcdate;
                        var restart = true;
                        var validType = ValidDayTypes.Ignore;

                        if (dateSeriesDefinition.YearlySpecialDayType == AnyDayTypes.AnyWorkDay) validType = ValidDayTypes.WorkDay;
                        if (dateSeriesDefinition.YearlySpecialDayType == AnyDayTypes.AnyFreeDay) validType = ValidDayTypes.FreeDay;

                        //find a valid date (retDate)
                        if (!GetXthDayInIntervall(ref backupCalcdate, ref retDate, IntervalTypes.Yearly, ref restart,
                            dateSeriesDefinition, leftCountDates, endView, ref validType, calcInAnyCase)) return executeDate;
                        if (!restart) nearRetDate = true;
                        if (backupCalcdate == executeDate) return backupCalcdate;//erst einmal exakt übereinstimmendes Datum finden prepare for next month shift
                        var dt = backupCalcdate < executeDate ? backupCalcdate.AddYears(1) : backupCalcdate.AddYears(-1);

                        //find a valid date in next month period
                        restart = true;
                        if (!GetXthDayInIntervall(ref dt, ref retDate, IntervalTypes.Yearly, ref restart,
                            dateSeriesDefinition, leftCountDates, endView, ref validType, calcInAnyCase)) return executeDate;
                        if (!restart)
                        {
                            if (!nearRetDate) return backupCalcdate;
                            return executeDate;
                        }
                        if (nearRetDate) return dt;
                        if (backupCalcdate < executeDate)
                        {
                            if ((executeDate - backupCalcdate) <= (dt - executeDate))
                                return backupCalcdate;
                            return dt;
                        }
                        if ((backupCalcdate - executeDate) <
                            (executeDate - dt))
                            return backupCalcdate;
                        return dt;
                    }
                    break;
            }

            // Rules without a realignment branch return calcDate unchanged.
            return backupCalcdate;
        }

        /// <summary>
        /// Overload for callers without a count or view. It passes count 0 and executeDate as the
        /// view end, which is what GetXthDayInIntervall's end test sees when calcInAnyCase is
        /// false.
        /// </summary>
        public static DateTime BaseCalcDateUpdateBasisNotPlanned(DateTime executeDate, DateTime calcDate, DateSeriesDefinition dateSeriesDefinition, bool calcInAnyCase)
        {
            return BaseCalcDateUpdateBasisNotPlanned(executeDate, calcDate, dateSeriesDefinition, 0, executeDate,
                calcInAnyCase);
        }

        /// <summary>
        /// First day of the month's first week under the culture's rule. With FirstDay it is the
        /// 1st itself. With FirstFourDayWeek or FirstFullWeek it is the week holding the 1st if
        /// that week's fourth or seventh day, respectively, is in the month, otherwise the next
        /// week. Unknown rules give DateTime's default value.
        /// </summary>
        public static DateTime GetBeginOfFirstWeekInMonth(DateTime date)
        {
            var firstDayInWeek = FirstDayOfWeek(date.AddDays((-date.Day + 1)));
            var weekRule = CurrentCulture.DateTimeFormat.CalendarWeekRule;
            switch (weekRule)
            {
                case CalendarWeekRule.FirstDay:
                    return date.AddDays(-date.Day + 1);
                case CalendarWeekRule.FirstFourDayWeek:
                    var checkFirstDayOfMonth = firstDayInWeek.AddDays(3);
                    return checkFirstDayOfMonth.Month != date.Month ? firstDayInWeek.AddDays(7) : firstDayInWeek;
                case CalendarWeekRule.FirstFullWeek:
                    var checkLastDayOfMonth = firstDayInWeek.AddDays(6);
                    return checkLastDayOfMonth.Month != date.Month ? firstDayInWeek.AddDays(7) : firstDayInWeek;
                default:
                    return new DateTime();
            }
        }

        /// <summary>
        /// Gives the position of the date's week within its month, counted from 1 at the month's
        /// first week start. Days on or after the next month's first week start return -1.
        /// </summary>
        public static int GetMonthlyWeekNumberFromDate(DateTime date)
        {
            var calendarWeekStartDate = GetBeginOfFirstWeekInMonth(date);

            if (date.CompareTo(calendarWeekStartDate) < 0)
            {
                // Days before the month's first week start belong to the previous month. They
                // return the week number of that month's last day, negated.
                return
                    -GetMonthlyWeekNumberFromDate(date.AddDays(
                        -date.Day)); //date in the past then checking: end of last month
            }

            var calendarWeekAfterStartDate = GetBeginOfFirstWeekInMonth(date.AddMonths(1));

            if (calendarWeekAfterStartDate.CompareTo(date) <= 0)
                return -1;

            long remain;
            // Whole days since the first week start are divided by 7, and the remainder is not
            // used. Example: 10 days gives 10 / 7 + 1 = 2.
            var ret = Math.DivRem((long)(date - calendarWeekStartDate).TotalDays, 7, out remain) + 1;

            return (int)ret;

        }

        /// <summary>
        /// Gives the culture's week number for the date, negated when the week belongs to a
        /// neighbouring year: early January in week 51 or later returns the negated number, and
        /// late December in week 1 returns -1.
        /// </summary>
        public static int GetYearlyWeekNumberFromDate(DateTime date)
        {
            var weekNumber = CurrentCulture.Calendar.GetWeekOfYear(date, CurrentCulture.DateTimeFormat.CalendarWeekRule, CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            if (date.Month == 1 && weekNumber > 50)
            {
                return -weekNumber;
            }
            if (date.Month == 12)
            {
                if (weekNumber == 1)
                    return -1;
                // Under FirstFourDayWeek, a December date in week 52 or 53 whose weekday value
                // lies within two of the first day of week is resolved through the date three days
                // later, and that result is negated.
                if ((weekNumber == 52 || weekNumber == 53) &&
                    CurrentCulture.DateTimeFormat.CalendarWeekRule ==
                    CalendarWeekRule.FirstFourDayWeek)
                {
                    // Reads the thread's current culture directly rather than the cached field.
                    var firstday = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    var weekday = CurrentCulture.DateTimeFormat.Calendar.GetDayOfWeek(date);
                    if (weekday >= firstday && weekday <= firstday + 2)
                        return -(GetYearlyWeekNumberFromDate(date.AddDays(3)));
                }
            }
            return weekNumber;
        }
    }
}
