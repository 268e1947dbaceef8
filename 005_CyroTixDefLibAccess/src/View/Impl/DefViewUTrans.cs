/*
 * View definition for UTrans tables. It gets a normal selection and overview view when the base
 * definition has them. Parent and Child resolve the two linked table views from the base database
 * definition.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Log;
using System.Runtime.CompilerServices;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.DefLib.Access.View.Impl
{
    public sealed class DefViewUTrans : DefView
    {
        /// <summary>
        /// Leaves every view and base reference null.
        /// </summary>
        public DefViewUTrans() { }

        public DefViewUTrans(DefViewWorld viewWorld, Core.View.DefView defViewUTransBase) : base(viewWorld, defViewUTransBase)
        {
            if (defViewUTransBase.SelectionView != null)
                SelectionView = new SelectionViewNormal(this);

            if (defViewUTransBase.OverviewView != null)
                OverviewView = new OverviewViewNormal(this);
        }

        public SelectionViewNormal SelectionView { get; }

        public OverviewView OverviewView { get; }

        /// <summary>
        /// Resolved again on every access. The cast throws when the base database is not a
        /// DefDbUTransBase.
        /// </summary>
        public DefView Parent => ViewWorld.Tables(((Core.Db.Impl.DefDbUTransBase) DefViewBase.DefDb).Parent);

        public DefView Child => ViewWorld.Tables(((Core.Db.Impl.DefDbUTransBase) DefViewBase.DefDb).Child);

        public override string ToString()
        {
            return "View:UTrans:" + base.ToString();
        }
    }
}
