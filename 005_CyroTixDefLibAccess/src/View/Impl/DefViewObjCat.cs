/*
 * View definition for object and catalog tables. It creates the ObjCat selection and overview
 * views only when the base definition has them; otherwise they stay null.
 */
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Log;
using System;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class DefViewObjCat : DefView
    {
        public DefViewObjCat(DefViewWorld viewWorld, Core.View.DefView defViewBase) : base(viewWorld, defViewBase)
        {
            if (defViewBase.SelectionView != null)
            {
                SelectionView = new SelectionViewObjCat(this);
            }

            if (defViewBase.OverviewView != null) OverviewView = new OverviewViewObjCat(this);
        }

        public SelectionViewObjCat SelectionView { get; }

        public OverviewViewObjCat OverviewView { get; protected set; }

        /// <summary>
        /// The cast throws when DefDb is not a DefDbObjCat.
        /// </summary>
        public DefDbObjCat DefDbCatalog => (DefDbObjCat)DefDb;

        public override string ToString()
        {
            // Any database that is not a DefDbObject is labelled a catalog.
            return (DefDb is DefDbObject ? "Object:" : "Catalog:") + base.ToString();
        }
    }
}
