/*
 * Serves a new array of the same three fixed strings as the cache for every language, whatever the
 * argument.
 */
namespace CyroTix.MultiLang
{
    public class EmptyLangCacheFactory : ILangCacheFactory
    {
        public string[] ReadLangCache(LHLangs lang)
        {
            return new[] { "Ja", "Nein", "BlaBla" };
        }
    }
}
