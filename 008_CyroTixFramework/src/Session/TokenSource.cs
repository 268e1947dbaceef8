/*
 * Names where a session token came from, with fixed integer values.
 */
namespace CyroTix.Framework.Session {
public enum TokenSource {
  /// <summary>
  /// Zero, so a default or unset TokenSource reads as Unknown.
  /// </summary>
  Unknown = 0,
  FatClient = 1,
  WebClient = 2,
  System = 3,
  Webservice = 4,
  WebCustomPage = 5,
  Import = 6,
  Multi = 7,
  WebApplication = 8,
  Child = 9,
  Mobile = 10,
  MobileCompact = 11,
  WebCompact = 12
}}
