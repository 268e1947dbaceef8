using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Table view of a sub-trans; filtering and sorting are allowed unless switched off.
    /// </summary>
    [LanronoSerializable]
    public class UtransTableView
    {
        public UtransTableView()
        {
            CanFilter = true;
            CanSort = true;
        }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool CanFilter { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool CanSort { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsDefault { get; set; }

        public List<UtransTableField> UtransTableFields { get; set; }

        /// <summary>
        /// Links the columns like the catalog view does; designerMode is not read.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode, Dictionary<int, DefDb> defDbs)
        {
            PackagedFieldAdapter.WireUpFields(UtransTableFields, defDb, defDbs);
        }
    }
}
