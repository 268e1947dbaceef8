/*
 * Combines one structure implementation and one read-write implementation into a single
 * IFileSystem. Existence checks and listings go to the structure. Reading, writing, moving,
 * deleting and directory creation go to the read-write part. It keeps no state beyond the two
 * references and adds no logic of its own.
 */
using System;
using System.IO;
using System.Text;

namespace CyroTix.Toolkit.IO
{
    public class CombinedFileSystem : IFileSystem, IFileSystemReadWrite, IFileSystemStructure
	{
	    private readonly IFileSystemStructure _structure;
	    private readonly IFileSystemReadWrite _readWrite;
        /// <summary>
        /// Throws NullReferenceException for either null argument, so both fields are non-null
        /// after construction.
        /// </summary>
        public CombinedFileSystem(IFileSystemStructure structure, IFileSystemReadWrite readWrite)
        {
            _structure = structure ?? throw new NullReferenceException("structure may never be null");
            _readWrite = readWrite ?? throw new NullReferenceException("readWrite may never be null");
        }

        public bool DirectoryExists(string path)
        {
            return _structure.DirectoryExists(path);
        }

        /// <summary>
        /// Directory creation goes to the read-write side even though DirectoryExists is answered
        /// by the structure side.
        /// </summary>
        public void DirectoryCreate(string path)
        {
            _readWrite.DirectoryCreate(path);
        }
        public bool FileExists(string path)
        {
            return _structure.FileExists(path);
        }
        public string[] GetDirectories(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _structure.GetDirectories(path, searchPattern, searchOption);
        }
        public string[] GetFiles(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return _structure.GetFiles(path, searchPattern, searchOption);
        }
        public void FileMove(string sourceFile, string targetFile)
        {
            _readWrite.FileMove(sourceFile, targetFile);
        }
        public Stream OpenRead(string path)
        {
            return _readWrite.OpenRead(path);
        }
        public byte[] ReadAll(string path)
        {
            return _readWrite.ReadAll(path);
        }
        /// <summary>
        /// The encoding, null by default, is passed on unchanged.
        /// </summary>
        public string ReadAllText(string path, Encoding encoding = null)
        {
            return _readWrite.ReadAllText(path, encoding);
        }
        public void WriteAllText(string path, string content, Encoding encoding = null)
        {
            _readWrite.WriteAllText(path, content, encoding);
        }
        public void FileDelete(string path)
        {
            _readWrite.FileDelete(path);
        }
        public void DirectoryDelete(string path, bool recurse = false)
        {
            _readWrite.DirectoryDelete(path, recurse);
        }
    }
}
