using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Column of the overview (navigator) list.
    /// </summary>
    [LanronoSerializable]
    public class OverviewField : PackagedFieldAdapter
    {
        /// <summary>
        /// Parameterless constructor needed by the XML serializer.
        /// </summary>
        public OverviewField()
        {
        }

        public OverviewField(Field field) : base(field)
        {
        }

        /// <summary>
        /// 0 means automatic width.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Width { get; set; }

        /// <summary>
        /// Written as an attribute only when true, because false is the declared default.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool ShowInTree { get; set; }
    }
}
