/*
 * Describes one range of a view: a multilingual name, grid column and row definitions, and lists
 * of fields, lines and drawn fields. It also carries a package id, a display position, a
 * background and a border. Copy produces a range with new lists whose items are duplicated one by
 * one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CadViewRange : IRange
    {
        public CadViewRange()
        {
            // TopLeft matches the DefaultValue below, so a range left at TopLeft is not written
            // out and reads back as TopLeft.
            DisplayPosition = DisplayPosition.TopLeft;
        }

        #region ELEMENTS

        public MultiLangString Name { get; set; }

        public List<ColumnDefinition> ColumnDefinitions { get; set; }

        public List<RowDefinition> RowDefinitions { get; set; }

        public List<CadField> CadFields { get; set; }

        public List<CadLine> CadLines { get; set; }

        public List<CadDrawnField> DrawnFields { get; set; }

        #endregion

        #region ATTRIBUTES

        [XmlAttribute("PackageId")]
        [DefaultValue(0)]
        public int PackageId { get; set; }

        [DefaultValue(DisplayPosition.TopLeft)]
        [XmlAttribute]
        public DisplayPosition DisplayPosition { get; set; }

        [XmlAttribute]
        [DefaultValue("Transparent")]
        public string Background { get; set; }

        [XmlAttribute]
        [DefaultValue("Transparent")]
        public string Border { get; set; }

        #endregion

        #region AUXILIARIA

        public CadViewRange Copy()
        {
            // Scalar attributes and the name are set first. Each list is then rebuilt only if
            // present, so a null list stays null while an empty one becomes a new empty list.
            CadViewRange rng = new CadViewRange()
                {
                    Background = Background,
                    Border = Border,
                    DisplayPosition = DisplayPosition,
                    Name = Name == null ? null : Name.Copy(),
                    PackageId = PackageId
                };
            if (CadFields != null)
            {
                rng.CadFields = new List<CadField>();
                foreach (CadField f in CadFields)
                {
                    rng.CadFields.Add(f.Copy());
                }
            }
            if (CadLines != null)
            {
                rng.CadLines = new List<CadLine>();
                foreach (CadLine c in CadLines)
                {
                    rng.CadLines.Add(c.Copy());
                }
            }
            if (ColumnDefinitions != null)
            {
                rng.ColumnDefinitions = new List<ColumnDefinition>();
                foreach (ColumnDefinition c in ColumnDefinitions)
                {
                    // Column and row definitions duplicate themselves through Clone, and all other
                    // items through Copy.
                    rng.ColumnDefinitions.Add(c.Clone());
                }
            }
            if (RowDefinitions != null)
            {
                rng.RowDefinitions = new List<RowDefinition>();
                foreach (RowDefinition r in RowDefinitions)
                {
                    rng.RowDefinitions.Add(r.Clone());
                }
            }
            if (DrawnFields != null)
            {
                rng.DrawnFields = new List<CadDrawnField>();
                foreach (CadDrawnField d in DrawnFields)
                {
                    rng.DrawnFields.Add(d.Copy());
                }
            }

            return rng;
        }

        #endregion
    }
}
