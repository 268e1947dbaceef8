using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CyroTix.MultiLang;

namespace CyroTix.Vfm.Common.Types
{
    /// <summary>
    /// The definition of a date series: interval kind and length, start, end by count or by date,
    /// valid-day and correction rules, the day choices of weekly, monthly and yearly series, the
    /// months in view, the calendar and the update basis. Its definition string is a list of
    /// <c>Name=Value</c> pairs separated by <c>;</c> (invariant culture, dates as yyyy-MM-dd,
    /// enums by name, weekdays as the letters MTWRFSU); only this class writes and reads it.
    /// </summary>
    public class DateSeriesDefinition
    {
        private const string DateFormat = "yyyy-MM-dd";
        private const string WeekDayLetters = "UMTWRFS";
        /// <summary>The parts of the definition string in their order: the properties of these names, and WeekDays the chosen weekdays' letters.</summary>
        private static readonly string[] PartNames =
        {
            "IntervalType", "Intervall", "SerieStartDate", "SerieEndKindType", "SerieCount", "SerieEndDate", "ValidDayType",
            "ValidDayCorrType", "ViewInMonths", "Calendar", "PeriodicUpdateBasisPlanned", "PeriodicUpdateBasisChangeable",
            "DaylyDayType", "WeeklyDayType", "WeekDays", "WeeklyWorkingDay", "WeeklyWorkingOffDayNumber", "MonthlyDayType",
            "MonthlyFixDay", "MonthlyFixDayNumber", "MonthlyAnyDayNumber", "MonthlyAnyDayType", "MonthlyCalenderWeekNumber",
            "YearlyDayType", "YearlyAnyDayFixDate", "YearlyAnyDayFixDay", "YearlyAnyDayFixMonth", "YearlySpecialDayFixMonth",
            "YearlySpecialDayNumber", "YearlySpecialDayType", "YearlyCalendarMonthMonth", "YearlyCalendarWeekNumber"
        };
        private readonly bool[] _weekDays = new bool[7];
        private readonly bool _readFailed;

        /// <summary>
        /// A daily series with interval 1 starting today and without end.
        /// </summary>
        public DateSeriesDefinition()
        {
            Intervall = 1;
            SerieStartDate = DateTime.Today;
            SerieEndDate = DateTime.Today;
            MonthlyFixDayNumber = 1;
            MonthlyAnyDayNumber = DayNumberTypes.First;
            MonthlyCalenderWeekNumber = DayNumberTypes.First;
            WeeklyWorkingOffDayNumber = DayNumberTypes.First;
            YearlyAnyDayFixDay = 1;
            YearlyAnyDayFixMonth = Months.January;
            YearlyCalendarMonthMonth = Months.January;
            YearlyCalendarWeekNumber = 1;
            YearlySpecialDayFixMonth = Months.January;
            YearlySpecialDayNumber = DayNumberTypes.First;
        }

        /// <summary>
        /// Reads a definition string written by <see cref="GetDefinitionString"/>. A string that
        /// can't be read gives a definition whose <see cref="ValidDateSerie"/> is false.
        /// </summary>
        public DateSeriesDefinition(string definitionString) : this()
        {
            if (string.IsNullOrEmpty(definitionString))
            {
                _readFailed = true;
                return;
            }
            try
            {
                foreach (var part in definitionString.Split(';'))
                {
                    if (part.Length == 0) continue;
                    var eq = part.IndexOf('=');
                    if (eq < 0)
                    {
                        _readFailed = true;
                        return;
                    }
                    Read(part.Substring(0, eq), part.Substring(eq + 1));
                }
            }
            catch (FormatException)
            {
                _readFailed = true;
            }
            catch (ArgumentException)
            {
                _readFailed = true;
            }
        }

        public IntervalTypes IntervalType { get; set; }
        public int Intervall { get; set; }
        public DateTime SerieStartDate { get; set; }
        public SerieEndKindTypes SerieEndKindType { get; set; }
        public int SerieCount { get; set; }
        public DateTime SerieEndDate { get; set; }
        public ValidDayTypes ValidDayType { get; set; }
        public ValidDayCorrTypes ValidDayCorrType { get; set; }
        /// <summary>Months ahead of today that the series shows; 0 means no limit.</summary>
        public int ViewInMonths { get; set; }
        /// <summary>The calendar whose business days the valid-day rules use.</summary>
        public string Calendar { get; set; }
        public bool PeriodicUpdateBasisPlanned { get; set; }
        public bool PeriodicUpdateBasisChangeable { get; set; }

        public DaylyDayTypes DaylyDayType { get; set; }

        public WeeklyDayTypes WeeklyDayType { get; set; }
        public bool WeeklyWorkingDay { get; set; }
        public DayNumberTypes WeeklyWorkingOffDayNumber { get; set; }
        public bool Monday { get { return _weekDays[(int)DayOfWeek.Monday]; } set { _weekDays[(int)DayOfWeek.Monday] = value; } }
        public bool Tuesday { get { return _weekDays[(int)DayOfWeek.Tuesday]; } set { _weekDays[(int)DayOfWeek.Tuesday] = value; } }
        public bool Wednesday { get { return _weekDays[(int)DayOfWeek.Wednesday]; } set { _weekDays[(int)DayOfWeek.Wednesday] = value; } }
        public bool Thursday { get { return _weekDays[(int)DayOfWeek.Thursday]; } set { _weekDays[(int)DayOfWeek.Thursday] = value; } }
        public bool Friday { get { return _weekDays[(int)DayOfWeek.Friday]; } set { _weekDays[(int)DayOfWeek.Friday] = value; } }
        public bool Saturday { get { return _weekDays[(int)DayOfWeek.Saturday]; } set { _weekDays[(int)DayOfWeek.Saturday] = value; } }
        public bool Sunday { get { return _weekDays[(int)DayOfWeek.Sunday]; } set { _weekDays[(int)DayOfWeek.Sunday] = value; } }

        /// <summary>
        /// Days from the first day of the week (current culture) to the first chosen weekday.
        /// </summary>
        public int WeekdayNumber
        {
            get
            {
                var first = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                for (var i = 0; i < 7; i++)
                {
                    if (_weekDays[(first + i) % 7]) return i;
                }
                return 0;
            }
        }

        public MonthlyDayTypes MonthlyDayType { get; set; }
        public bool MonthlyFixDay { get; set; }
        public int MonthlyFixDayNumber { get; set; }
        public DayNumberTypes MonthlyAnyDayNumber { get; set; }
        public AnyDayTypes MonthlyAnyDayType { get; set; }
        public DayNumberTypes MonthlyCalenderWeekNumber { get; set; }

        public YearlyDayTypes YearlyDayType { get; set; }
        public bool YearlyAnyDayFixDate { get; set; }
        public int YearlyAnyDayFixDay { get; set; }
        public Months YearlyAnyDayFixMonth { get; set; }
        public Months YearlySpecialDayFixMonth { get; set; }
        public DayNumberTypes YearlySpecialDayNumber { get; set; }
        public AnyDayTypes YearlySpecialDayType { get; set; }
        public Months YearlyCalendarMonthMonth { get; set; }
        public int YearlyCalendarWeekNumber { get; set; }

        /// <summary>The part of the definition for its interval kind (this definition).</summary>
        public DateSeriesDefinition Current { get { return this; } }
        /// <summary>The monthly part of the definition (this definition).</summary>
        public DateSeriesDefinition Monthly { get { return this; } }
        /// <summary>The yearly part of the definition (this definition).</summary>
        public DateSeriesDefinition Yearly { get { return this; } }

        /// <summary>
        /// True when the day choice spans a whole week, calendar month or year, so a date's end
        /// follows from the definition.
        /// </summary>
        public bool IsDurationCalculatedByDefinition
        {
            get
            {
                switch (IntervalType)
                {
                    case IntervalTypes.Weekly:
                        return WeeklyDayType == WeeklyDayTypes.NoFixDay;
                    case IntervalTypes.Monthly:
                        return MonthlyDayType == MonthlyDayTypes.CalendarWeek || MonthlyDayType == MonthlyDayTypes.CalendarMonth;
                    case IntervalTypes.Yearly:
                        return YearlyDayType == YearlyDayTypes.CalendarWeek || YearlyDayType == YearlyDayTypes.CalendarMonth || YearlyDayType == YearlyDayTypes.CalendarYear;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// False when the definition string could not be read, the interval is below 1 or a count
        /// end has no dates.
        /// </summary>
        public bool ValidDateSerie
        {
            get { return !_readFailed && Intervall >= 1 && (SerieEndKindType != SerieEndKindTypes.Count || SerieCount > 0); }
        }

        /// <summary>The definition string, see <see cref="GetDefinitionString"/>.</summary>
        public string DefinitionString
        {
            get { return GetDefinitionString(); }
        }

        /// <summary>
        /// Chooses the one weekday of a weekly series.
        /// </summary>
        public void SetWeekDays(DayOfWeek day)
        {
            for (var i = 0; i < 7; i++) _weekDays[i] = false;
            _weekDays[(int)day] = true;
        }

        /// <summary>
        /// Writes the definition as <c>Name=Value;</c> pairs that the string constructor reads.
        /// </summary>
        public string GetDefinitionString()
        {
            var days = new StringBuilder();
            for (var i = 0; i < 7; i++)
            {
                if (_weekDays[i]) days.Append(WeekDayLetters[i]);
            }
            var pairs = new List<string>();
            foreach (var name in PartNames)
                pairs.Add(Pair(name, name == "WeekDays" ? days : typeof(DateSeriesDefinition).GetProperty(name).GetValue(this)));
            return string.Join(";", pairs);
        }

        /// <summary>
        /// A short text of the series in the session language, e.g. "Monatlich (2), 01.03.2024 - 12x".
        /// </summary>
        public string GetStringRepresentation()
        {
            return GetStringRepresentation(null);
        }

        /// <summary>
        /// A short text of the series in the given language (two-letter name); null is the
        /// session language.
        /// </summary>
        public string GetStringRepresentation(string langString)
        {
            var lang = langString == null ? (LHLangs?)null : LangHelper.FromString(langString);
            string kind;
            switch (IntervalType)
            {
                case IntervalTypes.Weekly:
                    kind = Translate(lang, "2098#Wöchentlich");
                    break;
                case IntervalTypes.Monthly:
                    kind = Translate(lang, "2099#Monatlich");
                    break;
                case IntervalTypes.Yearly:
                    kind = Translate(lang, "2100#Jährlich");
                    break;
                default:
                    kind = Translate(lang, "2097#Täglich");
                    break;
            }
            var culture = CultureInfo.CurrentCulture;
            if (langString != null)
            {
                try
                {
                    culture = CultureInfo.GetCultureInfo(langString);
                }
                catch (CultureNotFoundException)
                {
                }
            }
            var text = string.Format(culture, "{0} ({1}), {2:d}", kind, Intervall, SerieStartDate);
            switch (SerieEndKindType)
            {
                case SerieEndKindTypes.Count:
                    return text + string.Format(culture, " - {0}x", SerieCount);
                case SerieEndKindTypes.Untildate:
                    return text + string.Format(culture, " - {0:d}", SerieEndDate);
                default:
                    return text;
            }
        }

        private static string Translate(LHLangs? lang, string text)
        {
            return lang.HasValue ? LangHelper.T(lang.Value, text) : LangHelper.T(text);
        }

        private static string Pair(string name, object value)
        {
            string text;
            if (value is DateTime date) text = date.ToString(DateFormat, CultureInfo.InvariantCulture);
            else if (value is bool flag) text = flag ? "1" : "0";
            else text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            return name + "=" + text.Replace(";", string.Empty);
        }

        private void Read(string name, string value)
        {
            if (Array.IndexOf(PartNames, name) < 0)
                throw new FormatException("unknown part of a date series definition: " + name);
            if (name == "WeekDays")
            {
                for (var i = 0; i < 7; i++) _weekDays[i] = value.IndexOf(WeekDayLetters[i]) >= 0;
                return;
            }
            var property = typeof(DateSeriesDefinition).GetProperty(name);
            var type = property.PropertyType;
            if (type == typeof(int)) property.SetValue(this, Int(value));
            else if (type == typeof(DateTime)) property.SetValue(this, Date(value));
            else if (type == typeof(bool)) property.SetValue(this, value == "1");
            else if (type.IsEnum) property.SetValue(this, System.Enum.Parse(type, value));
            else property.SetValue(this, value.Length == 0 ? null : value);
        }

        private static int Int(string value)
        {
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static DateTime Date(string value)
        {
            return DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
