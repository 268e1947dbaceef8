/*
 * Describes one field placed on a card: its field id, multilingual texts, the Field object in
 * DbField, and where its label, value and unit sit in the card grid, with XML serialization hints.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Interfaces
{
    public interface ICardField
    {
        #region Serialization

        [XmlAttribute]
        int FId { get; set; }

        #endregion

        MultiLangString Name { get; set; }

        MultiLangString Unit { get; set; }

        MultiLangString View { get; set; }

        MultiLangString Tooltip { get; set; }

        [XmlAttribute]
        int LabelRow { get; set; }

        /// <summary>
        /// Spans default to 1, so a label, value or unit covers one cell unless set wider;
        /// XmlSerializer leaves out a value equal to its DefaultValue.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(1)]
        int LabelRowspan { get; set; }

        [XmlAttribute]
        int LabelColumn { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        int LabelColspan { get; set; }

        [XmlAttribute]
        int ValueRow { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        int ValueRowspan { get; set; }

        [XmlAttribute]
        int ValueColumn { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        int ValueColspan { get; set; }

        /// <summary>
        /// Unit row and column default to 0, while the label and value positions carry no default.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        int UnitColumn { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        int UnitRow { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        int UnitRowspan { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        int UnitColspan { get; set; }

        [DefaultValue(0)]
        [XmlAttribute]
        int Length { get; set; }

        [DefaultValue(0)]
        [XmlAttribute(nameof(PackageId))]
        int PackageId { get; set; }

        string ToString();
        
        Field DbField { get; set; }
    }
}
