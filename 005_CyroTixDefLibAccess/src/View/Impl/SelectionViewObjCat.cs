/*
 * Selection view for object and catalog tables that resolves each trans child of the base
 * selection definition against the view world. The list is empty when the base defines none.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class SelectionViewObjCat : DefLib.Access.View.Selection.SelectionView
    {
        public SelectionViewObjCat(DefView defView) : base(defView)
        {
            Transes = new List<TransChild>();
            if (defView.DefViewBase.SelectionView != null && defView.DefViewBase.SelectionView.Transes != null)
            {
                foreach (Core.TransChild transBase in defView.DefViewBase.SelectionView.Transes)
                {
                    Transes.Add(new TransChild(transBase, defView.ViewWorld));
                }
            }
        }

        public List<TransChild> Transes { get; internal set; }
    }
}
