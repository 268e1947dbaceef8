using System.Collections.Generic;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View.Search
{
    [LanronoSerializable]
    public class SearchView
    {
        public MultiLangString Name { get; set; }

        public List<SearchField> SearchFields { get; set; }

        /// <summary>
        /// Links the search fields like the catalog view does; designerMode is not read.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode, Dictionary<int, DefDb> defDbs)
        {
            PackagedFieldAdapter.WireUpFields(SearchFields, defDb, defDbs);
        }
    }
}
