/*
 * Holds a card layout for one table as optional tabs plus ranges shown outside any tab. WireUp
 * binds each card field and drawn field to its DefDb definition, handing tab content to CardTab
 * and turning empty lists into null. ForEachField walks every field in a fixed order and reports
 * its tab, range and position to a callback, and Copy deep-copies the whole layout.
 */
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CardView : IView
    {
        public MultiLangString Name { get; set; }
        public List<CardRange> CardRanges { get; set; }
        public List<CardTab> CardTabs { get; set; }

        public ViewType ViewType { get { return ViewType.CardView; } }

        /// <summary>
        /// Tabs are wired first, then the direct ranges. Unlike in CardTab, a drawn field whose FId
        /// is in range but absent from the DefDb throws here unless designerMode is true, in which
        /// case it is simply left unbound.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode)
        {
            if (CardTabs != null && CardTabs.Count > 0)
            {
                foreach (var cardTab in CardTabs)
                {
                    cardTab.WireUp(defDb, designerMode);
                }
            }
            else
            {
                // An empty tab list is replaced by null, so after wiring the list is either null
                // or has at least one tab; the same holds for CardRanges below.
                CardTabs = null;
            }
            if (CardRanges != null && CardRanges.Count > 0)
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
                                    // Accepted drawn-field numbers run from 13000 to 13998; an FId
                                    // of 0 skips both the check and the lookup.
                                    if (drawnField.FId < 13000 || drawnField.FId >= 13999)
                                    {
                                        throw new ArgumentException("FId " + drawnField.FId + " not valid for DrawnFields of DefDb " + defDb.TableNo + " (Must be between 13000 and 13999)");
                                    }
                                    var defDbDrawnField = defDb.DrawnFieldsFId(drawnField.FId);
                                    if (defDbDrawnField != null)
                                    {
                                        drawnField.DbDrawnField = defDbDrawnField;
                                    }
                                    else if (!designerMode)
                                    {
                                        throw new ArgumentException("FId " + drawnField.FId + " not on DrawnFields of DefDb " +defDb.TableNo );
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                CardRanges = null;
            }
        }


        /// <summary>
        /// Calls deleg once per card field, passing the field, and once per drawn field, passing
        /// null and only the FId. Tab content comes first, then the direct ranges. pos counts
        /// within a range and restarts at 0 for its drawn fields, so the first card field and the
        /// first drawn field of a range both report pos 0.
        /// </summary>
        public void ForEachField(ForEachFieldDelegate deleg)
        {
            int tab = 0;
            if (CardTabs != null)
            {
                foreach (var cardTab in CardTabs)
                {
                    // range counts only ranges that have a CardFields list and restarts for each
                    // tab; a range without that list is not reported at all, drawn fields
                    // included.
                    int range = 0;
                    if (cardTab.CardRanges != null)
                    {
                        foreach (var cardRange in cardTab.CardRanges)
                        {
                            if (cardRange.CardFields != null)
                            {
                                int pos = 0;
                                foreach (var cardField in cardRange.CardFields)
                                {
                                    deleg.Invoke(cardField, tab, range, cardField.FId, pos);
                                    pos++;
                                }
                                pos = 0;
                                if (cardRange.DrawnFields != null)
                                {
                                    foreach (var drawnField in cardRange.DrawnFields)
                                    {
                                        deleg.Invoke(null, tab, range, drawnField.FId, pos);
                                        pos++;
                                    }
                                }
                                range++;
                            }
                        }
                        // tab advances only for tabs with a CardRanges list, so a tab without one
                        // takes no index and the next tab reuses it.
                        tab++;
                    }
                }
            }
            if (CardRanges == null)
            {
                return;
            }
            // Direct ranges report tab equal to the number of counted tabs, e.g. 2 after two tabs
            // with ranges or 0 when there are none, so they appear as one more tab after the last.
            int main = 0;
            foreach (var cardRange in CardRanges)
            {
                if (cardRange.CardFields != null)
                {
                    int pos = 0;
                    foreach (var cardField in cardRange.CardFields)
                    {
                        deleg.Invoke(cardField, tab, main, cardField.FId, pos);
                        pos++;
                    }
                    pos = 0;
                    if (cardRange.DrawnFields != null)
                    {
                        foreach (var drawnField in cardRange.DrawnFields)
                        {
                            deleg.Invoke(null, tab, main, drawnField.FId, pos);
                            pos++;
                        }
                    }
                    main++;
                }
            }
        }

        /// <summary>
        /// fKenn receives the FId; field is null when a drawn field is reported.
        /// </summary>
        public delegate void ForEachFieldDelegate(CardField field, int tab, int range, int fKenn, int pos);

        /// <summary>
        /// Name and both lists are deep-copied through the elements' Copy; a null list stays null.
        /// </summary>
        public CardView Copy()
        {
            var copy = new CardView {
                Name = Name==null? null : Name.Copy() }
                ;
            if (CardRanges != null)
            {
                copy.CardRanges = new List<CardRange>();
                foreach (var cardRange in CardRanges)
                {
                    copy.CardRanges.Add(cardRange.Copy());
                }
            }
            if (CardTabs == null)
            {
                return copy;
            }
            copy.CardTabs = new List<CardTab>();
            foreach (var cardtab in CardTabs)
            {
                copy.CardTabs.Add(cardtab.Copy());
                
            }
            return copy;
        }
    }
}
