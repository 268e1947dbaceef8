/*
 * Describes one column of a card range grid as a width kind plus a number, with optional minimum
 * and maximum widths. In XML the kind and the number travel together in the Width attribute
 * through WidthDef, written as "Auto", "*", "n*" or a plain number, while RowColType and Width
 * themselves are never serialized.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class ColumnDefinition
    {
        /// <summary>
        /// A new definition is a star column of width 0, which WidthDef writes as "0*".
        /// </summary>
        public ColumnDefinition()
        {
            Width = 0;
            MaxWidth = 0;
            MinWidth = 0;
            RowColType = RowColType.Asterix;
        }
        public ColumnDefinition(int width)
        {
            Width = width;
            RowColType = RowColType.Normal;
        }

        public ColumnDefinition(RowColType type)
        {
            RowColType = type;
            Width = 0;
        }

        [DefaultValue(0)]
        [XmlAttribute]
        public int MinWidth { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int MaxWidth { get; set; }

        [XmlIgnore]
        public RowColType RowColType { get; set; }

        [XmlIgnore]
        public int Width { get; set; }


        [DefaultValue("0")]
        [XmlAttribute("Width")]
        public string WidthDef
        {
            // Star width 1 gives "*", star width 3 gives "3*" and a fixed width of 120 gives
            // "120"; any other kind falls back to "0".
            get
            {
                switch (RowColType)
                {
                    case RowColType.Auto:
                        return "Auto";
                    case RowColType.Asterix:
                        return (Width != 1) ? (Width + "*") : "*";
                    case RowColType.Normal:
                        return Width + ""; 
                    default:
                        return "0";
                }
            }
            // "AUTO" in any letter case gives Auto with Width 1. Any value containing '*' gives a
            // star column: "*", "0*" and unparsable text such as "x*" all give Width 1, while "2*"
            // gives 2. Anything else is a fixed width, with 1 used when the text is not an
            // integer.
            set
            {
                if (value.ToLower() == "auto")
                {
                    RowColType = RowColType.Auto;
                    Width = 1;
                }
                else if (value.Contains("*"))
                {
                    int temp;
                    if (value == "*")
                    {
                        Width = 1;
                    }
                    else if (int.TryParse(value.Replace("*", ""), out temp) && temp != 0)
                    {
                        Width = temp;
                    }
                    else
                    {
                        Width = 1;
                    }
                    RowColType = RowColType.Asterix;
                }
                else
                {
                    RowColType = RowColType.Normal;
                    int temp;
                    Width = int.TryParse(value, out temp) ? temp : 1;
                }
            }
        }

        public ColumnDefinition Clone()
        {
            return new ColumnDefinition
            {
                MaxWidth = MaxWidth, MinWidth = MinWidth, RowColType = RowColType, Width = Width
            };
        }

        /// <summary>
        /// Unlike Clone, this assigns WidthDef last, so its setter re-derives both kind and width
        /// from the text; a star column of Width 0 ends with Width 1 this way, and so does an Auto
        /// column.
        /// </summary>
        public ColumnDefinition Copy()
        {
            return new ColumnDefinition
                   {
                       MaxWidth = MaxWidth, MinWidth = MinWidth, RowColType = RowColType, Width = Width, WidthDef=WidthDef
                   };
        }
    }
}
