using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Column of the sub-trans table view.
    /// </summary>
    [LanronoSerializable]
    public class UtransTableField : PackagedFieldAdapter
    {
        public UtransTableField()
        {
        }

        public UtransTableField(Field field) : base(field)
        {
        }

        /// <summary>
        /// 0 means automatic width.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Width { get; set; }
    }
}
