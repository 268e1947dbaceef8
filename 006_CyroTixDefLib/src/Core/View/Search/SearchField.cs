using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View.Search
{
    /// <summary>
    /// Field of the search view.
    /// </summary>
    [LanronoSerializable]
    public class SearchField : PackagedFieldAdapter
    {
        public SearchField()
        {
        }

        public SearchField(Field field) : base(field)
        {
        }

        /// <summary>
        /// The field is shown in the result list only and is not offered as a search criterion.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool ListOnly { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Priority { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int SortIndex { get; set; }
    }
}
