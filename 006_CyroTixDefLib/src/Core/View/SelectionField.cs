using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Field of the selection (evaluation) view.
    /// </summary>
    [LanronoSerializable]
    public class SelectionField : PackagedFieldAdapter
    {
        public SelectionField()
        {
        }

        public SelectionField(Field field) : base(field)
        {
        }

        /// <summary>
        /// Values of the field may be summed up in the selection.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsAggreatable { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsInDefaultList { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsInDefaultFilter { get; set; }
    }
}
