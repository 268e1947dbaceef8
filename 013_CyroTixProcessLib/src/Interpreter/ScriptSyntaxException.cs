/*
 * Reports a script parse error. Script, position, line, column and expected characters are kept in
 * the exception's Data dictionary, and the typed properties cast them back. ToString adds a short
 * excerpt of the script around the error position.
 */
using System;
using System.Linq;

namespace CyroTix.Process.Lib.Interpreter
{
  public sealed class ScriptSyntaxException : System.Exception
  {
    public ScriptSyntaxException(string script, int pos, int line, int column, string msg, char[] expected) : base(msg)
    {
      Data["script"] = script;
      Data["position"] = pos;
      Data["expected"] = expected;
      Data["line"] = line;
      Data["column"] = column;
    }

    public string Script => (string)Data["script"];

    public int Column => (int)Data["column"];

    public int Line => (int)Data["line"];

    public int Pos => (int)Data["position"];

    public char[] Expected => (char[])Data["expected"];

    /// <summary>
    /// Takes up to four characters on each side of Pos: with Pos 2 in a 10-character script, start
    /// is 0 and end is 6.
    /// </summary>
    private string FaultPosition
    {
      get
      {
        var start = Math.Max(Pos - 4, 0);
        var end = Math.Min(Pos + 4, Script.Length);
        if (end >= 0 && start < Script.Length)
          return Script.Substring(start, end - start);
        return "";
      }
    }

    public override string ToString()
    {
      return $"[Err: {Message} at: {FaultPosition} ({Pos} / {Column},{Line})]";
    }
  }
}
