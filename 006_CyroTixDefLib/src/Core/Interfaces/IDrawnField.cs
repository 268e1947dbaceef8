/*
 * Describes a fixed multilingual value drawn at a grid cell, with spans that default to 1, a
 * package id and horizontal alignment.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Interfaces
{
    public interface IDrawnField
    {
        MultiLangString Value { get; set; }
      
        [XmlAttribute]
        int Row { get; set; }

        [XmlAttribute]
        int Column { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        int Colspan { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        int Rowspan { get; set; }

        [DefaultValue(0)]
        [XmlAttribute(nameof(PackageId))]
        int PackageId { get; set; }

        /// <summary>
        /// Unlike the other members, HorizontalAlignment has neither XmlAttribute nor DefaultValue.
        /// </summary>
        HorizontalAlignment HorizontalAlignment { get; set; }
    }
}
