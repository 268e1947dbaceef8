using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Field of a list view (search, selection, overview, property, table and ERB views): the
    /// FId is written as attribute, the name as element, and the package ids in the CatalogField
    /// format.
    /// </summary>
    [LanronoSerializable]
    public abstract class PackagedFieldAdapter : FieldAdapter
    {
        private int[] _packageId;

        protected PackagedFieldAdapter()
        {
        }

        protected PackagedFieldAdapter(Field field) : base(field)
        {
        }

        [XmlAttribute]
        public override int FId
        {
            get { return base.FId; }
            set { base.FId = value; }
        }

        public override MultiLangString Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        [XmlAttribute("PackageId")]
        [DefaultValue("")]
        public string PackageIdStore
        {
            get { return PackageIdFormat.ToStore(_packageId); }
            set { _packageId = PackageIdFormat.FromStore(value); }
        }

        [XmlIgnore]
        public int[] PackageId
        {
            get { return _packageId ?? new int[1]; }
            set { _packageId = value; }
        }

        /// <summary>
        /// Links fields as CatalogView does: a field with no table number takes the view's table,
        /// a field naming another known table is resolved against that table's DefDb. Without
        /// defDbs every field is looked up in defDb. Fields whose FId is not found keep their
        /// earlier DbField.
        /// </summary>
        internal static void WireUpFields<T>(IEnumerable<T> fields, DefDb defDb, Dictionary<int, DefDb> defDbs)
            where T : FieldAdapter
        {
            if (fields == null)
            {
                return;
            }
            foreach (var field in fields)
            {
                if (field.TableNo < 1)
                {
                    field.TableNo = defDb.TableNo;
                }
                var usedDefDb = (defDbs != null && defDbs.ContainsKey(field.TableNo)) ? defDbs[field.TableNo] : defDb;
                var defField = usedDefDb.FieldsFId(field.FId);
                if (defField != null)
                {
                    field.DbField = defField;
                    Utils.CheckCatalogSourceFid(defDb, field);
                }
            }
        }
    }
}
