/*
 * Offers a shared static Instance whose ReadLangCache forwards to the Factory of its
 * UnityBasedFactory base, which is given an EmptyLangCacheFactory at construction.
 */
using CyroTix.Framework.Unity;

namespace CyroTix.MultiLang {
	internal class UnityLangCacheFactory: UnityBasedFactory<ILangCacheFactory>, ILangCacheFactory {
		internal static UnityLangCacheFactory Instance=new UnityLangCacheFactory();

		internal UnityLangCacheFactory(): base(new EmptyLangCacheFactory()) { }

		public string[] ReadLangCache(LHLangs lang) {
			return this.Factory.ReadLangCache(lang);
		}
	}
}
