/*
 * Holds one rule name and its result, converting to and from a KeyValuePair whose key is Rule and
 * value is Result.
 */
namespace CyroTix.Selection.Common.Server.Data
{
    using System.Collections.Generic;

    public class ExportPreRuleResult
    {
        public string Rule;
        public object Result;

        /// <summary>
        /// Leaves both fields null.
        /// </summary>
        public ExportPreRuleResult()
        {
        }

        public ExportPreRuleResult(KeyValuePair<string, object> pair)
        {
            this.Rule = pair.Key;
            this.Result = pair.Value;
        }

        public KeyValuePair<string, object> ToPair()
        {
            return new KeyValuePair<string, object>(this.Rule, this.Result);
        }
    }
}
