/*
 * Schedules script rules. LocalDayToUTC, LocalHourToUTC and LocalMinuteToUTC convert one local
 * clock field to its UTC counterpart. Cron matches a five-field cron expression against the local
 * clock. Hourly, Daily, Weekly, Monthly and Yearly fill in defaults and ask RunTimer whether the
 * current UTC minute is due. Each scheduler is meant to be polled repeatedly, and when a check
 * passes, RunThreaded executes the named rules one after another on the calling thread. Cron keeps
 * its last run only in the in-memory LastCron dictionary, while RunTimer persists last-run times
 * in the T_CONF table and caches them in TimersRunCache, so its state is reloaded after a restart.
 */
using ZalroNor;
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Util.Performance;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;

namespace CyroTix.DBLayer.Traditional.API
{
    public class TimingApi : ITimingApiScripting
    {
        /// <summary>
        /// Returns the UTC day of month for the given day at the current local time of day.
        /// localDay must be 1..31, otherwise the DateTime constructor throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int LocalDayToUTC(IAppContext env, int localDay)
        {
            DateTime now = DateTime.Now;
            // Builds today's local date and time with only the day replaced; a day that does
            // not exist in the current month (e.g. 31 in April) is placed in December and
            // converted with the current offset.
            int month = localDay <= DateTime.DaysInMonth(now.Year, now.Month) ? now.Month : 12;
            DateTime localTime = new DateTime(now.Year, month, localDay, now.Hour, now.Minute, now.Second);
            // A day in the current month goes through the time zone's own rules, while the
            // December case subtracts the offset in effect now. Example at UTC+2, localDay 1 at
            // 01:30 local: this is 23:30 UTC on the previous day, so the last day of the previous
            // month is returned.
            DateTime timeInUtc = month == now.Month ? TimeZone.CurrentTimeZone.ToUniversalTime(localTime) : localTime - TimeZone.CurrentTimeZone.GetUtcOffset(now);
            return timeInUtc.Day;
        }

        /// <summary>
        /// Same approach for the hour: today's local date and minute, with the hour replaced, are
        /// converted and only the UTC hour is returned. For example, localHour 0 at UTC+1 gives 23.
        /// An hour outside 0..23 throws.
        /// </summary>
        public int LocalHourToUTC(IAppContext env, int localHour)
        {
            DateTime now = DateTime.Now;
            DateTime localTime = new DateTime(now.Year, now.Month, now.Day, localHour, now.Minute, now.Second);
            DateTime timeInUtc = TimeZone.CurrentTimeZone.ToUniversalTime(localTime);
            return timeInUtc.Hour;
        }

        /// <summary>
        /// Minute counterpart. Only zones with a non-whole-hour offset change the value, e.g. 0 at
        /// UTC+5:30 becomes 18:30 UTC the day before and returns 30.
        /// </summary>
        public int LocalMinuteToUTC(IAppContext env, int localMinute)
        {
            DateTime now = DateTime.Now;
            DateTime localTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, localMinute, now.Second);
            DateTime timeInUtc = TimeZone.CurrentTimeZone.ToUniversalTime(localTime);
            return timeInUtc.Minute;
        }

        #region CRON
        /// <summary>
        /// Last firing time per scoped cron id. It is held only in memory, so it is empty again
        /// after the process restarts.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, DateTime> LastCron = new ThreadSafeDictionary<string, DateTime>();

        /// <summary>
        /// Runs ruleNames and returns true when the current minute matches every field. Times come
        /// from DateTime.Now, the local clock, and fields use cron syntax as expanded by
        /// ParseTimes.
        /// </summary>
        public bool Cron(IAppContext env, string uniqueId, string minute, string hour, string dayOfMonth, string month, string dayOfWeek, params string[] ruleNames)
        {
            DateTime nowUTC = DateTime.Now;
            // Scopes the id by install and mandant, so the same id used by different installs or
            // mandants is throttled separately.
            uniqueId = SecurityToken.FromThread().InstallId + "#" + SecurityToken.FromThread().MandantId + "#" + uniqueId;
            // A first call seeds a time one minute back. That time can never equal the current
            // minute, so the first call is not blocked by the check below.
            DateTime lastrun = LastCron.TryGetValueOrCreate(uniqueId, () => nowUTC.AddMinutes(-1));

            // Blocks a second firing in the same calendar minute. LastCron is written only after a
            // successful run, so polls that don't match leave it unchanged.
            if (lastrun.Minute == nowUTC.Minute && lastrun.Hour == nowUTC.Hour && lastrun.Day == nowUTC.Day && lastrun.Month == nowUTC.Month && lastrun.Year == nowUTC.Year)
            {
                //only run every minute
                return false;
            }

            // Null or empty fields mean every value.
            minute = String.IsNullOrEmpty(minute) ? "*" : minute;
            hour = String.IsNullOrEmpty(hour) ? "*" : hour;
            dayOfMonth = String.IsNullOrEmpty(dayOfMonth) ? "*" : dayOfMonth;
            month = String.IsNullOrEmpty(month) ? "*" : month;
            dayOfWeek = String.IsNullOrEmpty(dayOfWeek) ? "*" : dayOfWeek;

            List<int> minutes = ParseTimes(minute, 0, 59);
            List<int> hours = ParseTimes(hour, 0, 23);
            List<int> monthDays, weekDays;
            // Day handling: a specific day of month with any month ignores day of week. Any day of
            // month with a specific month ignores day of month and uses day of week. Every other
            // combination requires both lists to match. The -1 entries are the wildcard marker
            // that ParseTimes produces for '*'.
            if (!dayOfMonth.Equals("*") && month.Equals("*"))
            {
                monthDays = ParseTimes(dayOfMonth, 1, 31);
                weekDays = new List<int> { -1 };
            }
            else if (dayOfMonth.Equals("*") && !month.Equals("*"))
            {
                monthDays = new List<int> { -1 };
                weekDays = ParseTimes(dayOfWeek, 1, 7);
            }
            else
            {
                monthDays = ParseTimes(dayOfMonth, 1, 31);
                weekDays = ParseTimes(dayOfWeek, 1, 7);
            }
            List<int> months = ParseTimes(month, 1, 12);

            // Each field passes when the current value is listed or the list holds the -1
            // wildcard. Months and month days are 1-based, and week days use GetWDay numbering.
            if (months.Contains(nowUTC.Month) || months.Contains(-1))
            {
                if (monthDays.Contains(GetMDay(nowUTC)) || monthDays.Contains(-1))
                {
                    if (weekDays.Contains(GetWDay(nowUTC)) || weekDays.Contains(-1))
                    {
                        if (hours.Contains(nowUTC.Hour) || hours.Contains(-1))
                        {
                            if (minutes.Contains(nowUTC.Minute) || minutes.Contains(-1))
                            {
                                LogWrapper.Write("running cron brick id: " + uniqueId + " should run at (UTC): (" + minute + "/" + hour + "/" + dayOfMonth + "/" + month + "/" + dayOfWeek + ")", LogCategories.Debug);
                                RunThreaded(Tuple.Create(env, ruleNames), AppCounter.CronRulesTime, AppCounter.CronRulesCount);
                                // Written only after the rules finish. If a rule throws, the
                                // exception propagates and a later poll in the same minute can
                                // fire again.
                                LastCron[uniqueId] = nowUTC;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the day of month by moving the date back to January and reading DayOfYear.
        /// January has 31 days, so no day is clamped: 15 March becomes 15 January, giving 15.
        /// </summary>
        private static int GetMDay(DateTime date)
        {
            date = date.AddMonths(-(date.Month - 1));
            return date.DayOfYear;
        }

        /// <summary>
        /// Maps Monday..Saturday to 1..6 and Sunday to 7, matching the 1..7 range Cron parses for
        /// day of week.
        /// </summary>
        private static int GetWDay(DateTime date)
        {
            if (date.DayOfWeek.Equals(DayOfWeek.Sunday)) return 7;
            return (int)date.DayOfWeek;
        }

        internal static List<int> ParseTimes(string line, int startNr, int maxNr)
        {
            List<int> times = new List<int>();
            string[] minuteParts = line.Split(',');
            foreach (string part in minuteParts)
            {
                int from, to, step;

                string[] timeParts = part.Split(new[] { '-', '/' });
                if (timeParts[0].Equals("*"))
                {
                    if (timeParts.Length > 1)
                    {
                        from = startNr;
                        to = maxNr;
                        step = Int32.Parse(timeParts[1]);
                    }
                    else
                    {
                        from = to = -1;
                        step = 1;
                    }
                }
                else
                {
                    from = Int32.Parse(timeParts[0]);
                    to = timeParts.Length > 1 ? Int32.Parse(timeParts[1]) : Int32.Parse(timeParts[0]);
                    step = timeParts.Length > 2 ? Int32.Parse(timeParts[2]) : 1;
                }

                // Steps from 'from' up to and including 'to'. For the wildcard both are -1, so
                // exactly one -1 is added.
                for (int i = from; i <= to; i += step)
                {
                    times.Add(i);
                }
            }

            return times;
        }
        #endregion

        #region Hourly
        /// <summary>
        /// Fires at most once per UTC hour, at the given minute (default 0). callIfMissed defaults
        /// to false, and only minute reaches RunTimer, which selects its hourly branch.
        /// </summary>
        public bool Hourly(IAppContext env, string uniqueId, int? minute, bool? callIfMissed, params string[] ruleNames)
        {
            if (!minute.HasValue) minute = 0;
            if (!callIfMissed.HasValue) callIfMissed = false;
            if (!RunTimer(env, null, null, null, null, minute, uniqueId, callIfMissed.Value)) return false;

            DateTime nowUTC = DateTime.Now;
            LogWrapper.Write("running hourly brick id: " + nowUTC + " should run at (UTC): " + minute, LogCategories.Debug);
            RunThreaded(Tuple.Create(env, ruleNames), AppCounter.HourlyRulesTime, AppCounter.HourlyRulesCount);

            return true;
        }
        #endregion
        #region Daily
        /// <summary>
        /// Hour and minute default to 0, so an unspecified daily schedule fires at 00:00 UTC.
        /// </summary>
        public bool Daily(IAppContext env, string uniqueId, int? hour, int? minute, bool? callIfMissed, params string[] ruleNames)
        {
            if (!hour.HasValue) hour = 0;
            if (!minute.HasValue) minute = 0;
            if (!callIfMissed.HasValue) callIfMissed = false;
            if (!RunTimer(env, null, null, null, hour, minute, uniqueId, callIfMissed.Value)) return false;

            LogWrapper.Write("running daily brick id: " + uniqueId + " should run at (UTC): " + hour + ":" + minute, LogCategories.Debug);
            RunThreaded(Tuple.Create(env, ruleNames), AppCounter.DailyRulesTime, AppCounter.DailyRulesCount);

            return true;
        }
        #endregion
        #region Weekly
        /// <summary>
        /// RunTimer compares weekday with .NET DayOfWeek numbering, so the default 0 means Sunday,
        /// unlike GetWDay where Sunday is 7.
        /// </summary>
        public bool Weekly(IAppContext env, string uniqueId, int? weekday, int? hour, int? minute, bool? callIfMissed, params string[] ruleNames)
        {
            if (!weekday.HasValue) weekday = 0;
            if (!hour.HasValue) hour = 0;
            if (!minute.HasValue) minute = 0;
            if (!callIfMissed.HasValue) callIfMissed = false;
            // The mandant prefix added here comes on top of the install, package and mandant
            // prefix RunTimer builds into its own key.
            uniqueId = SecurityToken.FromThread().MandantId + "#" + uniqueId;
            if (!RunTimer(env, null, null, weekday, hour, minute, uniqueId, callIfMissed.Value)) return false;

            LogWrapper.Write("running weekly brick id: " + uniqueId + " should run at (UTC): " + weekday + " " + hour + ":" + minute, LogCategories.Debug);
            RunThreaded(Tuple.Create(env, ruleNames), AppCounter.WeeklyRulesTime, AppCounter.WeeklyRulesCount);

            return true;
        }
        #endregion
        #region Monthly
        /// <summary>
        /// Defaults to the first of the month at 00:00 UTC. Passing day makes RunTimer use its
        /// monthly branch.
        /// </summary>
        public bool Monthly(IAppContext env, string uniqueId, int? day, int? hour, int? minute, bool? callIfMissed, params string[] ruleNames)
        {
            if (!day.HasValue) day = 1;
            if (!hour.HasValue) hour = 0;
            if (!minute.HasValue) minute = 0;
            if (!callIfMissed.HasValue) callIfMissed = false;
            uniqueId = SecurityToken.FromThread().MandantId + "#" + uniqueId;
            if (!RunTimer(env, null, day, null, hour, minute, uniqueId, callIfMissed.Value)) return false;

            LogWrapper.Write("running monthly brick id: " + uniqueId + " should run at (UTC): " + day + " " + hour + ":" + minute, LogCategories.Debug);
            RunThreaded(Tuple.Create(env, ruleNames), AppCounter.MonthlyRulesTime, AppCounter.MonthlyRulesCount);

            return true;
        }
        #endregion
        #region Yearly
        /// <summary>
        /// Defaults to 1 January at 00:00 UTC. Passing month makes RunTimer use its yearly branch.
        /// </summary>
        public bool Yearly(IAppContext env, string uniqueId, int? month, int? day, int? hour, int? minute, bool? callIfMissed, params string[] ruleNames)
        {
            if (!day.HasValue) day = 1;
            if (!hour.HasValue) hour = 0;
            if (!minute.HasValue) minute = 0;
            if (!month.HasValue) month = 1;
            if (!callIfMissed.HasValue) callIfMissed = false;
            uniqueId = SecurityToken.FromThread().MandantId + "#" + uniqueId;
            if (!RunTimer(env, month, day, null, hour, minute, uniqueId, callIfMissed.Value)) return false;

            LogWrapper.Write("running yearly brick id: " + uniqueId + " should run at (UTC): " + day + "." + month + " " + hour + ":" + minute, LogCategories.Debug);
            RunThreaded(Tuple.Create(env, ruleNames), AppCounter.YearlyRulesTime, AppCounter.YearlyRulesCount);

            return true;
        }
        #endregion

        public object ForEachPlaceHolder(IAppContext env) => throw new NotImplementedException("NIN");

        #region Helpers
        /// <summary>
        /// Executes each rule in list order on the calling thread, each inside its own AppWatch
        /// that feeds the given time and count counters, with a fresh empty DictionaryAppContext. A
        /// failing rule is logged and rethrown, so later rules in the list are skipped. The finally
        /// block still logs the elapsed milliseconds, computed as ElapsedTicks * 1000 /
        /// Stopwatch.Frequency.
        /// </summary>
        private static void RunThreaded(Tuple<IAppContext, string[]> data, AppCounter timeCounter, AppCounter countCounter)
        {
            foreach (string rule in data.Item2)
            {
                using (AppWatch watch = new AppWatch(timeCounter, countCounter))
                {
                    SecurityToken token = SecurityToken.FromThread();
                    try
                    {
                        LogWrapper.Write("[BeathThread: " + Thread.CurrentThread.ManagedThreadId + "] scheduled rule: " + rule + " on: " + token.UserId + "/" + token.InstallId + "/" + token.ClientId, LogCategories.Debug);
                        AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(rule, new ZalroNor.Context.Impl.DictionaryAppContext());
                    }
                    catch (Exception ex)
                    {
                        LogWrapper.LogException(ex, "[BeathThread: " + Thread.CurrentThread.ManagedThreadId + "] unable to execute beat rule: " + rule + " on: " + token.UserId + " / " + token.InstallId + " / " + token.ClientId, LogCategories.Debug);
                        throw;
                    }
                    finally
                    {
                        LogWrapper.Write("[BeathThread: " + Thread.CurrentThread.ManagedThreadId + "] rule finished: " + rule + " on: " + token.UserId + "/" + token.InstallId + "/" + token.ClientId + " took: " + (watch.ElapsedTicks * 1000 / Stopwatch.Frequency) + " ms", LogCategories.Debug);
                    }
                }
            }
        }

        /// <summary>
        /// Last-run times read from T_CONF, keyed like sRelevant below. Once a key is loaded, later
        /// checks use the cached value and do not query T_CONF again.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, DateTime?> TimersRunCache = new ThreadSafeDictionary<string, DateTime?>();

        /// <summary>
        /// Decides whether a timer is due in the current UTC minute and, if so, records the run
        /// before returning true. The most specific argument picks the granularity: month means
        /// yearly, day monthly, weekday weekly, hour daily and minute alone hourly. With all of
        /// them null nothing runs.
        /// </summary>
        internal static bool RunTimer(IAppContext env, int? month, int? day, int? weekday, int? hour, int? minute, string uniqueId, bool callIfMissed)
        {
            // Allowed combinations: month needs day, day excludes weekday, day or weekday needs
            // hour, and hour needs minute. Anything else throws before any state is read.
            if (month != null && day == null) throw new InvalidOperationException("month without day");
            if (day != null && weekday != null) throw new InvalidOperationException("day and weekday cannot both be supplied");
            if (day != null || weekday != null) { if (hour == null) throw new InvalidOperationException("if day or weekday is supplied you have to supply hour and minute too"); }
            if (hour != null && minute == null) throw new InvalidOperationException("if hour is supplied you have to supplay minutes as well");

            DateTime now = DateTime.UtcNow;

            // The key combines the install, the package id found in env, the mandant and the
            // caller's id, so the same id in another package gets its own T_CONF row.
            string sRelevant = SecurityToken.FromThread().InstallId + "_Timer." + env.Find(RuleArgNames.PackageId) + "#" + SecurityToken.FromThread().MandantId + "#" + uniqueId;

            // On a cache miss the stored VAL is parsed with invariant culture. A missing row or an
            // unparsable value becomes DateTime.MinValue, and that is cached too.
            if (!TimersRunCache.TryGetValue(sRelevant, out DateTime? lastRunTime))
            {
                string sSql = "SELECT TOP 1 VAL FROM T_CONF WHERE TARGET=@target";

                using (DataSetRecordSet rs = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(new Statement(sSql, new Dictionary<string, object> { { "@target", sRelevant } })))
                {
                    if (rs.Tables[0].Rows.Count > 0 && DateTime.TryParse(rs.Tables[0].Rows[0][0] as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)) lastRunTime = d;
                }

                TimersRunCache.Add(sRelevant, lastRunTime = lastRunTime ?? DateTime.MinValue);
            }

            bool run = false;
            lastRunTime = lastRunTime ?? DateTime.MinValue;

            if (month != null)
            {
                DateTime l = lastRunTime.Value;

                // Same-minute guard, so repeated polls within one minute fire at most once.
                if (l.Year == now.Year && l.Month == now.Month && l.Day == now.Day && l.Hour == now.Hour && l.Minute == now.Minute) return false;

                // With callIfMissed, a gap longer than the period fires at once, at any time of
                // day. A never-run timer starts at MinValue, so its first check always runs. Daily
                // example at 03:00, last run two days ago, checked at 10:15: the gap exceeds one
                // day, so it runs at 10:15. The next day the gap is under a day, so only 03:00
                // matches again.
                if (callIfMissed && now.Subtract(l) > new TimeSpan(366, 0, 0, 0)) { run = true; }
                else
                    run = (month == now.Month && day == now.Day && hour == now.Hour && minute == now.Minute);
            }
            else if (day != null)
            {
                DateTime l = lastRunTime.Value;

                if (l.Month == now.Month && l.Day == now.Day && l.Hour == now.Hour && l.Minute == now.Minute) return false;

                if (callIfMissed && now.Subtract(l) > new TimeSpan(31, 0, 0, 0)) { run = true; }
                else
                    run = (day == now.Day && hour == now.Hour && minute == now.Minute);
            }
            else if (weekday != null)
            {
                DateTime l = lastRunTime.Value;

                if (l.Day == now.Day && l.DayOfWeek == now.DayOfWeek && l.Hour == now.Hour && l.Minute == now.Minute) return false;

                if (callIfMissed && now.Subtract(l) > new TimeSpan(7, 0, 0, 0)) { run = true; }
                else
                    run = (weekday == (int)now.DayOfWeek && hour == now.Hour && minute == now.Minute);
            }
            else if (hour != null)
            {
                DateTime l = lastRunTime.Value;

                if (l.Day == now.Day && l.Hour == now.Hour && l.Minute == now.Minute) return false;

                if (callIfMissed && now.Subtract(l) > new TimeSpan(1, 0, 0, 0)) { run = true; }
                else
                    run = (hour == now.Hour && minute == now.Minute);
            }
            else if (minute != null)
            {
                DateTime l = lastRunTime.Value;

                if (l.Hour == now.Hour && l.Minute == now.Minute) return false;

                if (callIfMissed && now.Subtract(l) > new TimeSpan(1, 0, 0)) { run = true; }
                else
                    run = (minute == now.Minute);
            }

            if (!run) return false;
            // Formatted with invariant culture so the TryParse above reads it back the same way.
            string time = now.ToString(CultureInfo.InvariantCulture);

            // Replaces the row for this key before any rule executes, so the run counts as done
            // even if a rule later throws.
            DbConnectionPool.Pool().ExecuteNonQuery(
                new Statement("DELETE FROM T_CONF WHERE TARGET=@target; INSERT INTO T_CONF (M0, TARGET, VAL) VALUES (-1, @target, @now)", new Dictionary<string, object> { { "@target", sRelevant }, { "@now", time } }),
                timeout: 0);

            // Updated only after the database write succeeds. If the write throws, neither store
            // changes and the timer stays due.
            TimersRunCache[sRelevant] = now;

            return true;
        }
        #endregion

        /// <summary>
        /// Shared instance exposed through the scripting interface. Scheduling state lives in
        /// static fields, so every instance uses the same state.
        /// </summary>
        public static readonly ITimingApiScripting Instance = new TimingApi();
    }
}
