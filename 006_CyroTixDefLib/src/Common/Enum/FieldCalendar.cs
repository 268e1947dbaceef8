namespace CyroTix.DefLib.Common.Enum
{
    /// <summary>
    /// Field numbers of the calendar table (<see cref="DbObjects.Table_CyroTixHb_Calendar"/>) as plain int constants.
    /// </summary>
    public static class FieldCalendar
    {
        /// <summary>The calendar whose holidays and days off this calendar adds to its own (catalog field on the calendars).</summary>
        public const int LinkedCalendar = (int)FKenns.BelongTo;
    }
}
