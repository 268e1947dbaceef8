/*
 * Converts TermEntry values to and from the pipe-separated text stored for a setting. Writing
 * appends each of the entry's values followed by a pipe. Reading first resolves a specific
 * language and then splits on pipes. Each term is then translated through the package translation
 * or the general language instance, or left as is, depending on the package id.
 */
using CyroTix.MultiLang;
using CyroTix.Package;
using CyroTix.Package.Helper;
using CyroTix.Server.Configuration.Lib.AppCommunication;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using System;
using System.Linq;

namespace CyroTix.Server.Configuration.Lib.Converter
{
  [Serializable]
  public sealed class TermEntryConverter : IConfigConverter
  {
    /// <inheritdoc />
    public string ValueToPersistor(object val)
    {
      // Any value that is not a TermEntry, including null, is stored as an empty string.
      if (!(val is TermEntry termEntry))
        return string.Empty;

      var outText = "";
      // Each value is appended with a pipe after it, so the values a and b build a|b|.
      foreach (var s in termEntry.AllValues)
      {
        outText += s;
        outText += "|";
      }

      if (!string.IsNullOrEmpty(outText))
        outText.Remove(outText.Length - 1);

      return outText;
    }

    /// <inheritdoc />
    public object ValueFromPersistor(string val, int? packageId, LHLangs lang, string installId)
    {
      // With an install id, the main language comes from IAdminApi via CallableFactory; without
      // one, it comes from LangHelper. This runs before the empty-value check, so even an empty
      // value throws if no specific language can be resolved.
      var mainLang = !string.IsNullOrEmpty(installId) ? CallableFactory.Call<IAdminApi>().GetMainLanguage(installId) : LangHelper.MainLang();
      lang = lang == LHLangs.Default ? mainLang : lang;

      // Never use default main lang for translations!
      if (lang == LHLangs.Default)
        throw new ArgumentException("language should be specific and not queried with default");

      if (string.IsNullOrEmpty(val))
        return new TermEntry();

      var input = val.Split(new[] { "|" }, StringSplitOptions.None);

      // Splitting a|b| gives a, b and an empty last element; a blank last element is dropped
      // before the terms are built.
      if (string.IsNullOrWhiteSpace(input[input.Length - 1]))
        input = input.Take(input.Length - 1).ToArray();

      // Without a package id, the split terms are returned untranslated.
      if (!packageId.HasValue)
        return new TermEntry(input);

      // Package ids -1 and 0 skip package translation and fall through to the language instance's
      // T.
      if (packageId.Value != -1 && packageId.Value != 0)
        return new TermEntry(input.Select(x => Language.TranslatePackageStringSecure(packageId.Value, x, lang)));
      
      var langObj = LHLang.Instance(lang);
      return new TermEntry(input.Select(x => langObj.T(x)));
    }

    /// <inheritdoc />
    public Type ConvertsType => typeof(TermEntry);
  }
}
