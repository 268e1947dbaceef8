/*
 * Declares how a caller obtains the cached string entries for one language.
 */
namespace CyroTix.MultiLang {
	public interface ILangCacheFactory {
		string[] ReadLangCache(LHLangs lang);
	}
}
