/*
 * Holds one public const string, which callers compile in as a literal.
 */
namespace CyroTix.Framework.Util {
public static class SignatureUtil {
  public const string PublicKeyToken = "542f9b9a799e40ed";
}}
