using CyroTix.MultiLang;
using System;

namespace CyroTix.Server.Configuration.Lib.Util
{
  /// <summary>
  /// One converter per value type. ConvertsType selects it, and the two methods must round-trip
  /// that type to stored text and back.
  /// </summary>
  public interface IConfigConverter
  {
    /// <summary>
    ///   Convert value from anyway in string for database.
    ///   Method should handle every type of this value.
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    string ValueToPersistor(object val);

    /// <summary>
    ///   Convert value as string from database in right value intern value
    /// </summary>
    /// <param name="val"></param>
    /// <param name="packageId"></param>
    /// <param name="lang"></param>
    /// <param name="installId">for main language</param>
    /// <returns></returns>
    object ValueFromPersistor(string val, int? packageId, LHLangs lang, string installId);

    /// <summary>
    /// The type whose values this converter writes and reads.
    /// </summary>
    Type ConvertsType { get; }
  }
}
