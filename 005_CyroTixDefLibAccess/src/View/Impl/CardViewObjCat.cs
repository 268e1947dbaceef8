/*
 * Card view organised as tabs, each holding card ranges. WireUp creates one CardTab per base tab
 * and must run before the All* properties are read. When a search view exists and lacks the
 * ObjCatId field, WireUp appends it. AllCardFields and AllCardDrawnFields walk the tabs in order,
 * take only Normal ranges of this view's table, and cache the flattened arrays.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Core.View.Search;
using CyroTix.Framework.Utils;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class CardViewObjCat : CardView
    {
        /// <summary>
        /// Caches are not serialized and are rebuilt on the first read after deserialization.
        /// Concurrent first reads may each build one, and the last write is kept.
        /// </summary>
        [NonSerialized, LanronoNonSerialized] private volatile CardField[] _allCardFields;
        [NonSerialized, LanronoNonSerialized] private volatile CardDrawnField[] _allCardDrawnFields;

        public CardViewObjCat(DefView defView) : base(defView)
        {
        }

        public override CardField[] AllCardFields
        {
            get
            {
                var fields = _allCardFields;
                if (fields != null)
                    return fields;
                var list = new List<CardField>();
                foreach (var tab in CardTabs)
                {
                    foreach (var cardRange in tab.CardRanges)
                    {
                        // Ranges of any other type, and ranges wired to another table's view, add
                        // no fields.
                        if (cardRange.RangeType == CardRangeType.Normal && cardRange.CardView.DefView.TableNo == DefView.TableNo)
                            list.AddRange(cardRange.CardFields);
                    }
                }
                fields = list.ToArray();
                _allCardFields = fields;
                return fields;
            }
        }

        public override CardDrawnField[] AllCardDrawnFields
        {
            get
            {
                var fields = _allCardDrawnFields;
                if (fields != null)
                    return fields;
                var list = new List<CardDrawnField>();
                // Same filter and tab order as AllCardFields.
                foreach (var cardRange in CardTabs.SelectMany(tab => tab.CardRanges.Where(r =>
                             r.RangeType == CardRangeType.Normal && r.CardView.DefView.TableNo == DefView.TableNo)))
                    list.AddRange(cardRange.CardDrawnFields);
                fields = list.ToArray();
                _allCardDrawnFields = fields;
                return fields;
            }
        }

        public List<CardTab> CardTabs { get; private set; }
        
        public override string ToString()
        {
            return "CardView:ObjCat:" + base.ToString();
        }

        internal override void WireUp(DefView defView)
        {
            //CardTabs
            CardTabs = new List<CardTab>();
            foreach (Core.View.CardTab tabBase in defView.DefViewBase.CardView.CardTabs)
            {
                // Each tab gets this card view as its owner.
                CardTabs.Add(new CardTab(this, tabBase));
            }

            if (defView.SearchView == null)
                return;
            // All(...) is true when no search field has ObjCatId, including an empty list. So this
            // returns only when the field is already present, and the field is never added twice.
            if (!defView.SearchView.SearchFields.All(s => s.FId != (int)FKenns.ObjCatId))
                return;
            var fidBase = defView.DefViewBase.DefDb.FieldsFId((int)FKenns.ObjCatId);
            var fid = defView.DefDb.FieldsFId((int)FKenns.ObjCatId);
            // Both the base and the access definition are needed, or the search view stays as it
            // is.
            if (fidBase == null || fid == null)
                return;

            var newFields = defView.SearchView.SearchFields.ToList();
            newFields.Add(new SearchField(new Core.View.Search.SearchField(fidBase), fid));
            // The list is replaced as a whole through the setter.
            defView.SearchView.SearchFields = newFields;
        }
    }
}
