using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Overview (navigator) list with the trans and sub-trans tables shown below it.
    /// </summary>
    [LanronoSerializable]
    public class OverviewView
    {
        public MultiLangString Name { get; set; }

        public List<OverviewField> OverviewFields { get; set; }

        /// <summary>
        /// "true" or "false" when set; null leaves the choice to the table type.
        /// </summary>
        [XmlAttribute]
        [DefaultValue((string) null)]
        public string ShowTree { get; set; }

        public List<TransChild> Transes { get; set; }

        public List<UTransChild> UTranses { get; set; }

        /// <summary>
        /// Links the columns like the catalog view does; designerMode is not read.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode, Dictionary<int, DefDb> defDbs)
        {
            PackagedFieldAdapter.WireUpFields(OverviewFields, defDb, defDbs);
        }
    }
}
