namespace CyroTix.DefLib.Common.Enum
{
    /// <summary>
    /// Table numbers of the holiday and calendar definitions (defx/db/2074.defdb, 2075.defdb, 2076.defdb);
    /// the calendar is the system catalog NamedTables.Calendar, the holidays are its trans.
    /// </summary>
    public enum DbObjects
    {
        /// <summary>Calendars (catalog): one record per calendar, keyed by its name.</summary>
        Table_CyroTixHb_Calendar = NamedTables.Calendar,
        /// <summary>Day definitions of a calendar (trans of the calendar): a date and whether it is a holiday.</summary>
        Table_CyroTixHb_Holidays = 2075,
        /// <summary>The holidays as a database view, with the holidays' field numbers.</summary>
        View_CyroTixHb_Holidays_Extended = 2076,
    }
}
