/*
 * View-layer wrapper around one database object definition that resolves its type and term catalog
 * identifiers against the world's catalog map.
 */
using CyroTix.DefLib.Core.View;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class DefViewObject : DefViewObjCat
    {
        public DefViewObject(DefViewWorld viewWorld, Core.View.DefView defViewObjectBase) : base(viewWorld, defViewObjectBase)
        {
        }

        /// <summary>
        /// Catalog ids are read from the underlying DefDbObjectBase, and an id absent from Catalogs
        /// yields null rather than throwing; TermCat below follows the same rule.
        /// </summary>
        public Db.Impl.DefDbObjCat TypeCat => ViewWorld.DbWorld.Catalogs.ContainsKey(((Core.Db.Impl.DefDbObjectBase)DefViewBase.DefDb).TypeCat) ? ViewWorld.DbWorld.Catalogs[((Core.Db.Impl.DefDbObjectBase)DefViewBase.DefDb).TypeCat] : null;

        public Db.Impl.DefDbObjCat TermCat => ViewWorld.DbWorld.Catalogs.ContainsKey(((Core.Db.Impl.DefDbObjectBase)DefViewBase.DefDb).TermCat) ? ViewWorld.DbWorld.Catalogs[((Core.Db.Impl.DefDbObjectBase)DefViewBase.DefDb).TermCat] : null;

        public override string ToString()
        {
            return "View:Object:" + base.ToString();
        }
    }
}
