/*
 * Caches the text of files under a target directory in a concurrent dictionary keyed by normalized
 * path. The constructor fills it by listing files through the structure and reading each one
 * through the fallback. Reads under the directory are served from the dictionary and go to the
 * fallback on a miss. Writes, deletes and moves update the dictionary and are also passed to the
 * fallback. Byte and stream reads of cached entries re-encode the stored string as UTF-8.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using CyroTix.Framework;
using CyroTix.Framework.Threading;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Toolkit.IO.Cached
{
    /// <summary>
    /// NOTE: The character coding will NOT respect. All text-content will be stored as UTF8
    /// </summary>
    public class CachedReadWrite : IFileSystemReadWrite
    {
        /// <summary>
        /// Kept exactly as passed; the CachedOrFallback helpers compare it by StartsWith against
        /// paths normalized with CachedFileSystemStructure.CompatiblePath.
        /// </summary>
        private readonly string _targetDirectory;
        private readonly string _fileFilter;
        private readonly IFileSystemReadWrite _fallback;
        private readonly IFileSystemStructure _structure;
        private readonly Func<string, bool> _filterFunc;
        /// <summary>
        /// Replaced as a whole by Rebuild; volatile so other threads see the new dictionary once it
        /// has been assigned.
        /// </summary>
        private volatile ConcurrentDictionary<string, string> _fileCache = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Construction reads every matching file under targetDirectory, because Rebuild runs here.
        /// A null filterFunc keeps every file that the structure lists for filter.
        /// </summary>
        public CachedReadWrite(IFileSystemStructure structure, IFileSystemReadWrite readWrite, string targetDirectory, string filter = "*"
            , Func<string, bool> filterFunc = null)
        {
            Guard.NotNull("structure cannot be empty", structure);
            Guard.NotNullOrEmpty("targetDirectory cannot be empty", targetDirectory);
            Guard.NotNullOrEmpty("filter cannot be empty", filter);
            _structure = structure;
            _fallback = readWrite;
            _targetDirectory = targetDirectory;
            _fileFilter = filter;
            _filterFunc = filterFunc;
            Rebuild();
        }
        
        public void DirectoryCreate(string path)
        {
            _fallback.DirectoryCreate(path);
        }

        public void DirectoryDelete(string path, bool recurse = false)
        {
            _fallback.DirectoryDelete(path, recurse);
        }

        /// <summary>
        /// The cache entry is removed before the disk delete, and the delete always goes to the
        /// fallback whether or not the path was cached.
        /// </summary>
        public void FileDelete(string path)
        {
            CachedOrFallback(path, compPath =>
            {
                return _fileCache.TryRemove(compPath, out _);
            });
            _fallback.FileDelete(path);
        }

        /// <summary>
        /// The disk move runs first, so if it throws the cache is left unchanged. Cached content is
        /// re-keyed to the target only when the source was cached and the target lies under the
        /// directory.
        /// </summary>
        public void FileMove(string sourceFile, string targetFile)
        {
            _fallback.FileMove(sourceFile, targetFile);
            CachedOrFallback(sourceFile, compSource =>
            {
                if (_fileCache.TryRemove(compSource, out string cachedContent))
                {
                    string compTarget =
                        CachedFileSystemStructure.CompatiblePath(targetFile);
                    if (compTarget.StartsWith(_targetDirectory))
                    {
                        _fileCache[compTarget] = cachedContent;
                    }
                }
            });
        }

        /// <summary>
        /// A cache hit returns a fresh MemoryStream over the UTF-8 bytes of the stored text. A miss
        /// under the directory, or any path outside it, opens the file through the fallback.
        /// </summary>
        public Stream OpenRead(string path)
        {
            return CachedOrFallback(path,
                compPath =>
                {
                    if (_fileCache.TryGetValue(compPath, out string cachedContent))
                    {
                        return new MemoryStream(Encoding.UTF8.GetBytes(cachedContent));
                    }

                    return _fallback.OpenRead(compPath);
                },
                compPath => _fallback.OpenRead(compPath));
        }

        public byte[] ReadAll(string path)
        {
            return CachedOrFallback(path,
                compPath =>
                {
                    if (_fileCache.TryGetValue(compPath, out string cachedContent))
                    {
                        return Encoding.UTF8.GetBytes(cachedContent);
                    }

                    return _fallback.ReadAll(compPath);
                },
                compPath => _fallback.ReadAll(compPath));
        }

        /// <summary>
        /// A cache hit returns the stored string as it is.
        /// </summary>
        public string ReadAllText(string path, Encoding encoding = null)
        {
            return CachedOrFallback(path,
                compPath =>
                {
                    if (_fileCache.TryGetValue(compPath, out string cachedContent))
                    {
                        return cachedContent;
                    }

                    return _fallback.ReadAllText(compPath);
                },
                compPath => _fallback.ReadAllText(compPath));
        }

        /// <summary>
        /// Under the directory the content is stored in the cache before the disk write. No
        /// fallback lambda is given, so other paths reach only the final _fallback.WriteAllText.
        /// </summary>
        public void WriteAllText(string path, string content, Encoding encoding = null)
        {
            CachedOrFallback(path, 
                compPath =>
                {
                    _fileCache[compPath] = content;
                },
                null);
            
            _fallback.WriteAllText(path, content, encoding);

        }
        
        /// <summary>
        /// Fills a separate dictionary and assigns it to _fileCache only at the end, so readers see
        /// either the previous cache or the complete new one. Keys are normalized, but each file is
        /// read with the path the structure returned.
        /// </summary>
        private void Rebuild()
        {
            using (new DebugWatch("CachedReadWrite rebuild"))
            {
                ConcurrentDictionary<string, string> fileCache =
                    new ConcurrentDictionary<string, string>();  
                foreach (string path in _structure.GetFiles(this._targetDirectory, this._fileFilter,
                                                            SearchOption.AllDirectories))
                {
                    var compPath = CachedFileSystemStructure.CompatiblePath(path);   
                    
                    // A null filter gives null from ?. and then true from ??, so the file is
                    // included.
                    if (_filterFunc?.Invoke(compPath) ?? true)
                    {
                        fileCache[compPath] = _fallback.ReadAllText(path);    
                    }
                }
                _fileCache = fileCache;
            }
        }

        /// <summary>
        /// Runs cached for paths starting with the target directory; otherwise it runs fallback, or
        /// returns default(T) when no fallback is given.
        /// </summary>
        private T CachedOrFallback<T>(string path, Func<string, T> cached, Func<string, T> fallback = null)
        {
            string compPath = CachedFileSystemStructure.CompatiblePath(path);
            if(compPath.StartsWith(_targetDirectory))
                return cached(compPath);

            if (fallback == null)
                return default(T);

            return fallback(compPath);
        }
        
        /// <summary>
        /// Unlike the generic overload, a given fallback also runs after cached for paths under the
        /// directory.
        /// </summary>
        private void CachedOrFallback(string path, Action<string> cached, Action<string> fallback = null)
        {
            var compPath = CachedFileSystemStructure.CompatiblePath(path);
            if(compPath.StartsWith(_targetDirectory))
                cached(compPath);
            if(fallback != null)
                fallback(compPath);
        }
    }
}
