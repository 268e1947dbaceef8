/*
 * Wraps one GeneralTerms value as a source item together with its default text.
 */
using cyrotix.server.configuration.lib.Sources;
using System.Linq;
using CyroTix.Server.Configuration.Lib.Sources.Enums;
using CyroTix.MultiLang;

namespace CyroTix.Server.Configuration.Lib.Sources {
    public sealed class TermItem : SourceItemAdapter {
        public readonly GeneralTerms Term;
        public readonly string TermDefault; 
        public TermItem(GeneralTerms term) {
            Term = term;
            // Reads the LangAttribute on the enum member named by term and keeps the first key of
            // the first attribute, or null when there is none; term must therefore be a named
            // member.
            TermDefault = typeof(GeneralTerms).GetField(term.ToString()).GetCustomAttributes(typeof(LangAttribute), false)
                .Cast<LangAttribute>().Select(a => a.Keys.FirstOrDefault()).FirstOrDefault();
        }

        #region Overrides of ObjectSourceItem

        public override object Value(string prop) {
            switch (prop) {
                case "Term":
                    return Term;
                case "TermDefault":
                    return TermDefault;
            }
            return null;
        }
        #endregion
    }
}
