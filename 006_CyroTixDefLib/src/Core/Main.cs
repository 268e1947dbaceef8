/*
 * Computes a content hash for a DefDb, DefView or Ribbon by serializing it to XML and hashing the
 * text with SHA-1, and passes common-problem fixing straight on to Fixes. Each CalcHash overload
 * first saves the object's Hash, and for DefDb and DefView also its FraudHash, and blanks them so
 * the stored values cannot affect the new hash. It then serializes the object into a memory
 * stream, restores the saved values and hands the stream to GenerateHash.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.Framework.Serialization;
using CyroTix.Toolkit;

namespace CyroTix.DefLib.Core
{
  public class Main
  {
    public static void FixCommonProblems(DefDbWorld defDbWorld, System.Collections.Generic.Dictionary<string, DefViewWorld> defViewWorlds, bool fixCardFieldTabOrder, DefProblemList problems = null)
    {
      Fixes.FixCommonProblems(defDbWorld, defViewWorlds, problems, fixCardFieldTabOrder);
    }

    /// <summary>
    /// One SHA1Managed instance, created on first use in GenerateHash and reused by every later
    /// call.
    /// </summary>
    private static SHA1Managed _sHhash;

    public static string CalcHash(DefDb defDb)
    {
      // Changes the DefDb itself before hashing, so the hash is of the object as
      // FixEmptyCollections leaves it.
      Fixes.FixEmptyCollections(defDb, null);
      string s = defDb.Hash;
      defDb.Hash = "";
      string s2 = defDb.FraudHash;
      defDb.FraudHash = null;
      using (MemoryStream m = new MemoryStream())
      {
        XmlSerializerCache.Serialize(m, defDb, (XmlSerializerNamespaces)null);
        string s1 = GenerateHash(m);
        defDb.Hash = s;
        defDb.FraudHash = s2;
        return s1;
      }
    }

    public static string CalcHash(DefView defView, string viewWorldId)
    {
      Fixes.FixEmptyCollections(defView, null, viewWorldId);
      string s = defView.Hash;
      defView.Hash = "";
      string s2 = defView.FraudHash;
      defView.FraudHash = null;
      using (MemoryStream m = new MemoryStream())
      {
        XmlSerializerCache.Serialize(m, defView, (XmlSerializerNamespaces)null);
        string s1 = GenerateHash(m);
        defView.Hash = s;
        defView.FraudHash = s2;
        return s1;
      }
    }

    public static string CalcHash(Ribbon ribbon)
    {
      string s = ribbon.Hash;
      ribbon.Hash = "";
      using (MemoryStream m = new MemoryStream())
      {
        XmlSerializerCache.Serialize(m, ribbon, (XmlSerializerNamespaces)null);
        string s1 = GenerateHash(m);
        ribbon.Hash = s;
        return s1;
      }
    }

    private static string GenerateHash(MemoryStream m)
    {
      if (_sHhash == null)
      {
        _sHhash = new SHA1Managed();
      }
      // GetBuffer returns the whole internal buffer, whose unused tail is zero bytes, so
      // TrimEnd('\0') cuts the decoded text back to the serialized XML.
      string input = CyroTix.Toolkit.Serialization.XmlSerializationUtils.FixMsNameSpaces(new string(Encoding.UTF8.GetChars(m.GetBuffer())).TrimEnd('\0'));
      // The hash is taken over the UTF-16 bytes of the adjusted text, not over the UTF-8 bytes the
      // serializer wrote.
      byte[] data = new UnicodeEncoding().GetBytes(input);
      // Writes each byte as a decimal number with no separators, e.g. bytes 1, 23, 255 give
      // "123255", so the length of the string varies.
      return _sHhash.ComputeHash(data).Aggregate("", (current, b) => current + b);
    }
  }
}
