/*
 * Specializes the object-or-catalog table for object tables, whose base must be a DefDbObjectBase,
 * and starts each object as active. The term and type catalogs are looked up by number in
 * World.Catalogs. Each is null when its number is not there or the object has been marked
 * inactive.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db.Impl
{
    public sealed class DefDbObject : DefDbObjCat
    {
        public DefDbObject(DefDbWorld world, Core.Db.DefDb baseDefDb) : base(world, baseDefDb)
        {
            if (!(baseDefDb is DefDbObjectBase))
            {
                throw new System.ArgumentException("baseDefDb is not of type DefDbObjectBase");
            }
            IsActiv = true;
        }

        public override string TableType => LangHelper.T("1878#Objekt");

        public DefDbObjectBase BaseDbObject => (DefDbObjectBase) BaseDefDb;

        public DefDbObjCat TermCat =>
            World.Catalogs.ContainsKey(BaseDbObject.TermCat) && IsActiv
                ? World.Catalogs[BaseDbObject.TermCat]
                : null;

        public DefDbObjCat TypeCat =>
            World.Catalogs.ContainsKey(BaseDbObject.TypeCat) && IsActiv
                ? World.Catalogs[BaseDbObject.TypeCat]
                : null;

        public bool IsActiv { get; set; }

        public override string ToString()
        {
            return "Object: " + base.ToString();
        }
    }
}
