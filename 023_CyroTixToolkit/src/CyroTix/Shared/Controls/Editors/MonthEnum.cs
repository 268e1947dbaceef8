/*
 * The twelve months, numbered 1 through 12 in calendar order, so a month number from a date maps
 * straight to a member. Each month has a Lang attribute whose text is a number, a # sign and the
 * German month name.
 */
using CyroTix.MultiLang;

namespace CyroTix.Shared.Controls.Editors
{
    public enum MonthEnum
    {
        [Lang("48#Januar")]
        January = 1,
        [Lang("49#Februar")]
        February = 2,
        [Lang("50#März")]
        March = 3,
        [Lang("51#April")]
        April = 4,
        [Lang("52#Mai")]
        May = 5,
        [Lang("53#Juni")]
        June = 6,
        [Lang("54#Juli")]
        July = 7,
        [Lang("55#August")]
        August = 8,
        [Lang("56#September")]
        September = 9,
        [Lang("57#Oktober")]
        October = 10,
        [Lang("58#November")]
        November = 11,
        [Lang("59#Dezember")]
        December = 12
    }
}
