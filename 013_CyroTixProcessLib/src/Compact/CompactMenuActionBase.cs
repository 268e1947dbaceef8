/*
 * Base for menu entries placed in a table group: a label, an icon, an Index that GetActions sorts
 * by, and a Type naming the concrete kind.
 */
using CyroTix.MultiLang;

namespace CyroTix.Process.Lib.Compact
{
    [System.Serializable]
    public abstract class CompactMenuActionBase
    {
        public MultiLangString Label { get; set; }
        public string Icon { get; set; }
        internal int Index { get; set; }

        public abstract CompactMenuActionType Type
        {
            get;
        }
    }
}
