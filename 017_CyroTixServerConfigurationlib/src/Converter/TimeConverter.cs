/*
 * Converts Intervall time values to and from stored text. Reading builds an Intervall straight
 * from the string and ignores the package, language and install id.
 */
using CyroTix.Package;
using System;
using CyroTix.MultiLang;
using CyroTix.Package.Helper;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Toolkit.DB;

namespace CyroTix.Server.Configuration.Lib.Converter
{
  [Serializable]
  public sealed class TimeConverter : IConfigConverter
  {
    /// <inheritdoc />
    public string ValueToPersistor(object val)
    {
      // An Intervall writes its own text. Null or unparsable input falls back to "00:00", and any
      // exception during conversion yields an empty string.
      try
      {
        if (val is Intervall intervall)
          return intervall.ToString();

        if (val == null)
          return "00:00";

        if (!Intervall.TryParse(val, out var convertedIntervall))
          return "00:00";

        return convertedIntervall.ToString();
      }
      catch
      {
        return "";
      }
    }

    /// <inheritdoc />
    public object ValueFromPersistor(string val, int? packageId, LHLangs lang, string installId = null)
    {
      return new Intervall(val);
    }

    /// <inheritdoc />
    public Type ConvertsType => typeof(Intervall);
  }
}
