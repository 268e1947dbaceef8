using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Field of an entry (ERB) range; texts left null fall back to the database field.
    /// </summary>
    [LanronoSerializable]
    public class ErbField : PackagedFieldAdapter
    {
        /// <summary>
        /// Parameterless constructor needed by the XML serializer.
        /// </summary>
        public ErbField()
        {
        }

        public ErbField(Field field) : base(field)
        {
        }

        public MultiLangString Unit { get; set; }

        public MultiLangString Tooltip { get; set; }

        public MultiLangString View { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsMandatory { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsReadonly { get; set; }

        /// <summary>
        /// With DefaultValue(0d) the serializer leaves the attribute out when Width is 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0d)]
        public double Width { get; set; }

        /// <summary>
        /// Texts get their own copies; DbField is shared.
        /// </summary>
        public ErbField Copy()
        {
            // Every property must be listed here. One left out is silently reset to its default in
            // the copy.
            return new ErbField
            {
                DbField = DbField,
                FId = FId,
                Name = Name?.Copy(),
                Unit = Unit?.Copy(),
                Tooltip = Tooltip?.Copy(),
                View = View?.Copy(),
                IsMandatory = IsMandatory,
                IsReadonly = IsReadonly,
                Width = Width,
                TableNo = TableNo,
                CatalogSourceFId = CatalogSourceFId,
                DisplayType = DisplayType,
                PackageId = PackageId
            };
        }
    }
}
