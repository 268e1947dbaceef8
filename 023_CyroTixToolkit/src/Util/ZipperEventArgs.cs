using System;

namespace CyroTix.Toolkit.Util
{
    /// <summary>
    /// Data of the FileAddedToZip event: the file that was added.
    /// </summary>
    public class ZipperEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data.
        /// </summary>
        public ZipperEventArgs(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// The file added to the zip.
        /// </summary>
        public string FileName { get; }
    }
}
