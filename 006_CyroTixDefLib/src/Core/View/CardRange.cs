/*
 * Defines one range of a card layout: its display name, visibility and record count, plus the
 * lists of columns, rows, fields, lines and drawn fields that make up its content. The
 * parameterless constructor and the DefaultValue attributes agree, so an XML serializer that skips
 * default-valued members writes a freshly built range with few attributes. Copy produces an
 * independent deep copy by calling Copy on each nested element, which CardTab and CardView rely on
 * when they duplicate whole layouts.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CardRange : IRange
    {
        /// <summary>
        /// Values set here match the DefaultValue attributes below; changing one without the other
        /// makes the serializer write a member it would otherwise omit, or the reverse.
        /// </summary>
        public CardRange()
        {
            RangeType = CardRangeType.Normal;
            UTransTableNo = 0;
            NbVisibleRecords = 1;
            IsVisible = true;
        }

        [DefaultValue(CardRangeType.Normal)]
        [XmlAttribute]
        public CardRangeType RangeType { get; set; }

        [DefaultValue(0)]
        [XmlAttribute]
        public int UTransTableNo { get; set; }

        /// <summary>
        /// Interne und für alle Anzeigen.
        /// </summary>
        public MultiLangString Name { get; set; }

        /// <summary>
        /// Sichtbarer Name der Card-Range
        /// </summary>
        [XmlAttribute]
        public string Identifier { get; set; }

        /// <summary>
        /// Sichtbarer Name der Card-Range
        /// </summary>
        [XmlIgnore]
        public string InternalName
        {
            // Picks a label in this order: a placeholder when there is no name, the transaction
            // table number in angle brackets when the name is empty and that number is positive
            // (UTransTableNo 5 gives "<5>"), the placeholder again for any other empty name, and
            // otherwise the name itself, returned through the conversion of MultiLangString to
            // string.
            get
            {
                if (Name == null)
                {
                    return "<Ohne Bezeichner>";
                }
                if (Name.Length == 0 && UTransTableNo > 0)
                {
                    return "<" + UTransTableNo + ">";
                }
                if (Name.Length == 0)
                {
                    return "<Ohne Bezeichner>";
                }
                return Name; 

            }
        }

        public MultiLangString Shortcut { get; set; }

        public List<ColumnDefinition> ColumnDefinitions { get; set; }
        public List<RowDefinition> RowDefinitions { get; set; }
        public List<CardField> CardFields { get; set; }
        public List<CardLine> CardLines { get; set; }
        public List<DrawnField> DrawnFields { get; set; }

        [DefaultValue(true)]
        [XmlAttribute]
        public bool IsVisible { get; set; }

        [DefaultValue(1)]
        [XmlAttribute]
        public int NbVisibleRecords { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int MinHeight { get; set; }

        [XmlAttribute("PackageId")]
        [DefaultValue(0)]
        public int PackageId { get; set; }

        [DefaultValue("")]
        [XmlAttribute]
        public string RuleId { get; set; }
        

        /// <summary>
        /// Value members are copied directly and the two MultiLangString members through their own
        /// Copy. Each nested list is rebuilt element by element from the elements' Copy results,
        /// and a null list stays null in the copy rather than becoming empty.
        /// </summary>
        public CardRange Copy()
        {
            var copy = new CardRange
            {
                Identifier = Identifier,
                IsVisible = IsVisible,
                MinHeight = MinHeight,
                Name = Name==null? null : Name.Copy(),
                NbVisibleRecords = NbVisibleRecords,
                PackageId = PackageId,
                RangeType = RangeType,
                RuleId = RuleId,
                Shortcut=Shortcut==null? null : Shortcut.Copy(),
                UTransTableNo = UTransTableNo
            };
            if (CardFields != null)
            {
                copy.CardFields = new List<CardField>();
                foreach (var field in CardFields)
                {
                    copy.CardFields.Add(field.Copy());
                }
            }
            if (CardLines != null)
            {
                copy.CardLines = new List<CardLine>();
                foreach (var cardLine in CardLines)
                {
                    copy.CardLines.Add(cardLine.Copy());
                }
            }
            if (ColumnDefinitions != null)
            {
                copy.ColumnDefinitions = new List<ColumnDefinition>();
                foreach (var columnDefinition in ColumnDefinitions)
                {
                    copy.ColumnDefinitions.Add(columnDefinition.Copy());
                }
            }
            if (DrawnFields != null)
            {
                copy.DrawnFields = new List<DrawnField>();
                foreach (var builtInField in DrawnFields)
                {
                    copy.DrawnFields.Add(builtInField.Copy());
                }
            }
            if (RowDefinitions != null)
            {
                copy.RowDefinitions = new List<RowDefinition>();
                foreach (var rowDefinition in RowDefinitions)
                {
                    copy.RowDefinitions.Add(rowDefinition.Copy());
                }
            }
            return copy;
        }
    }
}
