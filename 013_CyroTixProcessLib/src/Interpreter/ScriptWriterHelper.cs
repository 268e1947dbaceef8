/*
 * Writes string literals into script text and compares values for equality. The two WriteString
 * overloads escape the same way, one writing to a ScriptBuilder and the other to a StringBuilder.
 */
using System;
using System.Linq;
using System.Text;

using CyroTix.Toolkit.Extension;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Process.Lib.Interpreter.Blocks;
using ZalroNor.Context;
using ZalroNor.Facet;



namespace CyroTix.Process.Lib.Interpreter
{
  public static class ScriptWriterHelper
  {
    public static void WriteString(ScriptBuilder sb, string value)
    {
      sb.Append("\"");
      // Backslashes are escaped first so those added for quotes are not doubled; only "\r\n" pairs
      // are escaped, so a lone "\n" stays as it is.
      sb.Append(value.Replace("\\", @"\\").Replace("\"", "\\\"").Replace("\r\n", "\\r\\n"));
      sb.Append("\"");
    }

    #region StringBuilder Version
    public static void WriteString(StringBuilder sb, string value)
    {
      sb.Append("\"");
      sb.Append(value.Replace("\\", @"\\").Replace("\"", "\\\"").Replace("\r\n", "\\r\\n"));
      sb.Append("\"");
    }
    #endregion
    #region bool EqualValue

    /// <summary>
    /// Null equals only null; otherwise the first value's Equals decides.
    /// </summary>
    public static bool EqualValue(object first, object second)
    {
      return first == null ? second == null : first.Equals(second);
    }
    #endregion
  }
}
