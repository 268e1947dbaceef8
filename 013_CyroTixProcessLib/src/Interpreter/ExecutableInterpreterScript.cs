/*
 * Wraps one script source and its resolver as an executable script. Each run hands the stored
 * source, resolver, context and optional rule id to ScriptInterpreter.Execute, so the script is
 * parsed again on every call.
 */
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Interpreter.Parser;
using ZalroNor;
using ZalroNor.Configuration;
using ZalroNor.Context;

namespace CyroTix.Process.Lib.Interpreter
{
  public class ExecutableInterpreterScript : IExecutableScript
  {
    private readonly string _source;
    private readonly ScriptResolver _resolver;
    private string _id;

    /// <summary>
    /// The resolver may be null; Execute then creates a new default ScriptResolver for each run.
    /// </summary>
    public ExecutableInterpreterScript(string id, string source, ScriptResolver resolver)
    {
      _id = id;
      _source = source;
      _resolver = resolver;
    }

    public string Id { get => _id; set => _id = value; }

    public object Run(IAppContext context, string ruleId = null)
    {
      return ScriptInterpreter.Execute(context, _source, _resolver, ruleId);
    }
  }
}
