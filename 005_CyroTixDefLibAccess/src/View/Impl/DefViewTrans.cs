/*
 * View definition for trans tables. It creates a trans selection view and a trans overview view,
 * each listing the table's UTrans children, but only when the base definition provides them.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Log;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class DefViewTrans : DefView
    {
        public DefViewTrans(DefViewWorld viewWorld, Core.View.DefView defViewTransBase) : base(viewWorld, defViewTransBase)
        {
            if (defViewTransBase.SelectionView != null)
                SelectionView = new SelectionViewTrans(this);

            if (defViewTransBase.OverviewView != null)
                OverviewView = new OverviewViewTrans(this);
        }

        public SelectionViewTrans SelectionView { get; }

        public OverviewView OverviewView { get; protected set; }

        public override string ToString()
        {
            return "View:Trans:" + base.ToString();
        }
    }
}
