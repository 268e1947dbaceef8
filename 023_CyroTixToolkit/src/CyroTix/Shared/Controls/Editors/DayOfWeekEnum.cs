/*
 * Weekdays, each with a Lang attribute. Numbering starts at Sunday as 0 and Monday as 1, as
 * System.DayOfWeek does, so casting between the two keeps the day.
 */
using CyroTix.MultiLang;

namespace CyroTix.Shared.Controls.Editors
{
    public enum DayOfWeekEnum
    {
        [Lang("41#Montag")]
        Monday = 1,
        [Lang("42#Dienstag")]
        Tuesday = 2,
        [Lang("43#Mittwoch")]
        Wednesday = 3,
        [Lang("44#Donnerstag")]
        Thursday = 4,
        [Lang("45#Freitag")]
        Friday = 5,
        [Lang("46#Samstag")]
        Saturday = 6,
        [Lang("47#Sonntag")]
        Sunday = 0
    }
}
