/*
 * Holds one child table entry: table number, multilingual name and shortcut, package ids, tags and
 * a catalog mode, all laid out for XML. Equality and hashing use only TableNo. The package ids
 * live in one array that is exposed in two ways: as PackageId for code, and as the space-separated
 * PackageIdStore attribute. In that attribute, null, empty and {0} all mean no ids.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.DefLib.Core.Db;
namespace CyroTix.DefLib.Core
{
    [LanronoSerializable]
    public class TransChild : INamedTable, ITagable
    {
        public TransChild() 
        {
        }
        /// <summary>
        /// Takes a Copy of the table's Name rather than its reference, plus its TableNo.
        /// </summary>
        public TransChild(INamedTable table)
        {
            if (table.Name != null)
            {
                Name = table.Name.Copy();
            }
            TableNo = table.TableNo;
        }

        public TransChild(TransChild child)
        {
            if (child.Name != null)
            {
                Name = child.Name.Copy();
            }
            if (child.Shortcut != null)
            {
                Shortcut = child.Shortcut.Copy();
            }
            TableNo = child.TableNo;
            TransFromTypeCatalog = child.TransFromTypeCatalog;
        }

        #region ATTRIBUTES

        [XmlAttribute]
        public int TableNo { get; set; }

        [XmlAttribute]
        [DefaultValue(TransFromTypeCatalogMode.Self)]
        public TransFromTypeCatalogMode TransFromTypeCatalog { get; set; }

        #endregion

        #region ELEMENTS

        public MultiLangString Name { get; set; }

        public MultiLangString Shortcut { get; set; }

        [DefaultValue("")]
        [XmlAttribute("PackageId")]
        public string PackageIdStore
        {
            get
            {
                // Null, empty and the lone {0} all write as "", which is the DefaultValue, so the
                // attribute is left out.
                if (_packageId == null || _packageId.Length == 0)
                {
                    return "";
                }
                if (_packageId.Length == 1 && _packageId[0] == 0)
                {
                    return "";
                }
                // Aggregate puts a space before each id, so {3, 7} builds " 3 7" and Trim gives "3
                // 7".
                return _packageId.Aggregate("", (c, p) => c + " " + p).Trim();
            }
            set
            {
                // Ids must be separated by single spaces: "3 7" reads as {3, 7}, and an empty
                // value reads as {0}. Any piece that is not an integer makes int.Parse throw.
                _packageId = string.IsNullOrEmpty(value) ? new[] { 0 } : value.Split(' ').Select(i => int.Parse(i)).ToArray();
            }
        }

        [XmlIgnore]
        public int[] PackageId
        {
            get
            {
                return _packageId ?? new[] { 0 };
            }
            set
            {
                _packageId = value;
            }
        }
        private int[] _packageId;

        [DefaultValue(null)]
        public FieldTags Tags { get; set; }

        #endregion

        #region AUXILIARIA

        public override bool Equals(object obj)
        {
            TransChild o = obj as TransChild;
            if (o == null)
            {
                return false;
            }
            // Entries with the same TableNo but different names count as equal.
            return o.TableNo == TableNo;
        }

        public override int GetHashCode()
        {
            return TableNo.GetHashCode();
        }

        public TransChild Copy()
        {
            // Initializer assignments run in order, so the PackageIdStore round trip comes last
            // and decides the copy's ids. {3, 7} is parsed into a fresh array, and a null source
            // ends as {0}.
            return new TransChild
                {
                    PackageId = PackageId,
                    Name = null == Name ? null : Name.Copy(),
                    _packageId = PackageId,
                    PackageIdStore = PackageIdStore,
                    Shortcut = null == Shortcut ? null : Shortcut.Copy(),
                    TableNo = TableNo,
                    Tags = Tags == null ? null : Tags.Copy(),
                    TransFromTypeCatalog = TransFromTypeCatalog
                };
        }

        #endregion
    }

}
