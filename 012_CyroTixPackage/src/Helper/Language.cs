using System.Collections.Generic;
using System.Text.RegularExpressions;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Framework.Session;
using CyroTix.Package.Server;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Package.Helper
{
    /// <summary>
    /// Returns, for one language, a map from package id to that package's map of text id to text.
    /// </summary>
    public delegate IReadOnlyDictionary<int, IReadOnlyDictionary<int, string>> PackageLanguageResolveDelegate(LHLangs lang);

    public static class Language
    {
        /// <summary>
        /// Deklaration des RegEx für das XC-Language tag. [paketid]#[ids]#[text] - "[paketid]#" ist optional
        /// </summary>
        private static readonly Regex LangString = new Regex(@"^([0-9]+)#(.*)$", RegexOptions.Compiled);
        /// <summary>
        /// Lazy quantifier; with the anchored "#" it still takes the whole leading digit run, e.g.
        /// "12#Text" gives id 12 and text "Text".
        /// </summary>
        private static readonly Regex IdOnly = new Regex(@"^([0-9]+?)#(.*)$", RegexOptions.Compiled);
        /// <summary>
        /// Tried before IdOnly, since "5#12#Text" also matches IdOnly with id 5 and text "12#Text".
        /// </summary>
        private static readonly Regex PackAndId = new Regex(@"^([0-9]+?)#([0-9]+?)#(.*)$", RegexOptions.Compiled);

        /// <summary>
        /// delegate um die aktuell laufenpaketsprache aufzulösen
        /// </summary>
        public static PackageLanguageResolveDelegate PackageResolver { get; set; } = (l) =>
         CallableFactory.Call<IPackageApi>().GetLangValues(SecurityToken.InstallIdFromThread(), l);

        /// <summary>
        /// Liefert den language wert zurück
        /// </summary>
        /// <param name="package">paketid</param>
        /// <param name="langId">id</param>
        /// <param name="lang">spache</param>
        /// <returns></returns>
        private static string GetLangValue(int package, int langId, LHLangs lang = LHLangs.German)
        {
            // Calls the resolver on every lookup, so a remote resolver is queried once per
            // translated string.
            if (!PackageResolver(lang).TryGetValue(package, out var packValue))
                return "";
            if (!packValue.TryGetValue(langId, out var value))
                return "";
            return value;
        }

        /// <summary>
        /// übersetzt den string gesichert für gütligkeit des parameters
        /// </summary>
        /// <param name="packageId">packageid</param>
        /// <param name="text">text</param>
        /// <param name="lang">sprache</param>
        /// <returns>langauge text</returns>
        public static string TranslatePackageStringSecure(int packageId, string text, LHLangs lang)
        {
            // Only strings starting with digits and "#" are passed on; a plain numeric string like
            // "42" is returned unchanged here, unlike in TranslatePackageString.
            if (string.IsNullOrEmpty(text))
                return text;
            if (LangString.IsMatch(text))
                return TranslatePackageString(packageId, text, lang);
            return text;
        }

        /// <summary>
        /// uebersetzt den Langauge-Tag in den passenden Text.
        /// </summary>
        /// <param name="packageId">Paketid aus der BusinessApi.PackageId</param>
        /// /// <param name="text">Ausgangstext</param>
        /// /// <param name="lang">Langauge-Tag in dem der Rückgabewert sein soll. Standard ist 1='Deutsch'</param>
        /// <returns>Übersetzer Text auf grund des Langauge-Tags</returns>
        public static string TranslatePackageString(int packageId, string text, LHLangs lang)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            string result = text;
            int id;
            var res = PackAndId.Matches(text);
            // An embedded package id overrides the packageId argument.
            if (res.Count == 1 && res[0].Groups.Count == 4)
            {
                // int.Parse throws OverflowException when the digit run exceeds int.MaxValue, e.g.
                // "99999999999#x".
                packageId = int.Parse(res[0].Groups[1].Value);
                id = int.Parse(res[0].Groups[2].Value);
                result = res[0].Groups[3].Value;
            }
            else
            {
                res = IdOnly.Matches(text);
                if (res.Count == 1 && res[0].Groups.Count == 3)
                {
                    id = int.Parse(res[0].Groups[1].Value);
                    result = res[0].Groups[2].Value;
                }
                else
                {
                    // Text without a tag and not numeric is returned as is, without brackets.
                    if (!result.IsNumeric()) return result;
                    id = int.Parse(result);
                }
            }
            var langResult = GetLangValue(packageId, id, lang);
            // Missing translation: the text part is shown in brackets, e.g. "12#Save" gives
            // "[Save]", while an empty text part stays "". A found translation has each "~" turned
            // into a line break.
            return string.IsNullOrEmpty(langResult) ? string.IsNullOrEmpty(result) ? result : "[" + result + "]" : langResult.Replace("~", "\r\n");
        }
    }
}
