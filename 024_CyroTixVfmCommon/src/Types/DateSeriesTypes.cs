namespace CyroTix.Vfm.Common.Types
{
    /// <summary>
    /// The interval kind of a date series. Daily and YearlyAny are the names older callers use.
    /// </summary>
    public enum IntervalTypes
    {
        Dayly = 0,
        Daily = Dayly,
        Weekly = 1,
        Monthly = 2,
        Yearly = 3,
        YearlyAny = Yearly
    }

    /// <summary>
    /// How a series ends: never, after a number of dates or at a date.
    /// </summary>
    public enum SerieEndKindTypes
    {
        NoEnd = 0,
        Count = 1,
        Untildate = 2,
        Fix = Untildate,
        SerieEndDate = Untildate
    }

    /// <summary>
    /// Which days are valid dates: any day, business days only or non-business days only.
    /// </summary>
    public enum ValidDayTypes
    {
        Ignore = 0,
        Any = Ignore,
        AllDays = Ignore,
        BusinessDay = 1,
        WorkDay = BusinessDay,
        Workday = BusinessDay,
        WorkingDays = BusinessDay,
        NotBusinessDay = 2,
        FreeDay = NotBusinessDay,
        NonWorkday = NotBusinessDay,
        HoliDays = NotBusinessDay
    }

    /// <summary>
    /// What happens to a date that is not valid: dropped, moved back, moved forward or moved to
    /// the nearest valid day.
    /// </summary>
    public enum ValidDayCorrTypes
    {
        None = 0,
        Skip = None,
        Previus = 1,
        Earlier = Previus,
        Forwards = 2,
        Later = Forwards,
        Next_or_Previus = 3,
        Nearest = Next_or_Previus,
        Previus_or_Next = 4,
        BeforeIgnore = 5,
        AfterIgnore = 6
    }

    /// <summary>
    /// The days a daily series counts: every day, business days or non-business days.
    /// </summary>
    public enum DaylyDayTypes
    {
        NoFixDay = 0,
        AnyDay = NoFixDay,
        Normal = NoFixDay,
        Last = NoFixDay,
        WorkingDay = 1,
        OnlyWorkingDays = WorkingDay,
        BusinessDay = WorkingDay,
        NextWorkday = WorkingDay,
        FreeDay = 2,
        NoneWorkingDays = FreeDay,
        Holiday = FreeDay,
        PreviousWorkday = FreeDay
    }

    /// <summary>
    /// The day choice of a weekly series: from the start date, on chosen weekdays, on the n-th
    /// working or free day of the week, or the whole week.
    /// </summary>
    public enum WeeklyDayTypes
    {
        FromFirst = 0,
        FixCalculation = 1,
        FromSerieDateValue = FixCalculation,
        Monday = FixCalculation,
        WeekdayCalculation = 2,
        Sunday = WeekdayCalculation,
        NoFixDay = 3,
        WholeWeek = NoFixDay
    }

    /// <summary>
    /// The day choice of a monthly series: from the start date, a fixed or n-th day, a calendar
    /// week or the whole calendar month.
    /// </summary>
    public enum MonthlyDayTypes
    {
        FromFirst = 0,
        FixCalculation = 1,
        FromSerieDateValue = FixCalculation,
        First = FixCalculation,
        CalendarWeek = 2,
        LastWeek = CalendarWeek,
        CalendarMonth = 3,
        LastDay = CalendarMonth
    }

    /// <summary>
    /// The day choice of a yearly series: from the start date, a fixed or n-th day, a calendar
    /// week, a calendar month or the whole calendar year.
    /// </summary>
    public enum YearlyDayTypes
    {
        FromFirst = 0,
        FixCalculation = 1,
        FromSerieDateValue = FixCalculation,
        FirstWorkday = FixCalculation,
        CalendarWeek = 2,
        LastWeek = CalendarWeek,
        CalendarMonth = 3,
        LastDay = CalendarMonth,
        CalendarYear = 4,
        SameDate = CalendarYear
    }

    /// <summary>
    /// The n-th of a kind inside an interval; next to last is 5 and last is 6.
    /// </summary>
    public enum DayNumberTypes
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        NextToLast = 5,
        Last = 6
    }

    /// <summary>
    /// The kind of day counted inside an interval: a weekday (first day is Monday), any working
    /// day or any free day.
    /// </summary>
    public enum AnyDayTypes
    {
        FirstDay = 0,
        SecondDay = 1,
        ThirdDay = 2,
        FourthDay = 3,
        FifthDay = 4,
        SixthDay = 5,
        SeventhDay = 6,
        AnyWorkDay = 7,
        AnyFreeDay = 8
    }

    /// <summary>
    /// The months of the year, January is 1.
    /// </summary>
    public enum Months
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
