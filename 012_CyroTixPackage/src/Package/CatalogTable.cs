/*
 * Catalog variant of ObjCatTable that adds no members and fixes the object flag when it is built
 * from table data.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CyroTix.Package.Package
{
    /// <summary>
    /// Represents a Catalog-Data-Exporttable 
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [Serializable]
    public class CatalogTable : ObjCatTable
    {
        public CatalogTable()
        {
            
        }

        /// <summary>
        /// The isObject argument is not used: the base always receives false, whereas ObjectTable
        /// passes true.
        /// </summary>
        public CatalogTable(int tableNo, string name, bool isObject, bool getAllData)
            : base(tableNo, name, false, getAllData)
        {
        }
    }
}
