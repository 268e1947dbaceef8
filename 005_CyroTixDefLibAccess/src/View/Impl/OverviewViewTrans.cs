/*
 * Overview view for trans tables that resolves each UTrans child of the base overview against the
 * view world. The list is empty when the base defines none.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class OverviewViewTrans : OverviewView
    {
        public OverviewViewTrans(DefView defView) : base(defView)
        {
            UTranses = new List<UTransChild>();
            if (defView.DefViewBase.OverviewView != null && defView.DefViewBase.OverviewView.UTranses != null)
            {
                foreach (var uTransBase in defView.DefViewBase.OverviewView.UTranses)
                {
                    UTranses.Add(new UTransChild(uTransBase, defView.ViewWorld));
                }
            }            
        }

        public List<UTransChild> UTranses { get; internal set; }
    }
}
