namespace CyroTix.DefLib.Common.Enum
{
    /// <summary>
    /// Field numbers of the holiday and calendar tables (<see cref="DbObjects"/>), as their definitions give them.
    /// </summary>
    public enum Fields
    {
        /// <summary>Day type of a holiday entry (DefCat: 1 business day, 2 holiday).</summary>
        Table_Holidays_Field_FIdStateBusinessday = (int)FKenns.CalendarDayDefinitionBusinessDay,
        /// <summary>The calendar an entry belongs to: the parent id of the trans (the calendar's name).</summary>
        Table_Holidays_Field_FEntryCalendar = (int)FKenns.ParentId,
        /// <summary>Date of the holiday entry, in the holidays and in their view.</summary>
        View_Holidays_Extended_Field_FHolidayStend = (int)FKenns.CalendarDayDefinitionHoliday,
        /// <summary>Name of the calendar (its catalog id).</summary>
        Table_Calendar_Field_FShkCalendarIntName = (int)FKenns.ObjCatId,
        /// <summary>First day of the week (DefCat: 1 Sunday to 7 Saturday).</summary>
        Table_Calendar_Field_FIdFirstDayOfTheWeek = (int)FKenns.CalendarFirstDayOfWeek,
        /// <summary>Work week, one per day (DefCat: 1 business day, 2 day off).</summary>
        Table_Calendar_Field_FBSunday = (int)FKenns.CalendarWorkWeekSunday,
        Table_Calendar_Field_FBMonday = (int)FKenns.CalendarWorkWeekMonday,
        Table_Calendar_Field_FBTuesday = (int)FKenns.CalendarWorkWeekTuesday,
        Table_Calendar_Field_FBWednesday = (int)FKenns.CalendarWorkWeekWednesday,
        Table_Calendar_Field_FBThursday = (int)FKenns.CalendarWorkWeekThursday,
        Table_Calendar_Field_FBFriday = (int)FKenns.CalendarWorkWeekFriday,
        Table_Calendar_Field_FBSaturday = (int)FKenns.CalendarWorkWeekSaturday,
    }
}
