/*
 * Keeps an in-memory tree of a directory so that existence checks and directory or file listings
 * under it do not touch the disk, and sends paths outside it to a fallback structure. Each query
 * first runs the path through CompatiblePath and then through CacheOrFallback, which picks the
 * cached or the fallback lambda. Queries run inside ReadOnlyLock scopes on _lock. The change
 * callbacks of IFileSystemChanges edit the same tree inside WriteLock scopes, which lets a
 * read-write layer report its own changes. The tree is built on first use of Tree.
 */
using System;
using System.IO;
using System.Threading;
using CyroTix.Framework;
using CyroTix.Framework.Threading;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Toolkit.IO.Cached
{
    public class CachedFileSystemStructure : IFileSystemStructure, IFileSystemChanges
    {
        /// <summary>
        /// Root of the cached tree, or null until Tree first builds it; it is volatile so a tree
        /// built on one thread is seen by the others.
        /// </summary>
        private volatile PathItem _tree;
        /// <summary>
        /// Normalized by CompatiblePath with no trailing separator, so the prefix checks below
        /// compare like with like.
        /// </summary>
        private readonly string _targetDirectory;
        private readonly StringComparison _comparison;
        private readonly IFileSystemStructure _fallbackFileSystem;
        /// <summary>
        /// Shared by every query (ReadOnlyLock) and every change callback (WriteLock), so tree
        /// edits and lookups go through the same lock.
        /// </summary>
        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        /// <summary>
        /// Throws if the fallback is null, if targetDirectory is empty, or if the directory does
        /// not exist on disk at construction time.
        /// </summary>
        public CachedFileSystemStructure(IFileSystemStructure fallbackFileSystem, string targetDirectory, bool ignoreCase = true)
        {
            Guard.NotNull("fallbackFileSystem may never be null (a file system for uncached access is needed)", fallbackFileSystem);
            Guard.NotNullOrEmpty("targetDirectory may never be empty", targetDirectory);
            if (!Directory.Exists(targetDirectory))
            {                 
                throw new ArgumentException("the directory: " + targetDirectory + " needs to exist");
            }
            // _comparison is passed only to PathItem.Matches for the search patterns; the prefix
            // checks use plain StartsWith.
            if(ignoreCase)
                _comparison = StringComparison.OrdinalIgnoreCase;
            else            
                _comparison = StringComparison.Ordinal;
            
            _targetDirectory = CompatiblePath(targetDirectory);
            _fallbackFileSystem = fallbackFileSystem;
        }

        /// <summary>
        /// Builds the tree from disk on first access and returns the stored instance after that; it
        /// reads _tree into a local once so the null check and the return see the same reference.
        /// </summary>
        public PathItem Tree
        {
            get
            {
                var curr = _tree;
                if (curr == null)
                {
                    using (new DebugWatch($"rebuilding io tree cache for: {_targetDirectory}"))
                    {
                        curr = PathItem.CreateTreeFromPath(_targetDirectory);
                        _tree = curr;
                    }
                }
                return curr;
            }
        }
        
        
        /// <summary>
        /// Paths outside the target directory are answered by the fallback; the false argument to
        /// PathItem.Exists selects directories, as true does in FileExists.
        /// </summary>
        public bool DirectoryExists(string path)
        {
            return CacheOrFallback(path, 
                compPath =>
                {
                    using (new ReadOnlyLock(_lock))
                    {
                        return PathItem.Exists(Tree, false, compPath);    
                    }
                },
                 compPath => _fallbackFileSystem.DirectoryExists(compPath));
        }

        public bool FileExists(string path)
        {
            return CacheOrFallback(path,
                compPath =>
                {
                    using (new ReadOnlyLock(_lock))
                    {
                        return PathItem.Exists(Tree, true, compPath);
                    }
                },
                compPath => _fallbackFileSystem.FileExists(compPath));
            
        }
        
        /// <summary>
        /// The cached branch matches entries in the tree with searchPattern and searchOption, using
        /// the case rule chosen in the constructor.
        /// </summary>
        public string[] GetDirectories(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return CacheOrFallback(path,
                compPath =>
                {
                    using (new ReadOnlyLock(_lock))
                    {
                        return PathItem.Matches(Tree, false, compPath, searchPattern, searchOption, _comparison);    
                    }
                },
                compPath => _fallbackFileSystem.GetDirectories(path, searchPattern, searchOption));
        }

        public string[] GetFiles(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return CacheOrFallback(path,
                compPath =>
                {
                    using (new ReadOnlyLock(_lock))
                    {
                        return PathItem.Matches(Tree, true, compPath, searchPattern, searchOption, _comparison);
                    }
                },
                compPath => _fallbackFileSystem.GetFiles(path, searchPattern, searchOption));
        }
        
        /// <summary>
        /// Delete notifications only touch the tree when the normalized path starts with the target
        /// directory; other paths are ignored.
        /// </summary>
        public void OnFileDelete(string path)
        {
            CacheAffected(path, (compPath) =>
            {
                using (new WriteLock(_lock))
                {
                    PathItem.RemovePath(Tree, path);    
                }
            });
        }
        
        public void OnFileCreated(string path)
        {
            CacheAffected(path, (compPath) =>
            {
                using (new WriteLock(_lock))
                {
                    PathItem.AddFile(Tree, path);    
                }
            });
        }

        public void OnDirectoryDeleted(string path)
        {
            CacheAffected(path, (compPath) =>
            {
                using (new WriteLock(_lock))
                {
                    PathItem.RemovePath(Tree, path);    
                }
            });
        }

        public void OnDirectoryCreated(string path)
        {
            CacheAffected(path, (compPath) =>
            {
                using (new WriteLock(_lock))
                {
                    PathItem.AddDirectory(Tree, path);    
                }
            });
        }

        /// <summary>
        /// Removes the source entry and adds the target as a file only when the target also lies
        /// under the target directory, so a move out of the tree just drops the entry.
        /// </summary>
        public void OnFileMove(string source, string target)
        {
            CacheAffected(source, (compPath) =>
            {
                using (new WriteLock(_lock))
                {
                    PathItem.RemovePath(Tree, compPath);
                    string compTarget = CompatiblePath(target);
                    if (compTarget.StartsWith(_targetDirectory))
                        PathItem.AddFile(Tree, compTarget);
                }
            });
        }

        /// <summary>
        /// Chooses the cached lambda only for the target directory itself or a path below it. With
        /// target C:\data, the path C:\data\x is cached, while C:\database starts with the same
        /// text but has 'b' after the prefix and goes to the fallback.
        /// </summary>
        private T CacheOrFallback<T>(string path, Func<string, T> cached, Func<string, T> fallback)
        {
            string compPath = CompatiblePath(path);
            if(compPath.StartsWith(_targetDirectory) && (compPath.Length == _targetDirectory.Length || compPath[_targetDirectory.Length] == Path.DirectorySeparatorChar))
                return cached(compPath);
            
            return fallback(compPath);
        }
        
        /// <summary>
        /// Runs the tree update only when the normalized path starts with the target directory and
        /// does nothing otherwise.
        /// </summary>
        private void CacheAffected(string path, Action<string> cached)
        {
            string compPath = CompatiblePath(path);
            if(compPath.StartsWith(_targetDirectory))
                cached(compPath);
        }
        
        /// <summary>
        /// Turns any path into the form the tree uses: null becomes an empty string, relative paths
        /// are resolved with Path.GetFullPath against the current directory, whitespace is trimmed
        /// and trailing separators are dropped, so C:\data\ becomes C:\data.
        /// </summary>
        public static string CompatiblePath(string path)
        {
            path = path ?? "";
            if(!Path.IsPathRooted(path))
                path = Path.GetFullPath(path);
            
            path = path.Trim();
            // it's a directory path. Since our item tree uses 
            // the correct names without separators at the end remove them
            if (path[path.Length - 1] == Path.DirectorySeparatorChar)
            {
                // TrimEnd removes every trailing separator, so a path ending in two separators
                // loses both.
                path = path.TrimEnd(Path.DirectorySeparatorChar);
            }
            return path;
        }
    }
}
