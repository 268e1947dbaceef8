/*
 * Describes a line on a grid with orientation, row, column, spans and a bold flag, and a Copy that
 * duplicates all six values.
 */
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Interfaces;
using System.ComponentModel;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CardLine : ICardLine
    {
        public CardLine()
        {
            Colspan = 1;
            Rowspan = 1;
        }

        [XmlAttribute]
        public CardLineOrientation Orientation { get; set; }

        /// <summary>
        /// Unlike CadLine, Row and Column carry no DefaultValue and start at 0 instead of -1.
        /// </summary>
        [XmlAttribute]
        public int Column { get; set; }

        [XmlAttribute]
        public int Row { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int Colspan { get; set; }

        /// <summary>
        /// Serialized as RowSpan with a capital S, unlike the property name. An attribute spelled
        /// Rowspan in the XML would not bind here.
        /// </summary>
        [XmlAttribute("RowSpan")]
        [DefaultValue(1)]
        public int Rowspan { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Bold { get; set; }

        public CardLine Copy()
        {
            return new CardLine()
                       {
                            Bold = Bold,
                            Colspan = Colspan,
                            Column = Column,
                            Orientation = Orientation,
                            Row = Row,
                            Rowspan = Rowspan
                       };
        }
    }
}
