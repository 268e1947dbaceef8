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
    }
}
