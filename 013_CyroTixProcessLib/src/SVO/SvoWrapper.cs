/*
 * Caches SVO option values in one process-wide thread-safe dictionary, keyed by the current
 * thread's install id, the package id, target, parameter text and language. Both public method
 * pairs normalise the language, build the same key and, on a miss, fetch the value through the
 * package's SVO access manager, so they share entries. ClearCache empties the cache for every
 * install at once.
 */
using ZalroNor.Context;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Common;
using CyroTix.Framework.Model;
using CyroTix.Framework.Reflection;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.DynamicObjects;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Process.Lib.SVO
{
    public static class SvoWrapper
    {
        private static readonly ThreadSafeDictionary<string, SvoValueWrapper> SvoOptions =
            new ThreadSafeDictionary<string, SvoValueWrapper>();

        public static void ClearCache()
        {
            // Drops entries for all installs and packages; the next request for each key calls the
            // access manager again.
            SvoOptions.Clear();
        }

        /// <param name="additionalInfo">Specific value of an SVO - be used to retrieve deep information</param>
        public static object GetOptionValueWithPackageId(string targetString, int packageId, object additionalInfo,
            string langString, DynamicConfigurationModel conf = null)
        {
            return GetOptionValueWithPackageIdBrick(null, targetString, packageId, additionalInfo, langString, conf);
        }

        public static object GetOptionValueWithPackageIdBrick(IAppContext ctxt, string targetString, int packageId,
            object additionalInfo, string langString, DynamicConfigurationModel conf = null)
        {
            // An empty or null language falls back to LHLangs.Default, and the main language is folded
            // onto it as well, so both share one cache entry.
            var lang = string.IsNullOrEmpty(langString) ? LHLangs.Default : LangHelper.FromString(langString);
            if (lang == LangHelper.MainLang())
            {
                lang = LHLangs.Default;
            }

            // Only the ToString text of additionalInfo enters the key, so two objects with equal
            // text share one entry.
            string parameterString = additionalInfo != null ? additionalInfo.ToString() : null;
            var key = SecurityToken.FromThread().InstallId + "/" + packageId + "/" + targetString + "/" +
                      parameterString + "/" + lang;
            // The factory runs only on a miss; the cached wrapper's GetValueCopy supplies the
            // result, and ?. turns a null wrapper into a null result.
            return SvoOptions.TryGetValueOrCreate(key,
                () => SvoAccessManager.Instance()[packageId].GetEditorAndValue(targetString, lang, parameterString))
                ?.GetValueCopy();
        }

        public static object GetClassicSvoGenValue(string targetString, int packageId, object additionalInfo,
            string langString, DynamicConfigurationModel conf = null)
        {
            return GetClassicSvoGenValueBrick(null, targetString, packageId, additionalInfo, langString, conf);
        }

        public static object GetClassicSvoGenValueBrick(IAppContext ctxt, string targetString, int packageId,
            object additionalInfo, string langString, DynamicConfigurationModel conf = null)
        {
            // Same normalisation, key and lookup as GetOptionValueWithPackageIdBrick, so a value
            // cached by either method is returned by the other.
            var lang = string.IsNullOrEmpty(langString) ? LHLangs.Default : LangHelper.FromString(langString);
            if (lang == LangHelper.MainLang())
            {
                lang = LHLangs.Default;
            }

            string parameterString = additionalInfo != null ? additionalInfo.ToString() : null;
            var key = SecurityToken.FromThread().InstallId + "/" + packageId + "/" + targetString + "/" +
                      parameterString + "/" + lang;
            return SvoOptions.TryGetValueOrCreate(key,
                () => SvoAccessManager.Instance()[packageId].GetEditorAndValue(targetString, lang, parameterString))
                ?.GetValueCopy();
        }
    }
}
