/*
 * Describes one database index as the field IDs it covers, written as FId child elements, with
 * unique and descending flags as attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.Db
{
    [LanronoSerializable]
    public class Index
    {
        #region Properties

        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsUnique { get; set; }

        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsDescending { get; set; }

        [XmlArrayItem(ElementName = "FId")]
        public int[] FIds { get; set; }

        #endregion
    }
}
