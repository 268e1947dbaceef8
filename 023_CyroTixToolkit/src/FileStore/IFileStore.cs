namespace CyroTix.Toolkit.FileStore
{
    using System;
    using System.IO;

    /// <summary>
    /// A local store of files (image cache, definitions, scripts), registered per platform under a name.
    /// </summary>
    public interface IFileStore
    {
        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        Stream LoadFileStreamForReadAsync(string filename);

        /// <summary>
        /// Opens (or creates) the file for writing.
        /// </summary>
        Stream LoadFileStreamForWriteAsync(string filename);

        /// <summary>
        /// Time of the file's last write.
        /// </summary>
        DateTime GetLastFileWriteDate(string fileName);

        /// <summary>
        /// Whether the file is in the store.
        /// </summary>
        bool Exists(string fileName);

        /// <summary>
        /// Deletes the file from the store.
        /// </summary>
        bool Delete(string fileName);

        /// <summary>
        /// Paths of all files in the store.
        /// </summary>
        string[] ListFiles();

        /// <summary>
        /// Deletes all files of the store.
        /// </summary>
        void ClearStore();
    }
}
