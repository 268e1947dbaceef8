/*
 * A menu action of kind Rule that carries a rule name, its arguments as name/value pairs and an
 * optional table number.
 */
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Compact
{
    [System.Serializable]
    public class CompactMenuRuleAction : CompactMenuActionBase
    {
        public string ActionRule { get; set; }
        public KeyValuePair<string, object>[] ActionArgs { get; set; }
        public int? RecordTableNo { get; set; }

        public override CompactMenuActionType Type
        {
            get
            {
                return CompactMenuActionType.Rule;
            }
        }
    }
}
