using CyroTix.MultiLang;
using System;
using System.Xml.Serialization;

namespace CyroTix.Package.Structure
{
    /// <summary>
    /// A package leaf in the structure tree, serialized as the XML element "Package".
    /// </summary>
    [Serializable]
    [XmlType("Package")]
    public class Package : PackageItem, IComparable
    {
        public int PackageId;
        public override MultiLangString Name { get; set; }

        public override string ToString()
        {
            return (string)Name + " " + PackageId;
        }

        /// <summary>
        /// Orders by PackageId. Equal ids compare as equal (0), and obj
        /// must be a Package or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.PackageId.CompareTo(((Package)obj).PackageId);
        }
    }
}
