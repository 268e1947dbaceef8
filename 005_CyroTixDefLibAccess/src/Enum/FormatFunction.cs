/*
 * Lists functions that can be applied to a date or time field before it is filtered. Each member
 * has a LangAttribute with a number-prefixed name and description. Every member except None also
 * has a FieldTypeAttribute that pairs a FieldType with a string.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using FieldTypeAttribute = CyroTix.DefLib.Access.Attributes.FieldTypeAttribute;

namespace CyroTix.DefLib.Access.Enum
{
	public enum FormatFunction
	{
		/// <summary>
		/// None is the only member without a FieldType attribute, and its description says it
		/// filters the field by a plain value.
		/// </summary>
		[LangAttribute("891#Standard", "2216#Filtert das Feld nach einem bestimmten Wert.")]
		None,

		[LangAttribute("2217#TAG", "2218#Filtert das Datum nach einem bestimmten Kalendertag.")]
		[FieldType(FieldType.Date, "DayNum")]
		Day,

		[LangAttribute("2219#WOCHENTAG", "2220#Filtert das Datum nach einem bestimmten Wochentag.")]
		[FieldType(FieldType.Date, "Day")]
		DayOfWeek,

		[LangAttribute("2221#MONAT", "2222#Filtert das Datum nach einem bestimmten Monat.")]
		[FieldType(FieldType.Date, "Months")]
		Month,

		[LangAttribute("2223#KALENDERWOCHE", "2224#Filtert das Datum nach einer bestimmten Kalenderwoche.")]
		[FieldType(FieldType.Date, "WeekNum")]
		WeekOfYear,

		/// <summary>
		/// Year, like the four time-of-day members below it, maps to FieldType.Number with an empty
		/// string. The other date parts map to FieldType.Date with a named string.
		/// </summary>
		[LangAttribute("2225#JAHR", "2226#Filtert das Datum nach einem bestimmten Jahr.")]
		[FieldType(FieldType.Number, "")]
		Year,

		[LangAttribute("9446#QUARTAL", "9447#Filtert das Datum nach einem bestimmten Quartal.")]
		[FieldType(FieldType.Date, "Quarter")]
		Quarter,

		[LangAttribute("9589#STUNDE", "9593#Filtert die Uhrzeit nach einer bestimmten Stunde (Gruppierung auf den Stundenanteil der Zeit 0 bis 23).")]
		[FieldType(FieldType.Number, "")]
		Hour,

		/// <summary>
		/// According to its description, 10:17 falls into group 1 and 10:45 into group 2.
		/// </summary>
		[LangAttribute("9590#HALBE STUNDE", "9594#Filtert die Uhrzeit nach einer bestimmten halben Stunde (Alle Zeiten von x:00 bis x:29 werden gruppiert zu 1, alle von x:30 bis x:59 zu 2).")]
		[FieldType(FieldType.Number, "")]
		HalfHour,

		[LangAttribute("9591#VIERTELSTUNDE", "9595#Filtert die Uhrzeit nach einer bestimmten Viertelstunde (Alle Zeiten von x:00 bis x:14 werden gruppiert zu 1, alle von x:15 bis x:29 zu 2 etc.).")]
		[FieldType(FieldType.Number, "")]
		QuarterHour,

		[LangAttribute("9592#MINUTE", "9596#Filtert die Uhrzeit nach einer bestimmten Minute (Gruppierung auf den Minutenanteil der Zeit 0 bis 59).")]
		[FieldType(FieldType.Number, "")]
		Minute,
	}
}
