/*
 * Stores string configuration values and translates them on reading. Writing flattens a
 * MultiLangString to the text for the main language of the thread's security token. Reading picks
 * one of three routes by packageId: no packageId returns the raw text, a package id uses the
 * package translation, and 0 or -1 uses the language given by lang.
 */
using System;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Package.Helper;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class StringConverter : IConfigConverter
    {
        #region IMultiTypeConverter Members

        public string ValueToPersistor([NotNull] object val)
        {
            if (val == null)
                val = "";
            var val2 = val as MultiLangString;
            if (val2 == null) return val.ToString();
            // Without a security token on the thread, "de" is used as the language.
            var locLang = SecurityToken.FromThread() != null
            ? SecurityToken.FromThread().MainLanguage
            : "de";
            return val2.Get(locLang, false, true);
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            // With no packageId, the stored text is returned untranslated.
            if (!packageId.HasValue)
                return val;


            // Any packageId other than 0 and -1 translates through that package; 0 and -1 fall
            // through to the plain language translation below.
            if (packageId.Value != -1 && packageId.Value != 0)
            {
                return Language.TranslatePackageStringSecure(packageId.Value, val, lang);
            }

            LHLang lhLang;
            // Default resolves to the install's main language, using the thread's install
            // when none is given.
            if (lang == LHLangs.Default)
            {
                lhLang = LHLang.Instance(Network.Lib.Callable.CallableFactory.Call<IAdminApi>().GetMainLanguage(installId ?? SecurityToken.InstallIdFromThread()));
            }
            else
            {
                lhLang = LHLang.Instance(lang);
            }
            return lhLang.T(val);
        }

        public Type ConvertsType => typeof(string);
        #endregion
    }
}
