/*
 * Describes one tab of a card view: its name and shortcut, the card ranges shown on it and the
 * package numbers it belongs to. Package numbers live in an int array that reaches XML as one
 * space-separated attribute through PackageIdStore. CardView calls WireUp after loading so the
 * card fields and drawn fields on the tab are bound to their definitions in the table's DefDb, and
 * Copy duplicates the tab together with its ranges.
 */
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CardTab
    {
        /// <summary>
        /// Backing store shared by PackageIdStore and PackageId; null means no package has been
        /// assigned.
        /// </summary>
        private int[] _packageId;

        public MultiLangString Name { get; set; }
        public MultiLangString Shortcut { get; set; }
        public List<CardRange> CardRanges { get; set; }

        [DefaultValue(0)]
        [XmlAttribute]
        public int TransTableNo { get; set; }


        #region PackageId


        [DefaultValue("")]
        [XmlAttribute("PackageId")]
        public string PackageIdStore
        {
            // Writes the numbers separated by single spaces, e.g. {3, 7} becomes "3 7". A missing
            // array, an empty one or the lone value 0 all give an empty string, which matches the
            // DefaultValue so the attribute is omitted.
            get
            {
                if (_packageId == null || _packageId.Length == 0)
                {
                    return "";
                }
                if (_packageId.Length == 1 && _packageId[0] == 0)
                {
                    return "";
                }
                return _packageId.Aggregate("", (c, p) => c + " " + p).Trim();
            }
            // An empty or null attribute yields {0}, the same as an unassigned tab. Otherwise each
            // space-separated token goes through int.Parse, so a token that is not an integer,
            // including the empty token produced by two adjacent spaces, throws FormatException.
            set
            {
                _packageId = string.IsNullOrEmpty(value)
                    ? new int[1]
                    : value.Split(' ').Select(int.Parse).ToArray();
            }
        }

        [XmlIgnore]
        public int[] PackageId
        {
            // Returns a fresh {0} when nothing is stored, without saving it, so writes into that
            // returned array are lost.
            get { return _packageId ?? new int[1]; }
            set { _packageId = value; }
        }

        #endregion

        /// <summary>
        /// For each range, looks up every card field by FId and binds it when found, leaving
        /// unknown ones unbound. Drawn fields are visited only when the range also has a CardFields
        /// list. A nonzero FId must lie from 13000 to 13998 or an ArgumentException stops wiring,
        /// and a drawn field missing from the DefDb is left unbound here regardless of
        /// designerMode.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode)
        {
            if (CardRanges != null)
            {
                foreach (var range in CardRanges)
                {
                    if (range.CardFields != null)
                    {
                        foreach (var cardField in range.CardFields)
                        {
                            var defField = defDb.FieldsFId(cardField.FId);
                            if (defField != null)
                            {
                                cardField.DbField = defField;
                            }
                        }
                        if (range.DrawnFields != null)
                        {
                            foreach (var drawnField in range.DrawnFields)
                            {
                                if (drawnField.FId != 0)
                                {
                                    if (drawnField.FId < 13000 || drawnField.FId >= 13999)
                                    {
                                        throw new ArgumentException("FId " + drawnField.FId + " not valid for DrawnFields of DefDb " + defDb.TableNo + " (Must be between 13000 and 13999)");
                                    }
                                    var defDbDrawnField = defDb.DrawnFieldsFId(drawnField.FId);
                                    if (defDbDrawnField != null)
                                    {
                                        drawnField.DbDrawnField = defDbDrawnField;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public CardTab Copy()
        {
            // PackageId is assigned by reference, so the copy and the original share one array;
            // only when nothing was stored does the copy get its own {0}.
            var copy = new CardTab
                        {
                            Name = Name==null? null : Name.Copy(),
                            PackageId = PackageId,
                            Shortcut = Shortcut==null? null : Shortcut.Copy(),
                            TransTableNo = TransTableNo
                        };
            if (CardRanges == null)
            {
                return copy;
            }
            copy.CardRanges = new List<CardRange>();
            foreach (var cardRange in CardRanges)
            {
                copy.CardRanges.Add(cardRange.Copy());
            }
            return copy;
        }
    }
}
