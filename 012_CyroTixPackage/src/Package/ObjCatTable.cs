/*
 * Export-table description derived from Table that adds a TransTable collection and a GetAllTData
 * flag. ObjectTable is the variant whose constructor always marks the table as an object table.
 * Any reports whether the table holds any fields, tags or TransTable entries.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace CyroTix.Package.Package
{
    /// <summary>
    /// Represents a Catalog-Data-Exporttable 
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [Serializable]
    public class ObjCatTable : Table
    {
        private bool _getAllTData;

        public ObjCatTable()
        {
            // Both constructors create Transes, but the setter is public and can assign null,
            // which is why Any still checks for null.
            Transes = new System.Collections.ObjectModel.ObservableCollection<TransTable>();
        }

        public ObjCatTable(int tableNo, string name, bool isObject, bool getAllData)
            : base(tableNo, name, isObject, getAllData)
        {
            Transes = new System.Collections.ObjectModel.ObservableCollection<TransTable>();
        }

        /// <summary>
        /// Because of DefaultValue(false), XmlSerializer leaves the attribute out when it is false,
        /// and a missing attribute reads back as false.
        /// </summary>
        [DefaultValue(false)]
        [XmlAttribute]
        public bool GetAllTData
        {
            get { return _getAllTData; }
            set { _getAllTData = value; }
        }

        public System.Collections.ObjectModel.ObservableCollection<TransTable> Transes { get; set; }

        /// <summary>
        /// Determines whether any elements.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if any elements; otherwise, <c>false</c>.
        /// </returns>
        public bool Any()
        {
            // A null list counts as empty. For example, with Fields null, Tags empty and one
            // TransTable, the result is true.
            return !(Fields == null || Fields.Count == 0)
                   || !(Tags == null || Tags.Count == 0)
                   || !(Transes == null || Transes.Count == 0);
        }
    }

    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [Serializable]
    public class ObjectTable : ObjCatTable
    {
        public ObjectTable()
        {
            
        }

        /// <summary>
        /// The isObject argument is not used: the base always receives true.
        /// </summary>
        public ObjectTable(int tableNo, string name, bool isObject, bool getAllData)
            : base(tableNo, name, true, getAllData)
        {
        }
    }
}
