/*
 * Selection view for trans tables. It lists the table's UTrans children and finds the other trans
 * views that reach this table through a UTrans with a given parent table.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class SelectionViewTrans : SelectionViewNormal
    {
        public SelectionViewTrans(DefView defView) : base(defView)
        {
            UTranses = new List<UTransChild>();
            if (defView.DefViewBase.SelectionView != null && defView.DefViewBase.SelectionView.UTranses != null)
            {
                foreach (Core.UTransChild uTransBase in defView.DefViewBase.SelectionView.UTranses)
                {
                    UTranses.Add(new UTransChild(uTransBase, defView.ViewWorld));
                }
            }
        }

        public List<UTransChild> UTranses { get; internal set; }

        /// <summary>
        /// Cached for the most recent parent table; a call with a different parent table
        /// recomputes the result.
        /// </summary>
        public List<SelectionViewTrans> GetOTranses(DefViewWorld defviewworld, int parenttableNo)
        {
            if (_otranses == null || _otransesParentTableNo != parenttableNo)
            {
                _otranses = GetOTranses(defviewworld, DefView.TableNo, parenttableNo);
                _otransesParentTableNo = parenttableNo;
            }
            return _otranses;
        }

        private List<SelectionViewTrans> _otranses;
        /// <summary>
        /// Defaults to 0; the null check on the list still forces the first computation even for
        /// parent table 0.
        /// </summary>
        private int _otransesParentTableNo;

        /// <summary>
        /// Scans every table in the database world and keeps the trans views, other than this
        /// table's, that have a UTrans whose child is this table and whose parent is parenttableNo.
        /// </summary>
        public static List<SelectionViewTrans> GetOTranses(DefViewWorld defviewworld, int transtableno, int parenttableNo)
        {
            var otranses = new List<SelectionViewTrans>();
            foreach (var pair in defviewworld.DbWorld.Tables)
            {
                if (!(pair.Value is Db.Impl.DefDbTrans)) continue;

                var defView = defviewworld.Transes(pair.Key);
                // Trans tables with no view or no selection view are skipped.
                if (defView?.SelectionView == null) continue;
                var oTrans = defView.SelectionView;
                if (oTrans.DefView.TableNo == transtableno) continue;

                foreach (var utrans in oTrans.UTranses)
                {
                    if (utrans.UTrans.Child.TableNo != transtableno) continue;
                    if (utrans.UTrans.Parent.TableNo != parenttableNo) continue;
                    // Each matching UTrans entry adds the view once, so a view with two matching
                    // entries appears twice.
                    otranses.Add(oTrans);
                }
            }
            return otranses;
        }
    }
}
