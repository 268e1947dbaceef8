using System;

namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// Serializable file (image, resource) passed between client and server. With "essentials only" just the
    /// describing data is filled and <see cref="Content"/> stays null.
    /// </summary>
    [Serializable]
    public class FileSurrogate
    {
        public FileSurrogate()
        {
        }

        public FileSurrogate(string fileName, bool isUserFile, bool overrides, byte[] content, DateTime lastWriteTime)
        {
            FileName = fileName;
            IsUserFile = isUserFile;
            Overrides = overrides;
            Content = content;
            LastWriteTime = lastWriteTime;
        }

        /// <summary>
        /// Name of the file (with extension).
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Time of the last change.
        /// </summary>
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// Content of the file, null when only the essentials were requested.
        /// </summary>
        public byte[] Content { get; set; }

        /// <summary>
        /// The file is a user's copy (".lhu_" extension) rather than the system's file.
        /// </summary>
        public bool IsUserFile { get; set; }

        /// <summary>
        /// The user's copy stands in for a system file of the same name.
        /// </summary>
        public bool Overrides { get; set; }
    }
}
