/*
 * Maps languages between the LHLangs enum, two-letter codes, locale names, cultures and regions,
 * and resolves which language applies from the SecurityToken on the current thread. FromString and
 * ToString are the shared conversions that most other members go through. GetLangOffset and
 * GetLangFromFId encode a language in a field id as a multiple of LanguageOffset added to a core
 * id. Members that read SecurityToken.FromThread() without a null check need a token on the
 * calling thread; ToString, DisplayLanguage and MainLang fall back when there is none.
 */
using System;
using System.Globalization;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Framework.Util;

namespace CyroTix.MultiLang
{
    public static class LangHelper
    {
        /// <summary>
        /// All enum values except Default, in the order Enum.GetValues returns them, which is
        /// ascending by underlying value. It must stay declared above AllLanguagesTwoLetter, whose
        /// initializer reads it, because static initializers run in textual order.
        /// </summary>
        private static readonly LHLangs[] AllEnumLanguages = ((LHLangs[])Enum.GetValues(typeof(LHLangs))).Where(x => x != LHLangs.Default).ToArray();
        
        public static LHLangs[] AllLanguages
        {
            // Returns the shared array itself, so every caller sees and could change the same
            // instance.
            get { return AllEnumLanguages; }
        }

        /// <summary>
        /// Full locale names offered as choices; each one has a matching description key in
        /// GetLocaleDescription.
        /// </summary>
        public static string[] AllSupportedLocales { get; } = new []
        {
            "de-DE","de-AT", "de-CH", "de-LU", "de-LI",
            "en-US", "en-GB",
            "fr-FR", "fr-CH",
            "es-ES",
            "ru-RU",
            "zh-CN", "zh-SG", "zh-TW",
            "tr-TR",
            "it-IT", "it-CH",
            "pl-PL",
            "pt-BR", "pt-PT",
            "hr-HR",
            "bg-BG",
            "et-EE",
            "fi-FI",
            "ar-DZ", "ar-BH", "ar-EG", "ar-IQ", "ar-JO", "ar-KW", "ar-LB", "ar-LY", "ar-MA", "ar-OM", "ar-QA", "ar-SA", "ar-SY", "ar-TN", "ar-AE", "ar-YE",
            "sk-SK",
            "sl-SI",
            "cs-CZ",
            "uk-UA",
            "hu-HU",
            "da-DK",
            "nl-BE", "nl-NL",
            "ro-RO",
            "hy-AM",
            "hi-IN"
        };

        public static int LangCount
        {
            // Adding 1 puts Default back into the count that AllEnumLanguages leaves out.
            get { return AllEnumLanguages.Length + 1; }
        }

        /// <summary>
        /// Codes in the same order as AllLanguages, so index k of both arrays names the same
        /// language. Since Default is excluded, only the fixed cases of ToString are used and no
        /// token is needed during type initialization.
        /// </summary>
        public static string[] AllLanguagesTwoLetter { get; } = AllEnumLanguages.Select(ToString).ToArray();

        /// <summary>
        /// Resolves Default to a concrete language: first the caller's mainLang, then the thread
        /// token's MainLanguage. Any non-Default lang comes back unchanged.
        /// </summary>
        public static LHLangs RealLang(LHLangs lang, LHLangs mainLang = LHLangs.Default)
        {
            if (lang == LHLangs.Default)
            {
	            if (mainLang != LHLangs.Default)
	            {
		            return mainLang;
	            }
                // SecurityToken.FromThread() must return a token here, since its MainLanguage is
                // read without a check. An empty or unknown code still comes back as Default
                // through FromString.
                return FromString(SecurityToken.FromThread().MainLanguage);
            }
            return lang;
        }

        /// <summary>
        /// Field-id stride per language: a language's ids sit at the core id plus its enum value
        /// times this.
        /// </summary>
        public const int LanguageOffset = 1000000;

        public static int GetLangOffset(LHLangs language)
        {
            // Default and the token's main language both get offset 0, so the main language shares
            // the core ids. For any other language the comparison reads the thread token, so one
            // must exist.
            if ((language == LHLangs.Default) || (language == FromString(SecurityToken.FromThread().MainLanguage)))
            {
                return 0;
            }
            // Example: a non-main language with enum value 3 gets 3,000,000. The product is
            // computed in int.
            return (int)language * LanguageOffset;
        }

        public static int GetFIdFromLang(string locale, int fId)
        {
            // Example: fId 42 with locale fr-CH reads as French; if French is not the main
            // language and its enum value were 2, the result is 2,000,042.
            return fId + GetLangOffset(FromString(locale));
        }

        /// <summary>
        /// Builds a property name from a prefix and the capitalized code: prefix Label with
        /// Armenian gives LabelHy. With Default the code comes from the token or de, as in
        /// ToString.
        /// </summary>
        public static string GetLocalePropertyName(string prefix, LHLangs lang)
        {
            var local = ToString(lang);
            return prefix + local[0].ToString().ToUpper() + local.Substring(1, local.Length - 1);
        }

        /// <summary>
        /// Reverses GetFIdFromLang: the difference between fid and coreFid is matched against each
        /// language's offset.
        /// </summary>
        public static string GetLangFromFId(int fid, int coreFid)
        {
            // Equal ids mean offset 0, which GetLangOffset gives the main language, so the token's
            // MainLanguage is returned; this needs a token on the thread.
            if (fid == coreFid)
            {
                return SecurityToken.FromThread().MainLanguage;
            }
            var langOffset = fid - coreFid;

            // Example: coreFid 42 and fid 2,000,042 give a difference of 2,000,000, matching the
            // language whose enum value is 2.
            foreach (var lang in AllLanguages)
            {
                if ((int)lang * LanguageOffset == langOffset)
                {
                    return ToString(lang);
                }
            }
            // A difference that matches no language's offset yields de.
            return "de";
        }

        /// <summary>
        /// <para>Converts LHLangs to the two letter language code</para>
        /// <para>On anything invalid - german</para>
        /// </summary>
        /// <param name="language">the enum representing the language to convert</param>
        /// <returns>the two letter language code</returns>
        public static string ToString(LHLangs language)
        {
            switch (language)
            {
                // Default has no fixed code: it becomes the thread token's MainLanguage exactly as
                // stored, or de when no token is present.
                case LHLangs.Default:
                    {
                        if (SecurityToken.FromThread() != null)
                        {
                            return SecurityToken.FromThread().MainLanguage;
                        }
                        else
                        {
                            return "de";
                        }
                    }
                case LHLangs.German:
                    return "de";
                case LHLangs.English:
                    return "en";
                case LHLangs.French:
                    return "fr";
                case LHLangs.Spanish:
                    return "es";
                case LHLangs.Russian:
                    return "ru";
                case LHLangs.Chinese:
                    return "zh";
                case LHLangs.Turkish:
                    return "tr";
                case LHLangs.Portuguese:
                    return "pt";
                case LHLangs.Polish:
                    return "pl";
                case LHLangs.Italian:
                    return "it";
                case LHLangs.Croatian:
                    return "hr";
                case LHLangs.Arabic:
                    return "ar";
                case LHLangs.Estonian:
                    return "et";
                case LHLangs.Finnish:
                    return "fi";
                case LHLangs.Slovak:
                    return "sk";
                case LHLangs.Slovenian:
                    return "sl";
                case LHLangs.Ukrainian:
                    return "uk";
                case LHLangs.Bulgarian:
                    return "bg";
                case LHLangs.Czech:
                    return "cs";
                case LHLangs.Hungarian:
                    return "hu";
                case LHLangs.Japanese:
                    return "ja";
                case LHLangs.Danish:
                    return "da";
                case LHLangs.Serbian:
                    return "sr";
                case LHLangs.Romanian:
                    return "ro";
                case LHLangs.Dutch:
                    return "nl";
                case LHLangs.Bosnian:
                    return "bs";
                case LHLangs.Armenian:
                    return "hy";
                case LHLangs.Hindi:
                    return "hi";
                default:
                    return "de";
            }
        }

        /// <summary>
        /// <para>Converts a language code to an enum</para>
        /// <para>On anything invalid - Default</para>
        /// </summary>
        /// <param name="language">the language code to convert</param>
        /// <returns>enum representing the language</returns>
        public static LHLangs FromString(string language)
        {
            // Null and empty input give Default without reaching the switch.
            if (string.IsNullOrEmpty(language))
            {
                return LHLangs.Default;
            }
            // Only the first two characters count, lowercased: EN-us gives English and de-AT gives
            // German. A single character such as d cannot match any case and falls to Default.
            switch (language.ToLower().Substring(0, Math.Min(language.Length, 2)))
            {
                case "de":
                    return LHLangs.German;
                case "en":
                    return LHLangs.English;
                case "fr":
                    return LHLangs.French;
                case "es":
                    return LHLangs.Spanish;
                case "ru":
                    return LHLangs.Russian;
                case "zh":
                    return LHLangs.Chinese;
                case "tr":
                    return LHLangs.Turkish;
                case "pt":
                    return LHLangs.Portuguese;
                case "pl":
                    return LHLangs.Polish;
                case "it":
                    return LHLangs.Italian;
                case "cs":
                    return LHLangs.Czech;
                case "bg":
                    return LHLangs.Bulgarian;
                case "uk":
                    return LHLangs.Ukrainian;
                case "sl":
                    return LHLangs.Slovenian;
                case "sk":
                    return LHLangs.Slovak;
                case "fi":
                    return LHLangs.Finnish;
                case "et":
                    return LHLangs.Estonian;
                case "ar":
                    return LHLangs.Arabic;
                case "hr":
                    return LHLangs.Croatian;
                case "hu":
                    return LHLangs.Hungarian;
                case "ja":
                    return LHLangs.Japanese;
                case "dd": // unsauber, aber bei division 13 fÃ¤lschlicherweise
                    return LHLangs.German;
                case "da":
                    return LHLangs.Danish;
                case "sr":
                    return LHLangs.Serbian;
                case "ro":
                    return LHLangs.Romanian;
                case "nl":
                    return LHLangs.Dutch;
                case "bs":
                    return LHLangs.Bosnian;
                case "hy":
                    return LHLangs.Armenian;
                case "hi":
                    return LHLangs.Hindi;
                default:
                    return LHLangs.Default;
            }
        }

        /// <summary>
        /// Returns a key in number#text form, the same shape ParseLang reads from a language file,
        /// for an exact, case-sensitive locale match. Anything else, including de-de in lower case,
        /// returns null.
        /// </summary>
        public static string GetLocaleDescription(string locale)
        {
            switch (locale)
            {
                case "de-DE":
                    return "4178#Deutsch - Deutschland";
                case "de-AT":
                    return "4179#Deutsch - Österreich";
                case "de-CH":
                    return "4180#Deutsch - Schweiz";
                case "de-LU":
                    return "4181#Deutsch - Luxemburg";
                case "de-LI":
                    return "7960#Lichtenstein - Deutsch";
                case "en-US":
                    return "4261#Englisch - Vereinigte Staaten von Amerika";
                case "en-GB":
                    return "4262#Englisch - Großbritannien";
                case "fr-FR":
                    return "6378#Französisch - Frankreich";
                case "fr-CH":
                    return "6379#Französisch - Schweiz";
                case "es-ES":
                    return "6380#Spanisch - Spanien";
                case "ru-RU":
                    return "6381#Russisch - Russland";
                case "zh-CN":
                    return "7918#Chinesisch - China";
                case "zh-SG":
                    return "7919#Chinesisch - Singapur";
                case "zh-TW":
                    return "7920#Chinesisch - Taiwan";
                case "tr-TR":
                    return "7921#Türkisch - Türkei";
                case "it-IT":
                    return "7922#Italien - Italienisch";
                case "it-CH":
                    return "7923#Schweiz - Italienisch";
                case "pl-PL":
                    return "7924#Polen - Polnisch";
                case "pt-BR":
                    return "7925#Brasilien - Portugiesisch";
                case "pt-PT":
                    return "7926#Portugal - Portugiesisch";
                case "hr-HR":
                    return "7927#Kroatien - Kroatisch";
                case "bg-BG":
                    return "7928#Bulgarien - Bulgarisch";
                case "et-EE":
                    return "7929#Estland - Estnisch";
                case "fi-FI":
                    return "7930#Finnland - Finnisch";
                case "ar-DZ":
                    return "7931#Algerien - Arabisch";
                case "ar-BH":
                    return "7932#Bahrein - Arabisch";
                case "ar-EG":
                    return "7933#Ägypten - Arabisch";
                case "ar-IQ":
                    return "7934#Irak - Arabisch";
                case "ar-JO":
                    return "7935#Jordanien - Arabisch";
                case "ar-KW":
                    return "7936#Kuwait - Arabisch";
                case "ar-LB":
                    return "7937#Libanon - Arabisch";
                case "ar-LY":
                    return "7938#Libyen - Arabisch";
                case "ar-MA":
                    return "7940#Marokko - Arabisch";
                case "ar-OM":
                    return "7941#Oman - Arabisch";
                case "ar-QA":
                    return "7942#Qatar - Arabisch";
                case "ar-SA":
                    return "7943#Saudi Aarabien - Arabisch";
                case "ar-SY":
                    return "7944#Syrien - Arabisch";
                case "ar-TN":
                    return "7945#Tunesien - Arabisch";
                case "ar-AE":
                    return "7946#UAE - Arabisch";
                case "ar-YE":
                    return "7947#Jemen - Arabisch";
                case "sk-SK":
                    return "7948#Slowkai - Slowakisch";
                case "sl-SI":
                    return "7949#Slowenien - Slowenisch";
                case "cs-CZ":
                    return "7950#Tschechien - Tschechisch";
                case "uk-UA":
                    return "7951#Ukraine - Ukrainisch";
                case "hu-HU":
                    return "7952#Ungarn - Ungarisch";
                case "ja-JP":
                    return "7953#Japan - Japanisch";
                case "da-DK":
                    return "7954#Dänemark - Dänisch";
                case "nl-BE":
                    return "7955#Belgien - Niederländisch";
                case "nl-NL":
                    return "7956#Niederlande - Niederländisch";
                case "ro-RO":
                    return "7958#Rumänien - Rumänisch";
                case "hy-AM":
                    return "8448#Armenien - Armenisch";
                case "hi-IN":
                    return "8450#Indien - Hindi";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a language's name key in the same number#text form as GetLocaleDescription.
        /// </summary>
        public static string GetLanguageName(LHLangs language)
        {
            switch (language)
            {
                case LHLangs.Default:
                    return "7565#Default Sprache";
                case LHLangs.English:
                    return "2707#Englisch";
                case LHLangs.French:
                    return "2709#Französisch";
                case LHLangs.Spanish:
                    return "2708#Spanisch";
                case LHLangs.Russian:
                    return "2710#Russisch";
                case LHLangs.Turkish:
                    return "6733#Türkisch";
                case LHLangs.Portuguese:
                    return "6734#Portugiesisch";
                case LHLangs.Italian:
                    return "6735#Italienisch";
                case LHLangs.Polish:
                    return "6736#Polnisch";
                case LHLangs.Chinese:
                    return "6737#Chinesisch";
                case LHLangs.Slovak:
                    return "6863#Slowakisch";
                case LHLangs.Slovenian:
                    return "6871#Slowenisch";
                case LHLangs.Arabic:
                    return "6864#Arabisch";
                case LHLangs.Croatian:
                    return "6865#Kroatisch";
                case LHLangs.Czech:
                    return "6866#Tschechisch";
                case LHLangs.Estonian:
                    return "6867#Estnisch";
                case LHLangs.Finnish:
                    return "6868#Finnisch";
                case LHLangs.Hungarian:
                    return "6869#Ungarisch";
                case LHLangs.Bulgarian:
                    return "6870#Bulgarian";
                case LHLangs.Ukrainian:
                    return "6872#Ukrainisch";
                case LHLangs.Japanese:
                    return "7566#Japanisch";
                case LHLangs.German:
                    return "2706#Deutsch";
                case LHLangs.Serbian:
                    return "7621#Serbisch";
                case LHLangs.Bosnian:
                    return "7623#Bosnisch";
                case LHLangs.Romanian:
                    return "7624#Rumänisch";
                case LHLangs.Danish:
                    return "7625#Dänisch";
                case LHLangs.Dutch:
                    return "7622#Niederländisch";
                case LHLangs.Armenian:
                    return "8447#Armenisch";
                case LHLangs.Hindi:
                    return "8449#Hindi";
                // Values outside the listed cases fall back to the German name key, not to the
                // Default one.
                default:
                    return "2706#Deutsch";
            }
        }

        /// <summary>
        /// Wrap a value in brackets. This is added to default values so it is visible that a language wasn't translated
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string DefaultLangValue(string value)
        {
            // Example: Hello gives [Hello]; a null value concatenates as empty, giving [].
            return "[" + value + "]";
        }

        /// <summary>
        /// Tries, in order, a two-letter code or locale, LHLang.LangFromNo, and the enum's number
        /// written as text; Default when nothing matches.
        /// </summary>
        public static LHLangs TryGetLangFromString(string lang)
        {
            if (string.IsNullOrEmpty(lang))
            {
                return LHLangs.Default;
            }

            // Any string whose first two letters are known resolves here; the later steps only run
            // for unrecognised input.
            var l = FromString(lang);

            // if no match was found and no german was passed use the language number
            if (l == LHLangs.Default &&
                lang != "de")
            {
                // LHLang.LangFromNo is consulted only when FromString found nothing and the input
                // is not exactly de.
                l = LHLang.LangFromNo(lang);
            }

            // A language found by either lookup is returned before the numeric parse is tried.
            if (l != LHLangs.Default)
            {
                return l;
            }

            // if no match was found and someone passed the LHLangs as a digit get the actual lang
            int langEnumVal;
            // TryParse leaves 0 when the text is not a number, and 0 is then checked like any
            // other value.
            int.TryParse(lang, out langEnumVal);
            // Example: the text 7 is returned as (LHLangs)7 only if 7 is a defined enum value.
            if (TypeUtil.IsEnumDefined(typeof(LHLangs), langEnumVal))
            {
                return (LHLangs)langEnumVal;
            }

            return LHLangs.Default;
        }

        /// <summary>
        /// English gets the specific culture en-GB; every other listed language gets a neutral
        /// culture.
        /// </summary>
        public static CultureInfo GetCulture(LHLangs language)
        {
            switch (language)
            {
                // Default uses the neutral German culture regardless of the token's main language.
                case LHLangs.Default:
                    return new CultureInfo("de");
                case LHLangs.English:
                    return new CultureInfo("en-GB");
                case LHLangs.French:
                    return new CultureInfo("fr");
                case LHLangs.Spanish:
                    return new CultureInfo("es");
                case LHLangs.Russian:
                    return new CultureInfo("ru");
                case LHLangs.Turkish:
                    return new CultureInfo("tr");
                case LHLangs.Portuguese:
                    return new CultureInfo("pt");
                case LHLangs.Italian:
                    return new CultureInfo("it");
                case LHLangs.Polish:
                    return new CultureInfo("pl");
                case LHLangs.Chinese:
                    return new CultureInfo("zh");
                case LHLangs.Slovak:
                    return new CultureInfo("sk");
                case LHLangs.Slovenian:
                    return new CultureInfo("sl");
                case LHLangs.Arabic:
                    return new CultureInfo("ar");
                case LHLangs.Croatian:
                    return new CultureInfo("hr");
                case LHLangs.Czech:
                    return new CultureInfo("cs");
                case LHLangs.Estonian:
                    return new CultureInfo("et");
                case LHLangs.Finnish:
                    return new CultureInfo("fi");
                case LHLangs.Hungarian:
                    return new CultureInfo("hu");
                case LHLangs.Bulgarian:
                    return new CultureInfo("bg");
                case LHLangs.Ukrainian:
                    return new CultureInfo("uk");
                case LHLangs.Japanese:
                    return new CultureInfo("ja");
                case LHLangs.German:
                    return new CultureInfo("de");
                case LHLangs.Danish:
                    return new CultureInfo("da");
                case LHLangs.Serbian:
                    return new CultureInfo("sr");
                case LHLangs.Dutch:
                    return new CultureInfo("nl");
                case LHLangs.Bosnian:
                    return new CultureInfo("bs");
                case LHLangs.Romanian:
                    return new CultureInfo("ro");
                case LHLangs.Armenian:
                    return new CultureInfo("hy");
                case LHLangs.Hindi:
                    return new CultureInfo("hi");
            }

            // Values not listed in the switch return null rather than throwing, unlike GetRegion.
            return null;
        }

        /// <summary>
        /// Maps a bare two-letter code to a full locale name. The match is on the whole lowercased
        /// string, so de-AT is not recognised and falls through. The language must not be null,
        /// since ToLower is called on it.
        /// </summary>
        public static string DefaultLocale(string language)
        {
            switch (language.ToLower()) {
                case "de": return "de-DE";
                case "en": return "en-US";
                case "fr": return "fr-FR";
                case "es": return "es-ES";
                case "ru": return "ru-RU";
                case "zh": return "zh-CN";
                case "tr": return "tr-TR";
                case "pt": return "pt-PT";
                case "pl": return "pl-PL";
                case "it": return "it-IT";
                case "cs": return "cs-CZ";
                case "bg": return "bg-BG";
                case "uk": return "uk-UA";
                case "sl": return "sl-SI";
                case "sk": return "sk-SK";
                case "fi": return "fi-FI";
                case "et": return "et-EE";
                case "ar": return "ar-SA";
                case "hr": return "hr-HR";
                case "hu": return "hu-HU";
                case "ja": return "ja-JP";
                case "dd": return "de-DE";
                case "da": return "da-DK";
                case "nl": return "nl-NL";
                // Serbian and Bosnian get script-qualified names; the other codes use the
                // language-region form.
                case "sr": return "sr-Cyrl-CS";
                case "ro": return "ro-RO";
                case "bs": return "bs-Latn-BA";
                case "hy": return "hy-AM";
                case "hi": return "hi-IN";
            }
            // Unrecognised codes fall back to the current thread culture's name, which is empty
            // for the invariant culture.
            return CultureInfo.CurrentCulture.Name;
        }

        /// <summary>
        /// RegionInfo accepts either a two-letter region code or a specific culture name, and both
        /// forms appear below; en-GB, for instance, resolves to the region GB.
        /// </summary>
        public static System.Globalization.RegionInfo GetRegion(LHLangs lang)
        {
            switch (lang)
            {
                case LHLangs.Arabic:
                    return new System.Globalization.RegionInfo("SA");
                case LHLangs.Armenian:
                    return new System.Globalization.RegionInfo("AM");
                case LHLangs.Bosnian:
                    return new System.Globalization.RegionInfo("BA");
                case LHLangs.Bulgarian:
                    return new System.Globalization.RegionInfo("BG");
                case LHLangs.Chinese:
                    return new System.Globalization.RegionInfo("CN");
                case LHLangs.Croatian:
                    return new System.Globalization.RegionInfo("HR");
                case LHLangs.Czech:
                    return new System.Globalization.RegionInfo("CZ");
                case LHLangs.Danish:
                    return new System.Globalization.RegionInfo("DK");
                case LHLangs.English:
                    return new System.Globalization.RegionInfo("en-GB");
                case LHLangs.Dutch:
                    return new System.Globalization.RegionInfo("NL");
                case LHLangs.Estonian:
                    return new System.Globalization.RegionInfo("EE");
                case LHLangs.French:
                    return new System.Globalization.RegionInfo("FR");
                case LHLangs.Finnish:
                    return new System.Globalization.RegionInfo("FI");
                case LHLangs.Hindi:
                    return new System.Globalization.RegionInfo("IN");
                case LHLangs.German:
                    return new System.Globalization.RegionInfo("DE");
                case LHLangs.Italian:
                    return new System.Globalization.RegionInfo("IT");
                case LHLangs.Japanese:
                    return new System.Globalization.RegionInfo("JP");
                case LHLangs.Hungarian:
                    return new System.Globalization.RegionInfo("HU");
                case LHLangs.Polish:
                    return new System.Globalization.RegionInfo("PL");
                case LHLangs.Russian:
                    return new System.Globalization.RegionInfo("RU");
                case LHLangs.Portuguese:
                    return new System.Globalization.RegionInfo("PT");
                case LHLangs.Slovak:
                    return new System.Globalization.RegionInfo("sk-SK");
                case LHLangs.Turkish:
                    return new System.Globalization.RegionInfo("tr-TR");
                case LHLangs.Ukrainian:
                    return new System.Globalization.RegionInfo("uk-UA");
                case LHLangs.Spanish:
                    return new System.Globalization.RegionInfo("es-ES");
                case LHLangs.Slovenian:
                    return new System.Globalization.RegionInfo("sl-SI");
                case LHLangs.Serbian:
                    return new System.Globalization.RegionInfo("sr-Cyrl-RS");
                case LHLangs.Default:
                    // Default maps to the region US, while GetCulture maps Default to German.
                    return new System.Globalization.RegionInfo("US");
                case LHLangs.Romanian:
                    return new System.Globalization.RegionInfo("RO");
                default:
                    // Any other value, such as an integer cast to LHLangs, throws
                    // NotSupportedException with the value in its message.
                    throw new NotSupportedException("unsupported lang: " + lang);
            }
        }


        // ReSharper disable once InconsistentNaming
        public static string T(LHLangs lang, string text, params object[] args)
        {
            // Forwards to the LHLang instance with an explicit language; lookup and formatting
            // happen there.
            return LHLang.Instance().T(lang, text, args);
        }

        // ReSharper disable once InconsistentNaming
        public static string T(string text, params object[] args)
        {
            // Same forwarding, but without a language argument.
            return LHLang.Instance().T(text, args);
        }

        /// <summary>
        /// Static, so an override set here applies process-wide rather than per thread or per
        /// token.
        /// </summary>
        private static LHLangs? _currentEditingLang;
        public static LHLangs CurrentControlEditingLang
        {
            // While no override is set, each read falls back to the thread token's
            // TwoLetterIsoName, which needs a token.
            get { return _currentEditingLang ?? FromString(SecurityToken.FromThread().TwoLetterIsoName); }
            // The setter takes a non-nullable value, so once set, the override cannot be cleared
            // through this property.
            set { _currentEditingLang = value; }
        }



        /// <summary>
        /// Should be used when modifying data, as if the user modifies data and a specific language is selected he always modifies the language selected.
        /// </summary>
        public static LHLangs UserDataLanguage
        {
            // Reads the data language from the thread token and needs a token to exist.
            get { return FromString(SecurityToken.FromThread().TwoLetterIsoName); }
        }

        /// <summary>
        /// Should be used when modifying data, as if the user modifies data and a specific language is selected he always modifies the language selected.
        /// </summary>
        public static LHLangs UserDataLanguageFromToken(SecurityToken token)
        {
            // Same conversion as UserDataLanguage for an explicit token, which must not be null.
            return FromString(token.TwoLetterIsoName);
        }

        /// <summary>
        /// Should be used to show UI elements
        /// </summary>
        /// <returns></returns>
        public static LHLangs? ClientUiLang;
        public static LHLangs DisplayLanguage()
        {
            var token = SecurityToken.FromThread();
            // With a token its TwoLetterIsoNameUi is used; otherwise the current culture's
            // two-letter name, so this works without a token.
            return token == null ? FromString(CultureInfo.CurrentCulture.TwoLetterISOLanguageName) : FromString(token.TwoLetterIsoNameUi);
        }

       
        /// <summary>
        /// Main Lang of the token, else the language of the current culture
        /// </summary>
        public static LHLangs MainLang()
        {
            var token = SecurityToken.FromThread();
            // With no token, the current culture's language stands in for the main language.
            return token == null ? FromString(CultureInfo.CurrentCulture.TwoLetterISOLanguageName) : FromString(token.MainLanguage);
        }

        public static string DataLangNo
        {
            get
            {
                // Needs a token on the thread; the decision is made in DataLangNoFromToken.
                return DataLangNoFromToken(SecurityToken.FromThread());
            }
        }

        public static string DataLangNoFromToken(SecurityToken token)
        {
            // The == comparison is ordinal and case-sensitive: when the data language code equals
            // the main language code, the result is the empty string.
            if (token.MainLanguage == token.TwoLetterIsoName)
            {
                return "";
            }
            // Otherwise the number comes from LHLang.GetLangNo for the data language's code.
            return LHLang.GetLangNo(token.TwoLetterIsoName);
        }
    }
}
