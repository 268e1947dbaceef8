/*
 * Overview view for object and catalog tables that resolves each trans child of the base overview
 * against the view world. The list is empty when the base defines none.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class OverviewViewObjCat : OverviewView
    {
        public OverviewViewObjCat(DefView defView) : base(defView)
        {
            Transes = new List<TransChild>();
            if (defView.DefViewBase.OverviewView != null && defView.DefViewBase.OverviewView.Transes != null)
            {
                foreach (var transBase in defView.DefViewBase.OverviewView.Transes)
                {
                    Transes.Add(new TransChild(transBase, defView.ViewWorld));
                }
            }
        }

        public List<TransChild> Transes { get; }
    }
}
