/*
 * Answers business-day questions for named calendars (holidays, weekend days, day type and first
 * day of the week) from static caches that all instances share. Each public query turns an empty
 * calendar name into the configured standard calendar. Under the lock of the cache it reads, the
 * query loads that cache on first use or after ClearCache. Holiday dates and weekday patterns come
 * from the calendar and holiday tables. A settings-based set stored under the empty-string key
 * serves as the fallback. A calendar can link to another, and the holiday and weekend checks
 * follow that chain; holiday is tested before weekend, so a holiday falling on a non-working
 * weekday reports Holiday.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Collection;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public class CalendarApi : ICalendarApi
    {
        /// <summary>
        /// True until LoadDayDefinitions finishes or finds the holiday definitions missing, and set
        /// again by ClearCache. It is read and written only while DaysByCalendar is locked.
        /// </summary>
        private static bool _loadDaysByCalendar = true;
        /// <summary>
        /// Maps a calendar name to its holiday dates, and every loaded flag is true. The
        /// empty-string key holds the holidays read from settings. This dictionary is also the lock
        /// object for the day cache, and ClearCache empties LinkedCalendars under it.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, SortedList<DateTime, bool>> DaysByCalendar = new ThreadSafeDictionary<string, SortedList<DateTime, bool>>();
        /// <summary>
        /// Load flag for the weekday cache, read and written only while WeekdaysByCalendar is
        /// locked.
        /// </summary>
        private static bool _loadWeekdaysByCalendar = true;
        /// <summary>
        /// Maps a calendar name to a flag per day of the week, where true means a working day. Each
        /// entry holds all seven days, so the indexer lookups in IsWeekend always find a value.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, SortedList<DayOfWeek, bool>> WeekdaysByCalendar = new ThreadSafeDictionary<string, SortedList<DayOfWeek, bool>>();
        /// <summary>
        /// A calendar gets an entry only when its stored first-day value matches a category member
        /// keyed 1 to 7.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, DayOfWeek> FirstDayOfWeekByCalendar = new ThreadSafeDictionary<string, DayOfWeek>();
        /// <summary>
        /// Maps a calendar name to the calendar it links to. Both loaders fill it and skip names
        /// already present, so whichever loader runs first sets the link.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, string> LinkedCalendars = new ThreadSafeDictionary<string, string>();

        /// <summary>
        /// The returned names include the empty-string entry for the settings-based holidays
        /// whenever that entry was loaded.
        /// </summary>
        public List<string> GetCalendars()
        {
            lock (DaysByCalendar)
            {
                if (_loadDaysByCalendar)
                    LoadDayDefinitions();

                return DaysByCalendar.Keys.ToList();
            }
        }

        /// <summary>
        /// Returns only the calendar's own dates, without linked calendars. The settings list is
        /// returned only for an unknown calendar, and an empty list only when neither entry exists.
        /// </summary>
        public List<DateTime> GetHolidays(string calendar = null)
        {
            if (string.IsNullOrEmpty(calendar))
                calendar = GetDefaultCalendar();

            lock (DaysByCalendar)
            {
                if (_loadDaysByCalendar)
                    LoadDayDefinitions();

                if (DaysByCalendar.TryGetValue(calendar, out SortedList<DateTime, bool> hd))
                    return hd.Keys.ToList();

                if (DaysByCalendar.TryGetValue(string.Empty, out hd))
                    return hd.Keys.ToList();
            }

            return new List<DateTime>();
        }
        /// <summary>
        /// A day is a business day when it is neither a holiday nor a weekend day. The two checks
        /// take their locks one after the other, not together.
        /// </summary>
        public bool IsBusinessDay(DateTime testDate, string calendar = null)
        {
            if (string.IsNullOrEmpty(calendar))
                calendar = GetDefaultCalendar();

            if (IsHoliday(testDate, calendar))
                return false;

            if (IsWeekend(testDate, calendar))
                return false;

            return true;
        }

        public bool IsHoliday(DateTime testDate, string calendar = null)
        {
            if (string.IsNullOrEmpty(calendar))
                calendar = GetDefaultCalendar();

            lock (DaysByCalendar)
            {
                if (_loadDaysByCalendar)
                    LoadDayDefinitions();

                if (DaysByCalendar.TryGetValue(calendar, out SortedList<DateTime, bool> hd))
                    if (hd.TryGetValue(testDate.Date, out bool isBusinessDay) && isBusinessDay)
                        return true;

                // The link chain is followed under this lock. It ends at a calendar that has no
                // link or at one already visited.
                if (IsHolidayInLinkedCalendar(testDate, calendar))
                    return true;

                // This fallback also runs for a known calendar whose own list and link chain did
                // not match, so a date in the settings list is a holiday for every calendar.
                if (DaysByCalendar.TryGetValue(string.Empty, out hd))
                    return hd.ContainsKey(testDate.Date);
            }

            return false;
        }

        public bool IsWeekend(DateTime testDate, string calendar = null)
        {
            if (string.IsNullOrEmpty(calendar))
                calendar = GetDefaultCalendar();

            lock (WeekdaysByCalendar)
            {
                if (_loadWeekdaysByCalendar)
                    LoadWeekDayDefinitions();

                // For a known calendar the day is a weekend day if its own flag is false or any
                // calendar along its link chain marks it non-working.
                if (WeekdaysByCalendar.TryGetValue(calendar, out SortedList<DayOfWeek, bool> wd))
                    return !wd[testDate.DayOfWeek] || IsIsWeekendInLinkedCalendar(testDate, calendar);

                if (IsIsWeekendInLinkedCalendar(testDate, calendar))
                    return true;

                // Without a settings pattern, an unknown calendar reports no weekend days at all.
                if (WeekdaysByCalendar.TryGetValue(string.Empty, out wd))
                    return !wd[testDate.DayOfWeek];
            }

            return false;
        }

        /// <summary>
        /// Walks the link chain starting from the given calendar. With A linking to B and B back to
        /// A, a check for A looks at B, then visited.Add(A) fails and the loop ends. A linked
        /// calendar with no cached dates is passed over, and the walk goes on to its own link.
        /// </summary>
        private bool IsHolidayInLinkedCalendar(DateTime testDate, string calendar)
        {
            HashSet<string> visited = new HashSet<string> { calendar };
            while (LinkedCalendars.TryGetValue(calendar, out string c) && visited.Add(c))
            {
                if (DaysByCalendar.TryGetValue(c, out SortedList<DateTime, bool> hd) && hd.ContainsKey(testDate.Date))
                    return true;
                calendar = c;
            }

            return false;
        }

        /// <summary>
        /// Walks the chain the same way as IsHolidayInLinkedCalendar with one difference: a linked
        /// calendar that has no weekday entry ends the walk with false instead of being skipped.
        /// </summary>
        private bool IsIsWeekendInLinkedCalendar(DateTime testDate, string calendar)
        {
            HashSet<string> visited = new HashSet<string> { calendar };
            while (LinkedCalendars.TryGetValue(calendar, out string c) && visited.Add(c))
            {
                if (!WeekdaysByCalendar.TryGetValue(c, out SortedList<DayOfWeek, bool> wd))
                    return false;
                if (!wd[testDate.DayOfWeek])
                    return true;
                calendar = c;
            }

            return false;
        }

        /// <summary>
        /// The order gives holiday precedence: a holiday on a non-working weekday returns Holiday,
        /// not Weekend.
        /// </summary>
        public CalendarDayType GetDayType(DateTime testDate, string calendar = null)
        {
            if (string.IsNullOrEmpty(calendar))
                calendar = GetDefaultCalendar();

            if (IsHoliday(testDate, calendar))
                return CalendarDayType.Holiday;

            if (IsWeekend(testDate, calendar))
                return CalendarDayType.Weekend;

            return CalendarDayType.BusinessDay;
        }

        /// <summary>
        /// Uses only the calendar's own entry, with no link or settings fallback, and otherwise the
        /// first day of the current culture.
        /// </summary>
        public DayOfWeek GetFirstDayOfWeek(string calendar = null)
        {
            if (string.IsNullOrEmpty(calendar))
                calendar = GetDefaultCalendar();

            lock (WeekdaysByCalendar)
            {
                if (_loadWeekdaysByCalendar)
                    LoadWeekDayDefinitions();

                if (FirstDayOfWeekByCalendar.TryGetValue(calendar, out DayOfWeek dayOfWeek))
                    return dayOfWeek;
            }
            
            return CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        }

        /// <summary>
        /// The calendar argument is not read; the rule always comes from the current culture.
        /// </summary>
        public CalendarWeekRule GetCalendarWeekRule(string calendar = null)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
        }

        /// <summary>
        /// Each cache is reset under its own lock and its flag is set, so the next query reloads
        /// from settings and the database.
        /// </summary>
        public void ClearCache()
        {
            lock (DaysByCalendar)
            {
                _loadDaysByCalendar = true;
                DaysByCalendar.Clear();
                LinkedCalendars.Clear();
            }

            lock (WeekdaysByCalendar)
            {
                _loadWeekdaysByCalendar = true;
                WeekdaysByCalendar.Clear();
                FirstDayOfWeekByCalendar.Clear();
            }
        }

        private void LoadDayDefinitions()
        {
            // Cleared first so that a reload after a load that stopped partway, for example on a
            // date parse error, starts empty. Such a failure leaves the flag set, and the next
            // query tries again.
            DaysByCalendar.Clear();

            // The setting value is passed to ReadSection together with "holidays". Each returned
            // key is parsed as yyyy.MM.dd, and ParseExact throws on any other form.
            string vfmHolidays = CallableFactory.Call<ISettingsApi>().ReadSettingsValue(
                "businessday", "country", "deutschland", "vfm");

            Dictionary<string, string> holidays = CallableFactory.Call<ISettingsApi>().ReadSection(vfmHolidays, "holidays");
            SortedList<DateTime, bool> dateList = new SortedList<DateTime, bool>();
            foreach (KeyValuePair<string, string> pair in holidays)
                dateList.Add(DateTime.ParseExact(pair.Key, "yyyy.MM.dd", null), true);
            DaysByCalendar.Add(string.Empty, dateList);

            DefDb defDb = DefUtils.DefDb((int)DbObjects.Table_CyroTixHb_Holidays);

            DefDb defDbMain = DefUtils.DefDb((int)DbObjects.View_CyroTixHb_Holidays_Extended);

            DefDb defDbCalendar = DefUtils.DefDb((int)DbObjects.Table_CyroTixHb_Calendar);

            // When any of the three definitions is missing, loading ends with only the
            // settings-based list and the flag cleared. It is not retried until ClearCache.
            if (defDbMain == null || defDb == null
                || defDbCalendar == null)
            {
                _loadDaysByCalendar = false;
                return;
            }

            // The English text of the category member keyed 2 on the state field is the value that
            // holiday rows are filtered by. It becomes null if any step in the chain is null.
            string valueBusinessDay = defDb.FieldsFId(
                (int)Fields.Table_Holidays_Field_FIdStateBusinessday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 2)?.Value?.ToString(LHLangs.English, false);

            foreach (StateTableReader reader in CallableFactory.Call<IFilterApi>().InternalRetrieveAll((int) DbObjects.Table_CyroTixHb_Calendar, -1, null, null))
            {
                string calendarName = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FShkCalendarIntName);

                // Selects this calendar's rows whose state equals that value and reads them
                // through the extended view, ordered by date.
                SqlArgSet whereFId = new SqlArgSet
                {
                    new FIdArg((int)Fields.Table_Holidays_Field_FEntryCalendar, calendarName),
                    new FIdArg((int)Fields.Table_Holidays_Field_FIdStateBusinessday, valueBusinessDay)
                };
                string where = FilterApiHelper.BuildAnd((int)DbObjects.Table_CyroTixHb_Holidays,
                    whereFId.Cast<FIdArg>().ToArray());

                FIdOrderSet orderFId = new FIdOrderSet
                {
                    new FIdOrder(DbOrder.Asc, (int) Fields.View_Holidays_Extended_Field_FHolidayStend)
                };

                StateTableReader[] holidayCalendarDates = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(
                    (int) DbObjects.Table_CyroTixHb_Holidays, (int) DbObjects.View_CyroTixHb_Holidays_Extended,
                    where, whereFId, orderFId);

                dateList = new SortedList<DateTime, bool>();
                foreach (StateTableReader holidayCalendarDate in holidayCalendarDates)
                {
                    DateTime? hd = holidayCalendarDate.ValueType<DateTime>(null,
                        (int)Fields.View_Holidays_Extended_Field_FHolidayStend);
                    // Rows without a date are skipped.
                    if (hd != null)
                        dateList.Add((DateTime)hd, true);
                }

                DaysByCalendar.Add(calendarName, dateList);

                // A link is read only when the table definition has the linked-calendar field and
                // the value is non-empty. ContainsKey stops the second loader from adding the same
                // calendar twice.
                if (reader.Key.DefDb().FieldsFId(FieldCalendar.LinkedCalendar) != null)
                {
                    string linkedCalendar = reader.Value<string>(null,
                        FieldCalendar.LinkedCalendar);
                    if (!string.IsNullOrEmpty(linkedCalendar) &&
                        !LinkedCalendars.ContainsKey(calendarName))
                    {
                        LinkedCalendars.Add(calendarName, linkedCalendar);
                    }
                }
            }

            // The flag is cleared only after every calendar row has been loaded.
            _loadDaysByCalendar = false;
        }

        private void LoadWeekDayDefinitions()
        {
            WeekdaysByCalendar.Clear();
            // The first-day map is rebuilt together with the weekday patterns, because both come
            // from the same calendar rows.
            FirstDayOfWeekByCalendar.Clear();

            SortedList<DayOfWeek, bool> weekDays = new SortedList<DayOfWeek, bool>();
            // The setting is a semicolon list whose parts 1 to 7 stand for Sunday to Saturday, and
            // "1" means a working day. Part 0 is not read, and fewer than eight parts make the
            // indexing throw. The default gives Sunday false, Monday to Friday true and Saturday
            // false.
            string vfmWeekDays = CallableFactory.Call<ISettingsApi>().ReadSettingsValue(
                    "businessday", "WeekdaysByCalendar", "1;0;1;1;1;1;1;0", "vfm");

            // An empty or blank setting adds no fallback pattern.
            if(vfmWeekDays.Trim() != string.Empty)
            {
                string[] days = vfmWeekDays.Split(';');
                weekDays.Add(DayOfWeek.Sunday, days[1].Trim() == "1");
                weekDays.Add(DayOfWeek.Monday, days[2].Trim() == "1");
                weekDays.Add(DayOfWeek.Tuesday, days[3].Trim() == "1");
                weekDays.Add(DayOfWeek.Wednesday, days[4].Trim() == "1");
                weekDays.Add(DayOfWeek.Thursday, days[5].Trim() == "1");
                weekDays.Add(DayOfWeek.Friday, days[6].Trim() == "1");
                weekDays.Add(DayOfWeek.Saturday, days[7].Trim() == "1");

                WeekdaysByCalendar.Add(string.Empty, weekDays);
            }

            DefDb defDbMain = DefUtils.DefDb((int)DbObjects.Table_CyroTixHb_Calendar);
            // Without the calendar table definition only the settings pattern is kept, and the
            // flag is cleared.
            if(defDbMain == null)
            {
                _loadWeekdaysByCalendar = false;
                return;
            }

            Field fieldFirstDay = defDbMain.FieldsFId((int)Fields.Table_Calendar_Field_FIdFirstDayOfTheWeek);

            // For each weekday field, the English text of the category member keyed 1 is the
            // stored value that marks that day as working.
            string valueSunday = defDbMain.FieldsFId(
                (int)Fields.Table_Calendar_Field_FBSunday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 1)?.Value?.ToString(LHLangs.English, false);

            string valueMonday = defDbMain.FieldsFId(
                (int)Fields.Table_Calendar_Field_FBMonday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 1)?.Value?.ToString(LHLangs.English, false);

            string valueTuesday = defDbMain.FieldsFId(
                (int)Fields.Table_Calendar_Field_FBTuesday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 1)?.Value?.ToString(LHLangs.English, false);

            string valueWednesday = defDbMain.FieldsFId(
                (int)Fields.Table_Calendar_Field_FBWednesday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 1)?.Value?.ToString(LHLangs.English, false);

            string valueThursday = defDbMain.FieldsFId(
                (int)Fields.Table_Calendar_Field_FBThursday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 1)?.Value?.ToString(LHLangs.English, false);

            string valueFriday = defDbMain.FieldsFId(
                (int)Fields.Table_Calendar_Field_FBFriday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 1)?.Value?.ToString(LHLangs.English, false);

            string valueSaturday = defDbMain.FieldsFId(
                (int)Fields.Table_Calendar_Field_FBSaturday)?.DefCat?.DefCatMembers?
                .FirstOrDefault(m => m.Key == 1)?.Value?.ToString(LHLangs.English, false);

            foreach (StateTableReader reader in CallableFactory.Call<IFilterApi>().InternalRetrieveAll((int)DbObjects.Table_CyroTixHb_Calendar, -1, null, null))
            {
                string calendarName = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FShkCalendarIntName);
                string firstDayOfWeekValue = reader.Value<string>(null, fieldFirstDay, null);
                // The row's stored first-day text is matched to a category member, and that
                // member's key minus one gives the DayOfWeek, so key 1 becomes Sunday and key 2
                // Monday. No match, or a key outside 1 to 7, leaves no entry.
                int? firstDayOfWeekId = fieldFirstDay?.DefCat?.DefCatMembers?
                    .FirstOrDefault(m => (string)(MultiLangString)m.Value == firstDayOfWeekValue)?.Key;

                if (firstDayOfWeekId != null && firstDayOfWeekId > 0 && firstDayOfWeekId < 8)
                {
                    FirstDayOfWeekByCalendar.Add(calendarName, (DayOfWeek)(firstDayOfWeekId - 1));
                }


                // A day is working only when the row's value equals the member text under
                // invariant-culture comparison. If both sides are null, the day counts as working.
                weekDays = new SortedList<DayOfWeek, bool>();
                string value = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FBSunday);
                weekDays.Add(DayOfWeek.Sunday, string.Equals(value, valueSunday, StringComparison.InvariantCulture));
                value = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FBMonday);
                weekDays.Add(DayOfWeek.Monday, string.Equals(value, valueMonday, StringComparison.InvariantCulture));
                value = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FBTuesday);
                weekDays.Add(DayOfWeek.Tuesday, string.Equals(value, valueTuesday, StringComparison.InvariantCulture));
                value = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FBWednesday);
                weekDays.Add(DayOfWeek.Wednesday, string.Equals(value, valueWednesday, StringComparison.InvariantCulture));
                value = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FBThursday);
                weekDays.Add(DayOfWeek.Thursday, string.Equals(value, valueThursday, StringComparison.InvariantCulture));
                value = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FBFriday);
                weekDays.Add(DayOfWeek.Friday, string.Equals(value, valueFriday, StringComparison.InvariantCulture));
                value = reader.Value<string>(null, (int)Fields.Table_Calendar_Field_FBSaturday);
                weekDays.Add(DayOfWeek.Saturday, string.Equals(value, valueSaturday, StringComparison.InvariantCulture));

                WeekdaysByCalendar.Add(calendarName, weekDays);

                // Same link rule as in LoadDayDefinitions.
                if (reader.Key.DefDb().FieldsFId(FieldCalendar.LinkedCalendar) != null)
                {
                    string linkedCalendar = reader.Value<string>(null,
                        FieldCalendar.LinkedCalendar);
                    if (!string.IsNullOrEmpty(linkedCalendar) &&
                        !LinkedCalendars.ContainsKey(calendarName))
                    {
                        LinkedCalendars.Add(calendarName, linkedCalendar);
                    }
                }
            }

            _loadWeekdaysByCalendar = false;
        }

        /// <summary>
        /// Read on every call without caching, from the first element of the access manager, in
        /// English.
        /// </summary>
        private string GetDefaultCalendar()
        {
            return SvoAccessManager.Instance()[0].StringEntry("Calendar.StandardCalendar", LHLangs.English);
        }
    }
}
