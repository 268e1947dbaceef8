/*
 * Describes one column of a catalog view: the field it shows, its width, priority, sort index and
 * package numbers. It builds on FieldAdapter, which supplies FId, Name, TableNo, CatalogSourceFId
 * and the bound DbField; the overrides here only forward to the base, and FId is marked as an XML
 * attribute. Package numbers use the same space-separated PackageIdStore encoding as CardTab.
 */
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System.Linq;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CatalogField : FieldAdapter
    {
        /// <summary>
        /// Width 100 matches the DefaultValue on Width, so a column left at its default writes no
        /// Width attribute.
        /// </summary>
        public CatalogField()
        {
            Width = 100;
            SortIndex = 0;
        }
        public CatalogField(Core.Db.Field field): base(field)
        {
            Width = 100;
            SortIndex = 0;
        }

        [XmlAttribute]
        public override int FId
        {
        get
            {
                return base.FId;
            }
            set
            {
                base.FId = value;
            }
        }

        public override MultiLangString Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        [XmlAttribute()]
        [System.ComponentModel.DefaultValue(100)]
        public int Width { get; set; }

        #region PackageId


        /// <summary>
        /// {4, 9} is written as "4 9"; null, empty or a lone 0 give "", and reading "" stores {0}.
        /// Tokens are parsed with int.Parse, which throws on anything that is not an integer.
        /// </summary>
        [XmlAttribute("PackageId")]
        [System.ComponentModel.DefaultValue("")]
        public string PackageIdStore
        {
            get
            {
                if (_packageId == null || _packageId.Length == 0)
                {
                    return "";
                }
                if (_packageId.Length == 1 && _packageId[0] == 0)
                {
                    return "";
                }
                return _packageId.Aggregate("", (c, p) => c + " " + p).Trim();
            }
            set
            {
                _packageId = string.IsNullOrEmpty(value)
                    ? new int[1]
                    : value.Split(' ').Select(int.Parse).ToArray();
            }
        }

        private int[] _packageId;

        [XmlIgnore]
        public int[] PackageId
        {
            get { return _packageId ?? new int[1]; }
            set { _packageId = value; }
        }

        #endregion

        [XmlAttribute]
        [System.ComponentModel.DefaultValue(0)]
        public int Priority { get; set; }

        [XmlAttribute]
        public int SortIndex { get; set; }

        /// <summary>
        /// Builds the copy around the same DbField and shares the PackageId array with the
        /// original; Name is duplicated through its own Copy.
        /// </summary>
        public CatalogField Copy()
        {
            return new CatalogField(DbField)
                   {
                       FId = FId, 
                       Name = Name==null? null : Name.Copy(), 
                       PackageId = PackageId, 
                       Width = Width,
                       TableNo = TableNo,
                       CatalogSourceFId = CatalogSourceFId
                   };
        }

    }
}
