/*
 * Describes a sub-movement that links a parent catalog to a child movement and has no physical
 * table of its own. The constructor wraps each base field in a UTransField. BuildInternalFields
 * adds the internal fields and any non-nullable, non-virtual child fields still missing by field
 * id, and then builds indexes. WireUp next prefixes parent and child column names with P and C and
 * drops the fields it cannot match. Parent, Child and OTrans are looked up in the world on every
 * read and may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db.Impl
{
    public class DefDbUTrans : DefDb
    {
        public DefDbUTrans(DefDbWorld world, CyroTix.DefLib.Core.Db.DefDb baseDefDb)
            : base(world, baseDefDb)
        {
            // baseDefDb must be a DefDbUTransBase, or this throws ArgumentException. Fields is
            // then replaced by wrappers around the base fields.
            if (!(baseDefDb is DefDbUTransBase))
                throw new ArgumentException("baseDefDb is not of type DefDbUTransBase");
            Fields = new List<Field>();
            foreach (var f in BaseDefDb.Fields)
                Fields.Add(new UTransField(this, f));
        }

        private void WireUp()
        {
            List<Field> noMatch = new List<Field>();
            // Every field must be a UTransField, or this throws InvalidCastException. Virtual
            // fields pass through untouched.
            foreach (var f in Fields)
            {
                var uTransField = f as UTransField;
                if (uTransField == null)
                    throw new InvalidCastException("UTrans may only contain UTrans Fields");

                if (!f.IsVirtual)
                {
                    try
                    {
                        switch (uTransField.Origin)
                        {
                            case UTransFieldOrigin.None:
                                noMatch.Add(uTransField);
                                break;
                            case UTransFieldOrigin.Parent:
                            case UTransFieldOrigin.Child:
                                WireUpField(ref uTransField);
                                break;
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // A field whose wiring throws NullReferenceException is treated like a
                        // field with no origin and is dropped.
                        noMatch.Add(uTransField);
                    }
                    continue;
                }
            }
            // Removal waits until the loop ends because Fields cannot change while it is being
            // enumerated.
            if (noMatch.Count <= 0) return;
            //The fields that have no match just yet, could be a side effect of joins on an export command
            foreach (var f in noMatch)
                Fields.Remove(f);
        }

        public override string TableType
        {
            get { return LangHelper.T("2929#Unterbewegung"); }
        }

        public DefDbUTransBase BaseDb
        {
            get { return (DefDbUTransBase) BaseDefDb; }
        }

        public DefDbObjCat Parent
        {
            get
            {
                DefDb defDb;
                if (World.Tables.TryGetValue(BaseDb.Parent, out defDb))
                    return defDb as DefDbObjCat;
                return null;
            }
        }

        public DefDbTrans Child
        {
            get
            {
                if (World.Transes.ContainsKey(BaseDb.Child))
                    return World.Transes[BaseDb.Child];
                return null;
            }
        }

        public DefDbTrans OTrans
        {
            get
            {
                DefDbTrans defDbTrans;
                if (World.Transes.TryGetValue(BaseDb.OTrans, out defDbTrans))
                    return defDbTrans;
                return null;
            }
        }

        #region overrides

        public override Field PkField
        {
            get { return FieldsFId((int) FKenns.UniqueId); }
        }

        /// <summary>
        /// A sub-movement is never used as a catalog; like a movement, it answers with its own
        /// key field.
        /// </summary>
        public override Field CatalogPkField
        {
            get { return PkField; }
        }

        public override bool HasPhysicalTable
        {
            get { return false; }
        }

        public override string FieldColumnNamesAsString(IEnumerable<string> columnNames = null)
        {
            // When no column list is stored, it is built from the parent's columns prefixed with P
            // and the child's prefixed with C. Union drops repeated names, and both Parent and
            // Child must resolve.
            if (string.IsNullOrEmpty(FieldColumnNames))
                return base.FieldColumnNamesAsString(Parent.Fields.Select(field => "P" + field.ColumnName)
                    .Union(Child.Fields.Select(field => "C" + field.ColumnName)));

            return FieldColumnNames;
        }

        public override List<Field> SortFields
        {
            // Returns a new one-item list on each read, holding the sort-order field, or null if
            // that field is absent.
            get { return new List<Field> {FieldsFId((int) FKenns.UtransSortOrder)}; }
        }

        public override void BuildInternalFields()
        {
            foreach (var i in BaseDefDb.InternalFields)
                Insert(new UTransField(this, i));

            // Add absent not nullable FKenns fields
            Insert(Child.Fields
                .Where(f => !f.IsNullable && !f.IsVirtual && Fields.All(ff => ff.FId != f.FId))
                .ToList()
                // The original FKenns might not match the TableNo,
                // and might throw off the WireUp.
                .Select(f => new UTransField(this, f)).ToArray());
            // WireUp runs after the copied child fields are in, so they are renamed or dropped
            // like the rest.
            BuildIndexes();
            WireUp();
            ResetCaches();
        }

        #endregion

        #region statics

        internal static void WireUpField(ref UTransField uTransField)
        {
            // For origin Parent and table column NAME, the new column is PNAME, and for origin
            // Child it is CNAME. Other origins keep their name.
            switch (uTransField.Origin)
            {
                case UTransFieldOrigin.Parent:
                    uTransField.SetColumnName("P" + uTransField.TableColumnName);
                    break;
                case UTransFieldOrigin.Child:
                    uTransField.SetColumnName("C" + uTransField.TableColumnName);
                    break;
            }
        }

        #endregion

        #region abstract overrides

        public override string ToString()
        {
            return "UTrans: " + base.ToString();
        }

        internal override bool Check()
        {
            // With parent 0, only the child must be a known table. Otherwise both parent and child
            // must be known.
            return BaseDb.Parent == 0
                ? World.Tables.ContainsKey(BaseDb.Child)
                : (World.Tables.ContainsKey(BaseDb.Parent) && World.Tables.ContainsKey(BaseDb.Child));
        }

        internal override void Remove(int tableNo)
        {
        }


        #endregion

        /// <summary>
        /// Only acts when the parent is table 126. Replacements are written to a copy of Fields, which
        /// then replaces Fields.
        /// </summary>
        internal void FixVirtualFields()
        {
            if (Parent.TableNo != NamedTables.ObjStaff)
                return;
            var fields = Fields.ToList();
            // A field with no base field is rebuilt from the base field that has the same id. If
            // no base field matches, the field is kept as it is.
            for (int i = 0; i < fields.Count; i++)
                if (fields[i].BaseField == null)
                {
                    var baseField = BaseDefDb.Fields.FirstOrDefault(f => f.FId == fields[i].FId);
                    if (baseField != null)
                    {
                        fields[i] = new UTransField(this, baseField);
                    }
                }
            Fields = fields;
        }
    }
}
