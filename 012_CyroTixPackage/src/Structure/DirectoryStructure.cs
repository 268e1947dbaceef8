using System;
using System.Collections.Generic;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Package.Structure
{
    /// <summary>
    /// A directory with its files and subdirectories, sent from the server when a package's data is exported.
    /// </summary>
    [Serializable]
    public class DirectoryStructure
    {
        public string Name { get; set; }

        public List<FileSurrogate> Files { get; set; } = new List<FileSurrogate>();

        public List<DirectoryStructure> Directories { get; set; } = new List<DirectoryStructure>();
    }
}
