/*
 * Translates text ids into localized strings, keeping one LHLang per language in a thread-safe
 * cache that the Instance overloads fill and return. Those overloads take the language from an
 * explicit value, a two-letter name, a security token, the client UI language or the installed UI
 * culture. The T overloads take an id as a number or as a leading "id#" prefix and look it up
 * through FromDb, which falls back to the default language. They then expand "~" into line breaks,
 * "@APPNAME@" into AppName and "@1", "@2"… into format arguments. EnumAttrToLangConvert maps an
 * enum value to its LangAttribute text, and LangFromNo and GetLangNo convert between languages and
 * three-digit number codes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;

namespace CyroTix.MultiLang
{
    public class LHLang
    {
        /// <summary>
        /// Holds one instance per language key; Instance(LHLangs) fills it lazily, and after Clear
        /// the next Instance calls build fresh objects.
        /// </summary>
        static readonly ThreadSafeDictionary<LHLangs, LHLang> Cache = new ThreadSafeDictionary<LHLangs, LHLang>();

        private static string _appName = "";
        /// <summary>
        /// Private so that instances come only through Instance(LHLangs); each creation is logged.
        /// </summary>
        private LHLang(LHLangs lang)
        {
            Lang = lang;
            LogWrapper.Write("LHLang(" + lang + ")", LogCategories.Info);
			// The static AppName gets its default only while no value has been set.
			if (string.IsNullOrEmpty(AppName))
				AppName = "lanrono";
        }

        public static string AppName
        {
            get { return _appName; }
            set { _appName = value; }
        }

        /// <summary>
        /// gibt die Sprache zurück
        /// </summary>
        public LHLangs Lang { get; }

        /// <summary>
        /// Liefert den Sprachtext zur Id
        /// </summary>
        /// <param name="lang"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        static string FromDb(LHLangs lang, long id)
        {
            // Looks the id up in the cache of the requested language; only a non-empty text counts
            // as found, and its markers are expanded here.
            if (LangCache.Instance(lang).T(id) is string result && result.Length > 0)
            {
                return result.Replace("~", "\r\n").Replace("@APPNAME@", AppName);
            }
            // A miss in a specific language retries once with LHLangs.Default, and a miss there
            // ends the recursion.
            if (lang != LHLangs.Default)
                return FromDb(LHLangs.Default, id);
            
            // The "NI" + id result marks a missing text; the T overloads test for this prefix to
            // fall back to the caller's text.
            return "NI" + id;
        }
        /// <summary>
        /// Liefert den Sprachtext zum Text
        /// </summary>
        /// <param name="text">Original-Text, davor steht optional der
        /// eingeklammerte Id, die andernfalls anhand des Sprachtexts ermittelt wird.
        /// Der Text kann optional Platzhalter für die Formatstrings enthalten.</param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string T(string text, params object[] parameters)
        {
            // Uses the language this instance was created for.
            return T(Lang, text, parameters);
        }


        public string T(long langId)
        {
            // The empty fallback makes an unknown id yield an empty string, or only the id prefix
            // when DebugIds is set.
            return T(Lang, langId, "");
        }


        /// <summary>
        /// debug
        /// </summary>
        public static bool DebugIds { get; set; }

        /// <summary>
        /// Liefert den Sprachtext zum Text
        /// </summary>
        /// <param name="lang"></param>
        /// <param name="text">Original-Text, davor steht der eingeklammerte Id
        /// </param>
        /// <param name="parameters">Der Text kann optional Platzhalter für die Formatstrings enthalten.</param>
        /// <returns></returns>
        public string T(LHLangs lang, string text, params object[] parameters)
        {
            // Null or empty text returns an empty string before any parsing.
            if (string.IsNullOrEmpty(text)) return "";

            var result = text;
            var pos = text.IndexOf('#');
            // Only a numeric prefix before the first '#' counts as an id: "12#Save" looks up id
            // 12, while "#Save" or "abc#Save" are used whole.
            if (pos > 0 && long.TryParse(text.Substring(0,pos), out var id))
            {
                // Ids below 1 return the original text unchanged, prefix included, with no marker
                // expansion or parameters.
                if ( id < 1 ) return text;
                var idTxt = FromDb(lang, id);
                // When the id is not found, the text after the '#' is the fallback, so "12#Save"
                // gives "Save".
                result = idTxt.StartsWith("NI" + id) ? text.Substring(pos+1) : idTxt;
                if (DebugIds)
                {
                    // Puts the id in front of the text, e.g. "[12] Save".
                    result = $"[{id}] {result}";
                }
            }
            // Expanded here because a fallback text, or a text without an id, has not passed
            // through FromDb.
            result = result.Replace("~", "\r\n").Replace("@APPNAME@", AppName);
            // Substitution runs only when arguments are given, so braces in texts without
            // parameters never reach string.Format.
            return parameters != null && parameters.Length > 0 ? ReplaceParameters(result, parameters) : result;
        }
        /// <summary>
        /// Same flow as the text overload, but the id is passed separately and text is used whole
        /// as the fallback.
        /// </summary>
        public string T(LHLangs lang, long id, string text, params object[] parameters)
        {
            var result = text;
            // For ids below 1 the fallback comes back without marker expansion or parameter
            // substitution.
            if (id < 1) return result;
            var idTxt = FromDb(lang, id);
            result = idTxt.StartsWith("NI" + id) ? text : idTxt;
            if (DebugIds)
            {
                result = $"[{id}] {result}";
            }
            result = result.Replace("~", "\r\n").Replace("@APPNAME@", AppName);
            return parameters != null && parameters.Length > 0 ? ReplaceParameters(result, parameters) : result;
        }
        public static LHLangs LangFromString(string language)
        {
            // Only the first two characters are passed, so "de-DE" becomes "de"; null or empty is
            // passed as an empty string, and any other value needs at least two characters.
            return LangHelper.FromString(string.IsNullOrEmpty(language) ? "" : language.Substring(0, 2));
        }
        /// <summary>
        /// Two-letter name of this instance's language, as produced by LangHelper.
        /// </summary>
        public string TwoLetterIsoName => LangHelper.ToString(Lang);

        private string ReplaceParameters(string str, params object[] parameters)
        {
            var nres = str;
            // ersetze platzhalter
            for (int i = 0; i < parameters.Length; i++)
                nres = nres.Replace("@" + (i + 1), "{" + i + "}");
            // baue string
            try
            {
                return string.Format(nres, parameters);
            }
            catch (Exception x)
            {
                // If formatting throws, the error and argument count are logged and the text is
                // returned with its "@n" placeholders untouched.
                LogWrapper.LogException(x, "falsche Parameteranzahl (" + parameters.Length + "):\r\n" + str, LogCategories.Error);
                return str;
            }
        }

        /// <summary>
        /// clears the cache
        /// </summary>
        public static void Clear()
        {
            // Drops all cached instances; references already handed out stay usable and keep their
            // language.
            Cache.Clear();
        }

        #region Static instance init

        /// <summary>
        /// Holt die Sprachklasse für die Sprache
        /// </summary>
        /// <param name="twoLetterIsoname"></param>
        /// <returns></returns>
        public static LHLang Instance(string twoLetterIsoname)
        {
            // Goes through LangFromString, so only the first two letters of the name matter.
            return Instance(LangFromString(twoLetterIsoname));
        }

        /// <summary>
        /// Holt die Sprachklasse für das Token
        /// </summary>
        public static LHLang Instance(SecurityToken token = null)
        {
            // Without an explicit token, the one attached to the current thread is used.
            token = token ?? SecurityToken.FromThread();
            if (token != null)
                return Instance(token.TwoLetterIsoNameUi);

            // Without any token the client UI language is preferred, and the machine's installed
            // UI culture is the last resort.
            if (LangHelper.ClientUiLang != null)
            {
                return Instance((LHLangs)LangHelper.ClientUiLang);
            }
            return Instance(LangHelper.FromString(CultureInfo.InstalledUICulture.TwoLetterISOLanguageName));
        }

        /// <summary>
        /// Holt die Sprachklasse für die Sprache. Legt diese neu an, falls notwendig
        /// </summary>
        /// <param name="langs"></param>
        /// <returns></returns>
        public static LHLang Instance(LHLangs langs)
        {
			// Default is mapped to the display language before the lookup, so no instance is
			// stored under Default.
			if (langs == LHLangs.Default)
                langs = LangHelper.DisplayLanguage();

			// Creates and stores an instance on the first request for a language; later requests
			// get the cached one.
			return Cache.TryGetValueOrCreate(langs, () => new LHLang(langs));

        }
        #endregion

        /// <summary>
        /// Konvertiert die Attribute zum angezeigten Wert
        /// </summary>
        public object EnumAttrToLangConvert(object value, object parameter)
        {
            // Null, or a value whose string form is empty, yields null.
            if (value == null || value.ToString() == "") return null;
            try
            {
                try
                {
                    // Finds the public static field, i.e. the enum member, whose value equals the
                    // given one; both sides are unboxed as int, and if that throws, the inner
                    // catch makes the method return value.ToString().
                    var fi = value.GetType().UnderlyingSystemType.GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Static).
                        FirstOrDefault(x => (int)x.GetValue(null) == (int)value);
                    // A value matching no member returns null.
                    if (fi == null) return null;
                    var obj = fi.GetCustomAttributes(typeof(LangAttribute), false).FirstOrDefault();
                    if (obj is LangAttribute)
                    {
                        // parameter selects which entry of the attribute's Keys to use, 0 when
                        // absent; parameter "1" picks the second key.
                        var nr = parameter == null ? 0 : int.Parse(parameter.ToString());
                        var keys = (obj as LangAttribute).Keys[nr];
                        // A purely numeric key is an id and is translated with "??" as the text
                        // shown when that id is missing.
                        if (long.TryParse(keys, out var longv))
                        {
                            return T(Lang, longv, "??");
                        }
                        // A key containing '#' goes through the "id#text" parsing of T, and any
                        // other key is shown as written.
                        return keys.Contains("#") ? T(Lang, keys) : keys;
                    }
                }
                catch
                {
                }
                // Reached when the member has no LangAttribute or a step above threw.
                return value.ToString();
            }
            catch
            {
                return null;
            }
        }
        public static object EnumAttrToLangConvert(SecurityToken securityToken, object value, object parameter)
        {
            // Resolves the instance from the token, or from thread and machine settings when the
            // token is null.
            return Instance(securityToken).EnumAttrToLangConvert(value, parameter);
        }

        /// <summary>
        /// Versucht die Sprache aus einem Sprachen-Code zu ermitteln
        /// </summary>
        /// <param name="languageNo"></param>
        /// <returns></returns>
        public static LHLangs LangFromNo(string languageNo)
        {
            // Null, empty and "001" all map to the main language, while unknown codes give
            // LHLangs.Default.
            if (string.IsNullOrEmpty(languageNo)) return LangHelper.MainLang();
            switch (languageNo)
            {
                case "001":
                    return LangHelper.MainLang();
                case "002":
                    return LHLangs.English;
                case "003":
                    return LHLangs.French;
                case "004":
                    return LHLangs.Spanish;
                case "005":
                    return LHLangs.Russian;
                case "006":
                    return LHLangs.Chinese;
                case "007":
                    return LHLangs.Turkish;
                case "008":
                    return LHLangs.Italian;
                case "009":
                    return LHLangs.Polish;
                case "010":
                    return LHLangs.Portuguese;
                case "011":
                    return LHLangs.Croatian;
                case "012":
                    return LHLangs.Bulgarian;
                case "013":
                    return LHLangs.Estonian;
                case "014":
                    return LHLangs.Finnish;
                case "015":
                    return LHLangs.Arabic;
                case "016":
                    return LHLangs.Slovak;
                case "017":
                    return LHLangs.Slovenian;
                case "018":
                    return LHLangs.Czech;
                case "019":
                    return LHLangs.Ukrainian;
                case "020":
                    return LHLangs.Hungarian;
                    case "030":
                    return LHLangs.Japanese;
                case "022":
                    return LHLangs.German;
                case "023":
                    return LHLangs.Danish;
                case "024":
                    return LHLangs.Dutch;
                case "025":
                    return LHLangs.Serbian;
                case "026":
                    return LHLangs.Romanian;
                case "027":
                    return LHLangs.Bosnian;
                case "028":
                    return LHLangs.Armenian;
                case "029":
                    return LHLangs.Hindi;
                default:
                    return LHLangs.Default;
            }
        }

        /// <summary>
        /// Liefert den Sprachennummer-Code zur übergebenen Sprache
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string GetLangNo(LHLangs lang)
        {
            // Converts to the two-letter name first and delegates to the string overload.
            return GetLangNo(LangHelper.ToString(lang));
        }
        /// <summary>
        /// Liefert den Sprachennummer-Code zur übergebenen Sprache
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static string GetLangNo(string language)
        {
            var token = SecurityToken.FromThread();
            // The current token's main language has no code and yields an empty string; LangFromNo
            // maps an empty code to LangHelper.MainLang().
            if (token != null && token.MainLanguage == language)
                return "";

            // Unlisted names also give an empty string; the numbers are the same codes LangFromNo
            // reads.
            switch (language)
            {
                case "en":
                    return "002";
                case "fr":
                    return "003";
                case "es":
                    return "004";
                case "ru":
                    return "005";
                case "zh":
                    return "006";
                case "tr":
                    return "007";
                case "it":
                    return "008";
                case "pl":
                    return "009";
                case "pt":
                    return "010";
                case "hr":
                    return "011";
                case "bg":
                    return "012";
                case "et":
                    return "013";
                case "fi":
                    return "014";
                case "ar":
                    return "015";
                case "sk":
                    return "016";
                case "sl":
                    return "017";
                case "cs":
                    return "018";
                case "uk":
                    return "019";
                case "hu":
                    return "020";
                case "ja":
                    return "030";
                case "de":
                    return "022";
                case "da":
                    return "023";
                case "nl":
                    return "024";
                case "sr":
                    return "025";
                case "ro":
                    return "026";
                case "bs":
                    return "027";
                case "hy":
                    return "028";
                case "hi":
                    return "029";
                default:
                    return "";
            }
        }
    }
}
