/*
 * Copies named values into a dictionary for scripts to read; a repeated key keeps its last value,
 * and Value throws KeyNotFoundException for an unknown key.
 */
using System.Collections.Generic;

namespace CyroTix.Toolkit.Scripting
{
    public class RubyVariableApi
    {
        private Dictionary<string, object> _variables;
        
        public RubyVariableApi(IEnumerable<KeyValuePair<string, object>> def)
        {
            _variables = new Dictionary<string, object>();
            foreach (var varDef in def)
            {
                _variables[varDef.Key] = varDef.Value;
            }            
        }

        public object Value(string key)
        {
            return _variables[key];
        }
    }
}
