/*
 * Describes a line on a card by orientation, grid cell, spans that default to 1 and a bold flag
 * that defaults to false, all written as XML attributes.
 */
using System.ComponentModel;
using CyroTix.DefLib.Common.Enum;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.Interfaces
{
    public interface ICardLine
    {
        [XmlAttribute]
        CardLineOrientation Orientation { get; set; }

        [XmlAttribute]
        int Column { get; set; }

        [XmlAttribute]
        int Row { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        int Colspan { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        int Rowspan { get; set; }

        [DefaultValue(false)]
        [XmlAttribute]
        bool Bold { get; set; }
    }
}
