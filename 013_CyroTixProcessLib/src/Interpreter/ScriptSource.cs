/*
 * Holds a script's id and source text as settable properties.
 */
using ZalroNor;
using ZalroNor.Configuration;

namespace CyroTix.Process.Lib.Interpreter
{
  public class ScriptSource : IScriptSource
  {
    public ScriptSource(string id, string source)
    {
      Id = id;
      Source = source;
    }

    public string Id { get; set; }
    public string Source { get; set; }
  }
}
