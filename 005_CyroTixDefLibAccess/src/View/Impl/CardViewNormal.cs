/*
 * Card view built from a flat list of card ranges. WireUp fills CardRanges from the base
 * definition and must run before the All* properties are read. For UTrans ranges it borrows the
 * first range of the loaded UTrans view. AllCardFields and AllCardDrawnFields flatten the fields
 * of ranges that belong to this view's table and cache the result. For views of type Other that
 * have a search view, WireUp also appends a search field for field id 6 when it is missing.
 */
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Search;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Utils;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class CardViewNormal : CardView
    {
        public CardViewNormal(DefView defView) : base(defView)
        {
        }

        public override CardField[] AllCardFields
        {
            get
            {
                // The volatile cache is read once into a local. Concurrent first reads may each
                // build an array, and the last write is kept.
                var fields = _allCardFields;
                if (fields != null)
                    return fields;
                var list = new List<CardField>();
                // A UTrans view contributes only its first range. With no ranges the empty list is
                // used.
                var ranges = DefView is DefViewUTrans && CardRanges.Count > 0
                    ? new List<CardRange> { CardRanges[0] }
                    : CardRanges;
                // Leaves out ranges whose card view belongs to a different table.
                foreach (var cardRange in ranges.Where(r => r.CardView.DefView.TableNo == DefView.TableNo))
                    list.AddRange(cardRange.CardFields);
                fields = list.ToArray();
                _allCardFields = fields;
                return fields;
            }
        }
        /// <summary>
        /// Not serialized, so it is rebuilt on the first read after deserialization.
        /// </summary>
        [NonSerialized, LanronoNonSerialized] private volatile CardField[] _allCardFields;

        public override CardDrawnField[] AllCardDrawnFields
        {
            get
            {
                var fields = _allCardDrawnFields;
                if (fields != null)
                    return fields;
                var list = new List<CardDrawnField>();
                // Unlike AllCardFields, a UTrans view is not cut down to its first range here.
                foreach (var cardRange in CardRanges.Where(r => r.CardView.DefView.TableNo == DefView.TableNo))
                    list.AddRange(cardRange.CardDrawnFields);
                fields = list.ToArray();
                _allCardDrawnFields = fields;
                return fields;
            }
        }
        [NonSerialized, LanronoNonSerialized] private volatile CardDrawnField[] _allCardDrawnFields;

        public List<CardRange> CardRanges { get; private set; }

        public override string ToString()
        {
            return "CardView:Normal:" + base.ToString();
        }

        internal override void WireUp(DefView defView)
        {
            //CardRanges
            CardRanges = new List<CardRange>();
            foreach (Core.View.CardRange cardRangeBase in defView.DefViewBase.CardView.CardRanges)
            {
                // Invisible ranges get no CardRange at all.
                if (!cardRangeBase.IsVisible) continue;
                if (cardRangeBase.RangeType == CardRangeType.UTrans)
                {
                    // A UTrans range is dropped when that UTrans view is not loaded or has no
                    // ranges.
                    if (!DefView.ViewWorld.LoadedUTranses.ContainsKey(cardRangeBase.UTransTableNo)) continue;
                    var parents = ((CardViewNormal)DefView.ViewWorld.UTranses(cardRangeBase.UTransTableNo).CardView).CardRanges.ToList();
                    if (parents.Count <= 0) continue;
                    CardRange parent = parents[0];
                    // The borrowed range records this view as its trans view; the cast gives null
                    // when this view is not a DefViewTrans.
                    parent.OTrans = DefView as DefViewTrans;
                    // The new range reuses the UTrans view's first range definition under this
                    // range's identifier. Its rule id is replaced only by a non-empty one.
                    var utransRange = new CardRange(parent.CardRangeBase, cardRangeBase.Identifier);
                    if (!string.IsNullOrEmpty(cardRangeBase.RuleId))
                        utransRange.RuleId = cardRangeBase.RuleId;
                    parent.OTrans = DefView as DefViewTrans;
                    // Wired against the UTrans view's card view, not this one.
                    utransRange.WireUp(parent.CardView);
                    CardRanges.Add(utransRange);
                    continue;
                }
                var cardRange = new CardRange(cardRangeBase);
                cardRange.WireUp(defView.CardView);
                CardRanges.Add(cardRange);
            }

            if (defView.DefViewBase.DefType != DefTypes.Other)
                return;
            if (defView.SearchView == null)
                return;
            // Field id 6 is added at most once: if the search view already has it, nothing
            // changes.
            if (defView.DefViewBase.DefType == DefTypes.Other &&
                defView.SearchView.SearchFields.Any(s => s.FId == 6))
                return;
            var findNamesFieldBase = defView.DefViewBase.DefDb.FieldsFId(6);
            var findNamesField = defView.DefDb.FieldsFId(6);
            // Both the base and the access definition of field 6 are needed; if either is missing
            // the search view stays as it is.
            if (findNamesFieldBase == null || findNamesField == null)
                return;

            var newFields = 
                defView.SearchView.SearchFields.ToList();
            newFields.Add(new SearchField(new Core.View.Search.SearchField(findNamesFieldBase), findNamesField));
            // The whole list is replaced through the setter rather than changed in place.
            defView.SearchView.SearchFields = newFields;
        }
    }
}
