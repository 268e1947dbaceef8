/*
 * Numbered language identifiers start at one, so zero matches no member.
 */
namespace CyroTix.MultiLang
{
	// languages:
	public enum LHLangs
	{
		Default = 1,
		English,
		French,
		Spanish,
		Russian,
		Chinese,
		Turkish,
		Italian,
		Polish,
		Portuguese,
		Croatian,
		Bulgarian,
		Estonian,
		Finnish,
		Arabic,
		Slovak,
		Slovenian,
		Czech,
		Ukrainian,
		Hungarian,
		/// <summary>
		/// Hungarian is 20, so no member has 21, and the values continue from 22 to Japanese at 30.
		/// </summary>
		German = 22,
		Danish,
		Dutch,
		Serbian,
		Romanian,
		Bosnian,
		Armenian,
		Hindi,
		Japanese,
	}
}
