/*
 * Holds a public static string array, Entries, that starts empty and can be reassigned.
 */
namespace CyroTix.Multilang.StaticCache
{
	public static class StaticLangCacheDE
	{
		public static string[] Entries = new string[0];
	}
}
