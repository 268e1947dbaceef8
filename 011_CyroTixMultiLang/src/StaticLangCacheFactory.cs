/*
 * Supplies ILangCacheFactory from static per-language classes, mapping each listed LHLangs value
 * to the Entries of its matching cache class. No state is kept between calls; each lookup is a
 * single switch. A language without a case, including a number cast to LHLangs that names no
 * member, falls back to an empty array instead of an exception.
 */
using CyroTix.Multilang.StaticCache;

namespace CyroTix.MultiLang {
	public class StaticLangCacheFactory: ILangCacheFactory {

		/// <summary>
		/// The result is either one language's Entries or an empty array, so callers can test
		/// Length to see whether any strings exist for that language.
		/// </summary>
		public string[] ReadLangCache(LHLangs lang) {

			switch(lang) {
				case LHLangs.Arabic: return StaticLangCacheAR.Entries;
				case LHLangs.Armenian: return StaticLangCacheHY.Entries;
				case LHLangs.Bosnian: return StaticLangCacheBS.Entries;
				case LHLangs.Bulgarian: return StaticLangCacheBG.Entries;
				case LHLangs.Chinese: return StaticLangCacheZH.Entries;
				case LHLangs.Croatian: return StaticLangCacheHR.Entries;
				case LHLangs.Czech: return StaticLangCacheCS.Entries;
				case LHLangs.Danish: return StaticLangCacheDA.Entries;
				case LHLangs.Dutch: return StaticLangCacheNL.Entries;
				case LHLangs.English: return StaticLangCacheEN.Entries;
				case LHLangs.Estonian: return StaticLangCacheET.Entries;
				case LHLangs.Finnish: return StaticLangCacheFI.Entries;
				case LHLangs.French: return StaticLangCacheFR.Entries;
				case LHLangs.German: return StaticLangCacheDE.Entries;
				case LHLangs.Hindi: return StaticLangCacheHI.Entries;
				case LHLangs.Hungarian: return StaticLangCacheHU.Entries;
				case LHLangs.Italian: return StaticLangCacheIT.Entries;
				case LHLangs.Japanese: return StaticLangCacheJA.Entries;
				case LHLangs.Polish: return StaticLangCachePL.Entries;
				case LHLangs.Portuguese: return StaticLangCachePT.Entries;
				case LHLangs.Romanian: return StaticLangCacheRO.Entries;
				case LHLangs.Russian: return StaticLangCacheRU.Entries;
				case LHLangs.Serbian: return StaticLangCacheSR.Entries;
				case LHLangs.Slovak: return StaticLangCacheSK.Entries;
				case LHLangs.Slovenian: return StaticLangCacheSL.Entries;
				case LHLangs.Spanish: return StaticLangCacheES.Entries;
				case LHLangs.Turkish: return StaticLangCacheTR.Entries;
				case LHLangs.Ukrainian: return StaticLangCacheUK.Entries;

				// A new zero-length array is made on every call, so unlisted languages give Length
				// 0 rather than throwing.
				default: return new string[0];
			}
		}

	}
}
