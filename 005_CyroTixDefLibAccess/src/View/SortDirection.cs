/*
 * Sort order choices with explicit values 0 to 2, where None means unsorted, each carrying a
 * localized label.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
	public enum SortDirection
	{
		[LangAttribute("2130#Keine Sortierung")]
		None = 0,

		[LangAttribute("2128#Aufsteigend")]
		Ascending = 1,

		[LangAttribute("2129#Absteigend")]
		Descending = 2,
	}
}
