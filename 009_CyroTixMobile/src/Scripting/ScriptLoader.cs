/*
 * Script loader that holds no scripts. ClearCache does nothing, lookups and lists return null, and
 * no id counts as compiled. Callers must handle these null results.
 */
using ZalroNor;
using ZalroNor.Loader;

namespace CyroTix.Mobile.Scripting {
    public class ScriptLoader : IScriptLoader {
        public void ClearCache() {
        }

        public IExecutableScript GetCallable(string installId, string id) {
            return null;
        }

        public bool IsCompiled(string id) {
            return false;
        }

        public string[] ScriptList(string installId) {
            return null;
        }
    }
}
