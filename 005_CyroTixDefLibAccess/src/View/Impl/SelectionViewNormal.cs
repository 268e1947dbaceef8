/*
 * Selection view that adds nothing to its base.
 */
using CyroTix.DefLib.Access.View.Selection;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class SelectionViewNormal : SelectionView
    {
        public SelectionViewNormal(DefView defView) : base(defView)
        {
        }
    }
}
