using System.IO;
using System.Text;

namespace CyroTix.Toolkit.IO
{
    /// <summary>
    /// Lookups and listings of a file system (may be answered from a cache).
    /// </summary>
    public interface IFileSystemStructure
    {
        /// <summary>
        /// Whether the directory exists.
        /// </summary>
        bool DirectoryExists(string path);

        /// <summary>
        /// Whether the file exists.
        /// </summary>
        bool FileExists(string path);

        /// <summary>
        /// Paths of the directories in the directory that match the pattern.
        /// </summary>
        string[] GetDirectories(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);

        /// <summary>
        /// Paths of the files in the directory that match the pattern.
        /// </summary>
        string[] GetFiles(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Content access and changes of a file system.
    /// </summary>
    public interface IFileSystemReadWrite
    {
        /// <summary>
        /// Reads the file as text (without encoding: detected, else UTF-8).
        /// </summary>
        string ReadAllText(string path, Encoding encoding = null);

        /// <summary>
        /// Reads the file's bytes.
        /// </summary>
        byte[] ReadAll(string path);

        /// <summary>
        /// Opens the file for reading; the caller disposes the stream.
        /// </summary>
        Stream OpenRead(string path);

        /// <summary>
        /// Writes the text to the file.
        /// </summary>
        void WriteAllText(string path, string content, Encoding encoding = null);

        /// <summary>
        /// Moves the file.
        /// </summary>
        void FileMove(string sourceFile, string targetFile);

        /// <summary>
        /// Deletes the file.
        /// </summary>
        void FileDelete(string path);

        /// <summary>
        /// Deletes the directory.
        /// </summary>
        void DirectoryDelete(string path, bool recurse = false);

        /// <summary>
        /// Creates the directory.
        /// </summary>
        void DirectoryCreate(string path);
    }

    /// <summary>
    /// Receives the changes made through a <see cref="IFileSystemReadWrite"/> (e.g. to keep a cached structure up to date).
    /// </summary>
    public interface IFileSystemChanges
    {
        /// <summary>
        /// A file was deleted.
        /// </summary>
        void OnFileDelete(string path);

        /// <summary>
        /// A file was created or overwritten.
        /// </summary>
        void OnFileCreated(string path);

        /// <summary>
        /// A directory was deleted.
        /// </summary>
        void OnDirectoryDeleted(string path);

        /// <summary>
        /// A directory was created.
        /// </summary>
        void OnDirectoryCreated(string path);

        /// <summary>
        /// A file was moved.
        /// </summary>
        void OnFileMove(string source, string target);
    }

    /// <summary>
    /// A whole file system: structure and content.
    /// </summary>
    public interface IFileSystem : IFileSystemStructure, IFileSystemReadWrite
    {
    }

    /// <summary>
    /// Gives the file system of an installation.
    /// </summary>
    public interface IFileSystemFactory
    {
        /// <summary>
        /// The file system of the installation.
        /// </summary>
        IFileSystem Create(string installId = null);

        /// <summary>
        /// Drops cached file systems.
        /// </summary>
        void Reset();
    }
}
