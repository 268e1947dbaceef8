/*
 * Implements the file system interfaces straight on System.IO with no caching. The factory hands
 * out one CombinedFileSystem that it builds itself. NonCachedFileSystemReadWrite can report each
 * completed change to an IFileSystemChanges listener, such as CachedFileSystemStructure, so that a
 * cached tree stays in step with the disk.
 */
using System.IO;
using System.Text;

namespace CyroTix.Toolkit.IO.NonCached
{
    public class NonCachedFileSystemFactory : IFileSystemFactory
    {
        /// <summary>
        /// Built once per factory without a changes listener, so changes made through it are not
        /// reported anywhere.
        /// </summary>
        private readonly CombinedFileSystem _nonCachedSystem = new CombinedFileSystem(new NonCachedFileSystemStructure(), new NonCachedFileSystemReadWrite());

        /// <summary>
        /// installId is ignored; every call returns the same instance.
        /// </summary>
        public IFileSystem Create(string installId = null)
        {
            return _nonCachedSystem;
        }

        /// <summary>
        /// Nothing to reset, since the factory holds only the shared stateless instance.
        /// </summary>
        public void Reset()
        {
         
        }
    }
    
    public class NonCachedFileSystemReadWrite : IFileSystemReadWrite
    {
        private readonly IFileSystemChanges _changes;

        /// <summary>
        /// With no listener the ?. calls below skip all notifications.
        /// </summary>
        public NonCachedFileSystemReadWrite(IFileSystemChanges changes = null)
        {
            _changes = changes;
        }

        public string ReadAllText(string path, Encoding encoding)
        {
            if(encoding == null)
                return File.ReadAllText(path);
            return File.ReadAllText(path, encoding);
        }

        public byte[] ReadAll(string path)
        {
            return File.ReadAllBytes(path);
        }
        
        public Stream OpenRead(string path)
        {
            return new FileInfo(path).OpenRead();
        }

        /// <summary>
        /// Every write is reported as OnFileCreated, including overwrites of existing files.
        /// </summary>
        public void WriteAllText(string path, string content, Encoding encoding = null)
        {
            if (encoding == null)
                File.WriteAllText(path, content);
            else
                File.WriteAllText(path, content, encoding);
            
            _changes?.OnFileCreated(path);
        }

        /// <summary>
        /// The listener is notified only after File.Move returns; if the move throws, no
        /// notification is sent.
        /// </summary>
        public void FileMove(string sourceFile, string targetFile)
        {
            File.Move(sourceFile, targetFile);
            _changes?.OnFileMove(sourceFile, targetFile);
        }

        public void FileDelete(string path)
        {
            File.Delete(path);
            _changes?.OnFileDelete(path);
        }

        public void DirectoryDelete(string path, bool recurse = false)
        {
            Directory.Delete(path, recurse);
            _changes?.OnDirectoryDeleted(path);
        }

        public void DirectoryCreate(string path)
        {
            Directory.CreateDirectory(path);
            _changes?.OnDirectoryCreated(path);
        }
    }

    /// <summary>
    /// Answers every query from disk on each call, with no cache.
    /// </summary>
    public class NonCachedFileSystemStructure : IFileSystemStructure
    {
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.GetDirectories(path, searchPattern, searchOption);
        }

        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }
    }
}
