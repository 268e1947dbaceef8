/*
 * View definition for tables of type Other. It gets a normal selection view when the base
 * definition has one.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Log;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class DefViewOther : DefView
    {
        public DefViewOther(DefViewWorld viewWorld, Core.View.DefView defViewOtherBase) : base(viewWorld, defViewOtherBase)
        {
            if (defViewOtherBase.SelectionView != null)
            {
                SelectionView = new SelectionViewNormal(this);
            }
        }

        public SelectionViewNormal SelectionView { get; }

        /// <summary>
        /// Not assigned here, so it stays null unless a derived class sets it.
        /// </summary>
        public OverviewView OverviewView { get; protected set; }

        public override string ToString()
        {
            return "View:Other:" + base.ToString();
        }
    }
}
