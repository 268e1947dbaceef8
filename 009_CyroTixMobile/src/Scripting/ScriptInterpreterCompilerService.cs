/*
 * Turns a script source into an interpreter-backed executable using its id, text and a new
 * resolver. The cast requires a ScriptSource; any other source throws InvalidCastException.
 */
using ZalroNor;
using CyroTix.Process.Lib.Interpreter;

namespace CyroTix.Mobile.Scripting {
    public class ScriptInterpreterCompilerService : ICompilerService {
        public IExecutableScript Compile(IScriptSource source) {
            var resolver = new ScriptResolver(null, null);
            return new ExecutableInterpreterScript(((ScriptSource)source).Id, ((ScriptSource)source).Source, resolver);
        }
    }
}
