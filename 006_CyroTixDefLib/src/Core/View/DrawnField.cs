/*
 * Describes one cell of a drawn layout: its multilingual value, grid position and span, text
 * styling, kind and type, and numeric links to other fields and a package. Almost every scalar is
 * written as an XML attribute with a DefaultValue, so the XML serializer leaves out any value that
 * equals its default. DbDrawnField is not written to XML and is set only through the second
 * constructor or by direct assignment. Copy builds a new instance with every property carried
 * over.
 */
namespace CyroTix.DefLib.Core.View
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    using CyroTix.DefLib.Common.Enum;
    using CyroTix.DefLib.Core.Db;
    using CyroTix.DefLib.Core.Enum;
    using CyroTix.DefLib.Core.Interfaces;
    using CyroTix.Framework.Serialization;
    using CyroTix.MultiLang;

    [LanronoSerializable]
    public class DrawnField : IDrawnField
    {
        /// <summary>
        /// Spans start at 1 to agree with their DefaultValue(1). The XML serializer omits a span of
        /// 1 on write, so on read there is no attribute to restore it from, and this constructor
        /// supplies the value instead.
        /// </summary>
        public DrawnField()
        {
            this.Rowspan = 1;
            this.Colspan = 1;
        }

        public DrawnField(DbDrawnField field)
            : this()
        {
            this.DbDrawnField = field;
        }

        public MultiLangString Value { get; set; }

        [XmlAttribute]
        public int Row { get; set; }
        [XmlAttribute]
        public int Column { get; set; }

        [XmlAttribute, DefaultValue(1)]
        public int Colspan { get; set; }
        [XmlAttribute, DefaultValue(1)]
        public int Rowspan { get; set; }

        [XmlAttribute, DefaultValue("")]
        public string Color { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool Bold { get; set; }

        [DefaultValue(false)]
        [XmlAttribute]
        public bool Italic { get; set; }
        [DefaultValue(DrawnFieldKind.Normal)]
        [XmlAttribute]
        public DrawnFieldKind Kind { get; set; }
        [XmlAttribute, DefaultValue(0)]

        public int FId { get; set; }
        [DefaultValue(DrawnFieldType.String)]
        [XmlAttribute]
        public DrawnFieldType Type { get; set; }
        /// <summary>
        /// Ignored by the XML serializer, so a field read back from XML has this null until code
        /// assigns it.
        /// </summary>
        [XmlIgnore]
        public DbDrawnField DbDrawnField { get; set; }

        [XmlAttribute, DefaultValue(0)]
        public int CatField { get; set; }
        [XmlAttribute, DefaultValue(0)]
        public int RefField { get; set; }

        [XmlAttribute, DefaultValue(DisplayElement.Text)]
        public DisplayElement Display { get; set; }
        [XmlAttribute, DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment HorizontalAlignment { get; set; }

        [DefaultValue(0)]
        [XmlAttribute("PackageId")]
        public int PackageId { get; set; }

        public DrawnField Copy()
        {
            // Value goes through its own Copy when present and stays null otherwise. DbDrawnField
            // is assigned directly rather than copied, so the new cell links to the same database
            // field as the original.
            return new DrawnField()
                       {
                           Bold = this.Bold,
                           CatField = this.CatField,
                           Color = this.Color,
                           Colspan = this.Colspan,
                           Column = this.Column,
                           DbDrawnField = this.DbDrawnField,
                           Display = this.Display,
                           FId = this.FId,
                           Italic = this.Italic,
                           Kind = this.Kind,
                           PackageId = this.PackageId,
                           RefField = this.RefField,
                           Row = this.Row,
                           Rowspan = this.Rowspan,
                           Type = this.Type,
                           Value = this.Value == null ? null : this.Value.Copy(),
                           HorizontalAlignment = this.HorizontalAlignment
                       };
        }
    }
}
