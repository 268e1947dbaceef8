using System;

namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// A resource folder of a package.
    /// </summary>
    [Serializable]
    public class ResourceFolderItem
    {
        /// <summary>
        /// Name of the folder.
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// Number of files in the folder.
        /// </summary>
        public int FileCount { get; set; }
    }
}
