using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class RowDefinition
    {
        /// <summary>
        /// The parameterless form means a proportional "*" row with weight 0 until HeightDef is
        /// read from XML.
        /// </summary>
        public RowDefinition()
        {
            Height = 0;
            MaxHeight = 0;
            MinHeight = 0;
            RowColType = RowColType.Asterix;
        }
        public RowDefinition(int height)
        {
            Height = height;
            RowColType = RowColType.Normal;
        }

        public RowDefinition(RowColType type)
        {
            RowColType = type;
            Height = 0;
        }

        [DefaultValue(0)]
        [XmlAttribute]
        public int MinHeight { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int MaxHeight { get; set; }

        [XmlIgnore]
        public RowColType RowColType { get; set; }

        [XmlIgnore]
        public int Height { get; set; }


        /// <summary>
        /// XML form of the height: "Auto", "*" or "3*" for proportional weight, or a plain number of
        /// units.
        /// </summary>
        [DefaultValue("0")]
        [XmlAttribute("Height")]
        public string HeightDef
        {
            get
            {
                switch (RowColType)
                {
                    case RowColType.Auto:
                        return "Auto";
                    case RowColType.Asterix:
                        return (Height != 1) ? (Height + "*") : "*";
                    case RowColType.Normal:
                        return Height + ""; 
                    default:
                        return "0";
                }
            }
            // A "*" value that does not parse or is 0 becomes weight 1, e.g. "x*" reads as "*"; a
            // plain value that does not parse becomes 1. A null value throws.
            set
            {
                if (value.ToLower() == "auto")
                {
                    RowColType = RowColType.Auto;
                    Height = 1;
                }
                else if (value.Contains("*"))
                {
                    int temp;
                    if (value == "*")
                    {
                        Height = 1;
                    }
                    else if (int.TryParse(value.Replace("*", ""), out temp) && temp != 0)
                    {
                        Height = temp;
                    }
                    else
                    {
                        Height = 1;
                    }
                    RowColType = RowColType.Asterix;
                }
                else
                {
                    RowColType = RowColType.Normal;
                    int temp;
                    Height = int.TryParse(value, out temp) ? temp : 1;
                }
            }
        }

        public RowDefinition Clone()
        {
            return new RowDefinition
            {
                MaxHeight = MaxHeight, MinHeight = MinHeight, RowColType = RowColType, Height = Height
            };
        }

        public RowDefinition Copy()
        {
            // HeightDef is set last and parses the string again, giving the same type and height for
            // the values the getter writes.
            return new RowDefinition
                   {
                       MaxHeight = MaxHeight, MinHeight = MinHeight, RowColType = RowColType, Height = Height, HeightDef=HeightDef
                   };
        }
    }
}
