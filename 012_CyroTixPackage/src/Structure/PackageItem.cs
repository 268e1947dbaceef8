/*
 * Base tree node with a multilingual name; XmlInclude registers the folder and package subclasses
 * for XmlSerializer.
 */
using CyroTix.MultiLang;
using System;
using System.Xml.Serialization;

namespace CyroTix.Package.Structure
{
    [Serializable]
    [XmlInclude(typeof(PackageFolder))]
    [XmlInclude(typeof(Package))]
    public class PackageItem
    {
        public virtual MultiLangString Name { get; set; }
    }
}
