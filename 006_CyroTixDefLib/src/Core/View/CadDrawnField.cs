/*
 * Describes two kinds of item placed on a grid by row, column and spans. The first is a drawn
 * field with a multilingual value, the CatField and RefField numbers, a display element, colors,
 * offsets and a font size. The second is a line with an orientation, a bold flag and colors. The
 * values each constructor sets match the DefaultValue attributes, so unchanged properties stay out
 * of the XML and a missing attribute reads back as the same value. Each class has a Copy that
 * carries over every stored property.
 */
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Common.Enum;
using System.ComponentModel;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CadDrawnField : IDrawnField
    {
        /// <summary>
        /// Row and Column start at -1 rather than 0, spans at 1 and offsets at 2, each equal to its
        /// DefaultValue.
        /// </summary>
        public CadDrawnField()
        {
            Rowspan = 1;
            Colspan = 1;
            Column = -1;
            Row = -1;
            Xoffset = 2;
            Yoffset = 2;
            FontSize = 0;
        }

        #region ELEMENTS

        public MultiLangString Value { get; set; }

        #endregion

        #region ATTRIBUTES
        [XmlAttribute]
        [DefaultValue(0)]
        public int CatField { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int RefField { get; set; }

        [XmlAttribute]
        [DefaultValue(DisplayElement.Text)]
        public DisplayElement Display { get; set; }

        [XmlIgnore]
        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                // Always reads Left, and the setter discards what it is given. Because it is
                // XmlIgnore, alignment is neither stored nor carried by Copy.
                return HorizontalAlignment.Left;
            }
            set
            {

            }
        }
        [XmlAttribute]
        [DefaultValue(-1)]
        public int Row { get; set; }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int Column { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int Colspan { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int Rowspan { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int PackageId { get; set; }

        [XmlAttribute]
        [DefaultValue(null)]
        public string LightColor { get; set; }

        [XmlAttribute]
        [DefaultValue(null)]
        public string DarkColor { get; set; }

        [XmlAttribute]
        [DefaultValue(2)]
        public double Xoffset { get; set; }

        [XmlAttribute]
        [DefaultValue(2)]
        public double Yoffset { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public double FontSize { get; set; }

        #endregion

        #region AUXILIARIA

        /// <summary>
        /// CatField, RefField and Display are carried over, so the copy keeps its field binding
        /// and display element.
        /// </summary>
        public CadDrawnField Copy()
        {
            // Value is the only member duplicated through its own Copy. The rest are numbers,
            // enums and strings, which are assigned directly.
            return new CadDrawnField()
                       {
                            Colspan = Colspan,
                            Column = Column,
                            DarkColor = DarkColor,
                            FontSize = FontSize,
                            CatField = CatField,
                            RefField = RefField,
                            Display = Display,
                            LightColor = LightColor,
                            PackageId = PackageId,
                            Row = Row,
                            Rowspan = Rowspan,
                            Value = Value == null ? null : Value.Copy(),
                            Xoffset = Xoffset,
                            Yoffset = Yoffset
                       };
        }

        #endregion
    }

    [LanronoSerializable]
    public class CadLine : ICardLine
    {
        /// <summary>
        /// Starts Row and Column at -1 and both spans at 1, the same values the DefaultValue
        /// attributes below declare.
        /// </summary>
        public CadLine()
        {
            Colspan = 1;
            Rowspan = 1;
            Column = -1;
            Row = -1;
        }

        /// <summary>
        /// Orientation carries no DefaultValue, so it is written for every line whatever its value.
        /// </summary>
        [XmlAttribute]
        public CardLineOrientation Orientation { get; set; }


        [XmlAttribute]
        [DefaultValue(-1)]
        public int Column { get; set; }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int Row { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int Colspan { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int Rowspan { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Bold { get; set; }

        [XmlAttribute]
        [DefaultValue(null)]
        public string LightColor { get; set; }

        [XmlAttribute]
        [DefaultValue(null)]
        public string DarkColor { get; set; }

        public CadLine Copy()
        {
            // Copies all eight stored properties, every one of them a plain value or string, so
            // nothing is shared by reference except strings.
            return new CadLine()
                       {
                            Bold = Bold,
                            Colspan = Colspan,
                            Column = Column,
                            DarkColor = DarkColor,
                            LightColor = LightColor,
                            Orientation = Orientation,
                            Row = Row,
                            Rowspan = Rowspan
                       };
        }
    }
}
