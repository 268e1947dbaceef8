using System.Collections.Generic;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;

namespace CyroTix.Toolkit.Extension
{
    public static class MultiLangStringExtensions
    {
        public static string LangValue(this MultiLangString? t, string lang)
        {
            // A null language falls back to the current thread's token language, and to "de" when
            // there is no token.
            lang = lang ?? (SecurityToken.FromThread() != null ? SecurityToken.FromThread().TwoLetterIsoName : "de");
            return LangValue(t, LangHelper.FromString(lang));
        }

        /// <summary>
        /// Fills each language slot from mls, falling back to defaultmls, and finally to an empty
        /// string. The loop bound includes one slot beyond LangCount.
        /// </summary>
        public static MultiLangString GetSetLanguages(this MultiLangString? mls, MultiLangString defaultmls)
        {
            var result = new string[LangHelper.LangCount + 1];
            for(var i = 0; i < LangHelper.LangCount + 1; i++)
            {
                result[i] = mls != null && !string.IsNullOrEmpty(mls[i]) ? mls[i] : (defaultmls != null && !string.IsNullOrEmpty(defaultmls[i])) ? defaultmls[i] : "";
            }
            return new MultiLangString(result);
        }

        /// <summary>
        /// Lists the indexes of the non-empty slots as LHLangs values; a null input gives an empty
        /// list.
        /// </summary>
        public static List<LHLangs> GetSetLanguageIds(this MultiLangString? mls)
        {
            var result = new List<LHLangs>();
            if (mls == null) return new List<LHLangs>();
            for (var i = 0; i < LangHelper.LangCount + 1; i++)
            {
                if (!string.IsNullOrEmpty(mls[i])) result.Add((LHLangs)i);
            }
            return result;
        }

        public static string LangValue(this MultiLangString? t, LHLangs lang)
        {
            // A null string yields the literal text "null", not an empty string.
            return t == null ? "null" : t.ToString(lang, false);
        }
    }
}
