/*
 * Holds a child table entry shaped like TransChild but without a catalog mode: table number,
 * multilingual name and shortcut, package ids and tags. PackageIdStore is the XML form of the
 * PackageId array, and equality uses only TableNo.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.MultiLang;
using CyroTix.DefLib.Core.Db;

namespace CyroTix.DefLib.Core
{
    [LanronoSerializable]
    public class UTransChild : INamedTable, ITagable
    {
        public UTransChild() 
        {
        }
        public UTransChild(INamedTable table)
        {
            if (table.Name != null)
            {
                Name = table.Name.Copy();
            }
            TableNo = table.TableNo;
        }

        /// <summary>
        /// Name and Shortcut are taken as copies, not shared references, and TableNo is copied as a
        /// value.
        /// </summary>
        public UTransChild(UTransChild child)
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
        }

        #region ATTRIBUTES

        [XmlAttribute]
        public int TableNo { get; set; }

        #endregion

        #region ELEMENTS

        public MultiLangString Name { get; set; }

        public MultiLangString Shortcut { get; set; }

        [XmlAttribute("PackageId")]
        [DefaultValue("")]
        public string PackageIdStore
        {
            get
            {
                // A missing array and the lone {0} placeholder both write as "", matching
                // DefaultValue, so no attribute appears.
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
                // Input like "4 9" yields {4, 9}, and null or empty yields {0}. A double space or
                // any other non-integer piece makes int.Parse throw.
                _packageId = string.IsNullOrEmpty(value) ? new[] { 0 } : value.Split(' ').Select(i => int.Parse(i)).ToArray();
            }
        }

        [XmlIgnore]
        public int[] PackageId
        {
            get
            {
                // Returns a new {0} while nothing is stored, so edits made to that returned array
                // are lost.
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
            UTransChild o = obj as UTransChild;
            if (o == null)
            {
                return false;
            }
            // Only TableNo decides equality, and GetHashCode follows it so hashed collections
            // agree with Equals.
            return o.TableNo == TableNo;
        }

        public override int GetHashCode()
        {
            return TableNo.GetHashCode();
        }

        public UTransChild Copy()
        {
            // PackageIdStore is assigned after PackageId and _packageId, so the copy ends with ids
            // reparsed from the string. {4, 9} stays {4, 9} in a new array, and a null source
            // becomes {0}.
            return new UTransChild
            {
                PackageId = PackageId,
                Name = null == Name ? null : Name.Copy(),
                _packageId = PackageId,
                PackageIdStore = PackageIdStore,
                Shortcut = null == Shortcut ? null : Shortcut.Copy(),
                TableNo = TableNo,
                Tags = Tags?.Copy()
            };
        }

        #endregion
    }

}
