/*
 * Folder node of the package tree that holds folders and packages as child items, which
 * XmlSerializer reads and writes as Folder and Package elements.
 */
using CyroTix.MultiLang;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CyroTix.Package.Structure
{
    [Serializable]
    [XmlType("Folder")]
    public class PackageFolder : PackageItem
    {
        public override MultiLangString Name { get; set; }

        private List<PackageItem> _items;
        [XmlArrayItem(Type = typeof(PackageFolder))]
        [XmlArrayItem(Type = typeof(Package))]
        public List<PackageItem> Items
        {
            get => _items;
            set => _items = value;
        }

        /// <summary>
        /// The folder path grows by dots, e.g. "Sales" then "Sales.Reports". Direct packages come
        /// before subfolder packages, and packages that fail to load or are on the license
        /// exclusion list are dropped. Evaluation is deferred until enumerated.
        /// </summary>
        public IEnumerable<PackageDefinition> AllPackages(PackageStructure structure, string parentFolderName, string installId = null)
        {
            parentFolderName += string.IsNullOrEmpty(parentFolderName) ? (string)Name : "." + (string)Name;
            return Items.OfType<Package>().Select(p => structure.LoadPackage(p.PackageId, parentFolderName, installId)).Concat(
                Items.OfType<PackageFolder>().SelectMany(f => f.AllPackages(structure, parentFolderName, installId))).Where(p => p != null && !CyroTix.Toolkit.License.LicenseHelper.ExcludedPackages.Contains(p.Id));

        }

        public override string ToString()
        {
            return Name.ToString();
        }
    }
}
