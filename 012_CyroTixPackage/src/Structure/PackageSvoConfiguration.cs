/*
 * Serializable record of a package's id, name, folder name and source content. The constructor
 * takes name before folderName, and the setters are private, so values come only from it.
 */
using CyroTix.Framework.Serialization;
using System;

namespace CyroTix.Package.Structure
{
    [Serializable]
    [LanronoSerializable]
    public class PackageSvoConfiguration
    {
        public PackageSvoConfiguration() { }

        public PackageSvoConfiguration(int pkgId, string name, string folderName, string source)
        {
            PackageId = pkgId;
            Folder = folderName;
            PackageName = name;
            Content = source;
        }

        public int PackageId { get; private set; }
        public string Folder { get; private set; }
        public string PackageName { get; private set; }
        public string Content { get; private set; }
    }
}
