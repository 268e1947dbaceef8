/*
 * Lists the fields shown in a table's catalog view, binds each to its field definition when the
 * owning DefView is wired up, and deep-copies the list in Copy.
 */
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System.Collections.Generic;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CatalogView
    {
        public MultiLangString Name { get; set; }

        public List<CatalogField> CatalogFields { get; set; }

        /// <summary>
        /// A field whose TableNo is below 1 takes the owning table's number; its definition is then
        /// looked up in defDbs under that number when present, otherwise in defDb, and fields
        /// without a definition stay unbound. When no bound field is the ObjCatId field of the
        /// owning table, a column for it with width 100 is inserted at position 0, provided defDb
        /// defines that field.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode, Dictionary<int, DefDb> defDbs)
        {
            if (CatalogFields == null)
            {
                return;
            }
            Core.Db.Field keyField = null;
            foreach (var field in CatalogFields)
            {
                if (field.TableNo < 1)
                {
                    field.TableNo = defDb.TableNo;
                }
                var usedDefDb = (defDbs != null && defDbs.ContainsKey(field.TableNo))? defDbs[field.TableNo] : defDb;
                var defField = usedDefDb.FieldsFId(field.FId);
                if (defField != null)
                {
                    field.DbField = defField;
                    if (defField.FId == (int)FKenns.ObjCatId && usedDefDb == defDb)
                    {
                        keyField = defField;
                    }
                    Utils.CheckCatalogSourceFid(defDb, field);

                }
            }
            if (keyField == null)
            {
                var keyDbField = defDb.FieldsFId((int)FKenns.ObjCatId);
                if (keyDbField != null)
                {
                    CatalogFields.Insert(0, new CatalogField(keyDbField) { Width = 100 });
                }
            }
        }

        public CatalogView Copy()
        {
            var copy = new CatalogView {
                Name = Name==null? null : Name.Copy()
            };
            if (CatalogFields != null)
            {
                copy.CatalogFields = new List<CatalogField>();
                foreach (var catalogField in CatalogFields)
                {
                    copy.CatalogFields.Add(catalogField.Copy());
                }
            }
            return copy;
        }
    }
}
