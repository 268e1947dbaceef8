/*
 * Handles tables that are neither objects nor catalogs: such a table has a physical table and
 * sorts on the primary key field, but asking for its PkField or CatalogPkField throws
 * NotSupportedException. Removing a child table does nothing and Check always passes.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db.Impl
{
    public sealed class DefDbOther : DefDb
    {
        public DefDbOther(DefDbWorld world, Core.Db.DefDb baseDefDb) : base(world, baseDefDb)
        {
            if (!(baseDefDb is DefDbOtherBase))
            {
                throw new System.ArgumentException("baseDefDb is not of type DefDbOtherBase");
            }
        }

        public override string TableType => LangHelper.T("18#Andere");

        public DefDbOtherBase Core => (DefDbOtherBase) BaseDefDb;

        public override Field CatalogPkField => throw new System.NotSupportedException();

        public override bool HasPhysicalTable => true;
        public override Field PkField => throw new System.NotSupportedException();

        public override List<Field> SortFields => new List<Field> {FieldsFId(FKenns.PrimaryKey)};

        public override void BuildInternalFields()
        {
            // Only tables numbered above 2 get fields; for table numbers 2 and below neither the
            // base's internal fields nor the inherited ones are added.
            if (TableNo > 2)
            {
                foreach (var field in BaseDefDb.InternalFields)
                {
                    Insert(new Field(this, field));
                }
                base.BuildInternalFields();
            }
        }

        public override string ToString()
        {
            return "Unknown: " + base.ToString();
        }

        internal override bool Check()
        {
            return true;
        }

        internal override void Remove(int tableNo)
        {
        }
    }
}
