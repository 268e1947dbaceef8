/*
 * Lists every language known to LangHelper as a LangSource item holding the language's string code
 * and its translated name.
 */
using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;
using CyroTix.MultiLang;

namespace CyroTix.Server.Configuration.Lib.Sources {
    public sealed class LangList : IConfigListSource {
        #region Implementation of ISourceType<LanguageSourceItem>
        public Type MemberType(string memberName) {
            switch (memberName.ToUpper()) {
                case "NAME": return typeof (string);
                case "NUMMER": return typeof (int);
            }
            return null;
        }

        /// <summary>
        /// All parameters are ignored and a new list is built on each call, with no caching, in the
        /// order LangHelper.AllLanguages yields.
        /// </summary>
        public List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null) {
            var list = new List<SourceItemAdapter>();
            foreach (var lhLangs in LangHelper.AllLanguages) {
                list.Add(new LangSource(new LanguageSourceItem(LangHelper.ToString(lhLangs), LangHelper.T(LangHelper.GetLanguageName(lhLangs)))));
            }
            return list;
        }
        #endregion
    }
}
