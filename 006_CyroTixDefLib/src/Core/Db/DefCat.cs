using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Db
{
    /// <summary>
    /// Fixed value list of a field of type DefCat.
    /// </summary>
    [LanronoSerializable]
    public class DefCat
    {
        [XmlArrayItem(ElementName = "Member")]
        public DefCatMember[] DefCatMembers { get; set; }
    }

    /// <summary>
    /// One entry of a DefCat: the stored key and its texts, colour, pattern, icon and tags.
    /// </summary>
    [LanronoSerializable]
    public class DefCatMember
    {
        private int[] _packageId;

        [XmlAttribute]
        public int Key { get; set; }

        public MultiLangString Value { get; set; }

        public MultiLangString Description { get; set; }

        /// <summary>
        /// Colour as text, read with ColorWrapper.ParseColor.
        /// </summary>
        [XmlAttribute]
        [DefaultValue((string) null)]
        public string Color { get; set; }

        [XmlAttribute]
        [DefaultValue((string) null)]
        public string Pattern { get; set; }

        [XmlAttribute]
        [DefaultValue((string) null)]
        public string Icon { get; set; }

        /// <summary>
        /// Same format as CatalogField.PackageIdStore: "3 7" for {3, 7}, "" for empty or {0}.
        /// </summary>
        [XmlAttribute("PackageId")]
        [DefaultValue("")]
        public string PackageIdStore
        {
            get
            {
                if (_packageId == null || _packageId.Length == 0 || (_packageId.Length == 1 && _packageId[0] == 0))
                {
                    return "";
                }
                return _packageId.Aggregate("", (c, p) => c + " " + p).Trim();
            }
            set
            {
                _packageId = string.IsNullOrEmpty(value)
                    ? new int[1]
                    : value.Split(' ').Select(int.Parse).ToArray();
            }
        }

        [XmlIgnore]
        public int[] PackageId
        {
            get { return _packageId ?? new int[1]; }
            set { _packageId = value; }
        }

        public FieldTags Tags { get; set; }
    }
}
