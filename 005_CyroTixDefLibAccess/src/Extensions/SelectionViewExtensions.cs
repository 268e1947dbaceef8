/*
 * Picks the selection fields shown by default in a list or filter. It uses the fields flagged for
 * that purpose and otherwise falls back to fixed field ids chosen by the kind of view behind the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Access.View.Selection;

namespace CyroTix.DefLib.Access.Extensions
{
    public static class SelectionViewExtensions
    {

        public static List<SelectionField> GetDefaultSelectionFieldsForList(this SelectionView selectionView)
        {
            return CheckAddFields(selectionView,
                selectionView.SelectionFields.Where(x => x.IsInDefaultList).ToList());
        }

        public static List<SelectionField> GetDefaultSelectionFieldsForFilter(this SelectionView selectionView)
        {
            // The fallback runs before the searchable check, so fallback fields that are not
            // searchable are dropped and the result can be empty.
            return CheckAddFields(selectionView, 
                selectionView.SelectionFields.Where(x => x.IsInDefaultFilter).ToList()).Where(sf => sf.DbField.IsSearchable()).ToList();
        }


        private static List<SelectionField> CheckAddFields(SelectionView selectionView, List<SelectionField> defaultFields)
        {
            // Fields flagged as defaults are returned unchanged; the fallback applies only when
            // none are flagged.
            if (defaultFields == null || !defaultFields.Any())
            {
                var fIds = new List<int>();
                if (selectionView.DefView is DefViewObjCat)
                {
                    fIds.Add(5);
                    fIds.Add(12);
                }
                else if (selectionView.DefView is DefViewTrans)
                {
                    fIds.Add(6);
                    fIds.Add(11);
                    fIds.Add(138);
                }
                else
                {
                    // For any other view kind, the empty or null list comes back as given.
                    return defaultFields;
                }

                defaultFields = selectionView.SelectionFields.Where(x => fIds.Contains(x.FId)).ToList();
                // When none of the fixed ids exist but the view has fields, every field sharing
                // the first field's FId is used. For FIds 7, 9, 7 that gives both fields with FId
                // 7.
                if (defaultFields.Count == 0 && selectionView.SelectionFields.Count != 0)
                {
                    defaultFields = selectionView.SelectionFields.Where(x => x.FId == selectionView.SelectionFields.Select(y => y.FId).First()).ToList();
                }
            }
            return defaultFields;
        }
    }
}
