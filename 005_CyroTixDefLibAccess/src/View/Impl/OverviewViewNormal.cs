/*
 * Overview view with no behaviour of its own beyond its base.
 */
using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class OverviewViewNormal : OverviewView
    {
        public OverviewViewNormal(DefView defView) : base(defView)
        {
        }
    }
}
