/*
 * Models a folder tree in memory as linked nodes, one per path segment, so existence checks and
 * name-pattern searches walk nodes instead of the disk. Each node records its segment name, its
 * parent, whether it is a file and a full path built from the non-empty segments leading to it.
 * The static Add methods walk a path segment by segment, reusing existing nodes and creating
 * missing ones; Exists, RemovePath and Matches walk the same way and stop at the first missing
 * segment. The Create factories start from a nameless root and fill it from a disk scan or from a
 * list of strings.
 */
namespace CyroTix.Toolkit.IO.Cached
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    using CyroTix.Framework;

    [DebuggerDisplay("PathItem: {FullPath} - {Name} - {IsFile}")]
    public class PathItem
    {
        /// <summary>
        /// Children are keyed by segment name with the default case-sensitive string comparer, so
        /// "Data" and "data" become separate nodes.
        /// </summary>
        private readonly Dictionary<string, PathItem> _children = new Dictionary<string, PathItem>();

        /// <summary>
        /// subPath must be a single segment, and only DirectorySeparatorChar is checked; parent is
        /// null for a root, and fullPath is stored as given.
        /// </summary>
        public PathItem(PathItem parent, string subPath, string fullPath, bool isFile)
        {
            // It should not be possible, that items with subpathes are fed to this constructor...

            if (subPath.IndexOf(System.IO.Path.DirectorySeparatorChar) != -1)
            {
                throw new ArgumentException("subpath contains subpathes: " + subPath);
            }

            this.Name = subPath;
            this.Parent = parent;
            this.FullPath = fullPath;
            this.IsFile = isFile;
        }

        public string Name { get; }

        public string FullPath { get; }

        public IReadOnlyDictionary<string, PathItem> Children
        {
            get { return this._children; }
        }

        public PathItem Parent { get; }

        public bool IsFile { get; }

        /// <summary>
        /// The path is split on the separator; empty segments are skipped, as in AddDirectory, and
        /// every other segment must match a child.
        /// </summary>
        public static bool Exists(PathItem root, bool isFile, string path)
        {
            var parent = root;

            var dirs = path.Split(Path.DirectorySeparatorChar);
            foreach (var dir in dirs)
            {
                if (string.IsNullOrEmpty(dir))
                {
                    continue;
                }

                // no support for "..", "."
                if (parent.Children.TryGetValue(dir, out var pathItem) == false)
                {
                    return false;
                }

                parent = pathItem;
            }

            // A path with no non-empty segment resolves to the root, which is a directory, so it
            // exists only when isFile is false.
            return parent.IsFile == isFile;
        }

        /// <summary>
        /// Adding the same path twice changes nothing, since existing children are reused. Each new
        /// node's FullPath joins the non-empty segments so far with the separator, without a
        /// leading or trailing one: with "\" as separator, "C:\data\sub" yields nodes "C:",
        /// "C:\data" and "C:\data\sub", and a leading separator is dropped.
        /// </summary>
        public static void AddDirectory(PathItem root, string path)
        {
            var parent = root;

            var dirs = path.Split(Path.DirectorySeparatorChar);
            var ownFullPath = "";
            foreach (var dir in dirs)
            {
                if (string.IsNullOrEmpty(dir))
                {
                    continue;
                }

                // no support for "..", "."
                ownFullPath += dir;
                if (parent.Children.TryGetValue(dir, out var pathItem))
                {
                    parent = pathItem;
                }
                else
                {
                    pathItem = new PathItem(parent, dir, ownFullPath, false);
                    parent._children[dir] = pathItem;
                    parent = pathItem;
                }


                // Appended after each segment, so the next child's FullPath has the separator
                // before its name.
                ownFullPath += Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Like AddDirectory, except that a newly created node for the last array element is marked
        /// as a file. An existing node is reused as it is, so a segment already added as a
        /// directory stays one, and a path ending in a separator has an empty last element, so no
        /// file node is made.
        /// </summary>
        public static void AddFile(PathItem root, string path)
        {
            var parent = root;

            var dirs = path.Split(Path.DirectorySeparatorChar);
            var ownFullPath = "";
            for (var i = 0; i < dirs.Length; i++)
            {
                var dir = dirs[i];

                if (string.IsNullOrEmpty(dir))
                {
                    continue;
                }

                // no support for "..", "."
                ownFullPath += dir;
                if (parent.Children.TryGetValue(dir, out var pathItem))
                {
                    parent = pathItem;
                }
                else
                {
                    // For "a\b.txt" the split has two elements: "a" at i=0 becomes a directory and
                    // "b.txt" at i=1, the last, becomes a file.
                    var isFile = i + 1 == dirs.Length;
                    pathItem = new PathItem(parent, dir, ownFullPath, isFile);
                    parent._children[dir] = pathItem;
                    parent = pathItem;
                }

                ownFullPath += Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Empty segments are skipped, as in AddDirectory; an unknown segment removes nothing.
        /// </summary>
        public static void RemovePath(PathItem root, string path)
        {
            var parent = root;

            var dirs = path.Split(Path.DirectorySeparatorChar);
            foreach (var dir in dirs)
            {
                if (string.IsNullOrEmpty(dir))
                {
                    continue;
                }

                // no support for "..", "."
                if (parent.Children.TryGetValue(dir, out var pathItem))
                {
                    parent = pathItem;
                }
                else
                {
                    // A missing segment ends the call without any change.
                    return;
                }
            }

            // silence static analyzer warning
            if (parent != null)
            {
                // This removes only the found node from its own parent, together with its
                // subtree.
                if (parent.Parent != null)
                {
                    // Removal is by name from the parent's children; a path resolving to the root
                    // has no parent and is left alone.
                    var pathItem = parent.Parent;
                    pathItem._children.Remove(parent.Name);
                }
            }
        }

        /// <summary>
        /// Scans every subfolder below path on disk and adds each as a directory. The scan returns
        /// paths that include path itself, so the tree starts from its first segments, and a folder
        /// without subfolders gives a root with no children.
        /// </summary>
        public static PathItem CreateDirectoryTreeFromPath(string path)
        {
            var item = new PathItem(null, "", "", false);
            var directories = Directory.GetDirectories(path, "*", SearchOption.AllDirectories);
            foreach (var d in directories)
            {
                AddDirectory(item, d);
            }
            return item;
        }

        /// <summary>
        /// Same as above for files: folders appear as directory nodes only on the way to some file,
        /// so empty folders are absent.
        /// </summary>
        public static PathItem CreateFilesTreeFromPath(string path)
        {
            var item = new PathItem(null, "", "", false);
            var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            foreach (var f in files)
            {
                AddFile(item, f);
            }
            return item;
        }

        public static PathItem CreateTreeFromPath(string path)
        {
            var item = new PathItem(null, "", "", false);
            var directories = Directory.GetDirectories(path, "*", SearchOption.AllDirectories);
            foreach (var d in directories)
            {
                AddDirectory(item, d);
            }
            // Directories were added first, so empty folders are present too; the file paths then
            // reuse those folder nodes.
            var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            foreach (var f in files)
            {
                AddFile(item, f);
            }
            return item;
        }

        /// <summary>
        /// Functions identical to CreateDirectoryTreeFromPath except it doesn't traverse into the file system.
        /// </summary>
        public static PathItem CreateDirectoryTreeFromItems(string[] items)
        {
            var item = new PathItem(null, "", "", false);
            foreach (var i in items)
            {
                if (!string.IsNullOrEmpty(i))
                {
                    AddDirectory(item, i);
                }
            }
            return item;
        }

        /// <summary>
        /// Finds the node for searchDirectory and returns the FullPath of the entries below it
        /// whose IsFile equals isFile and whose name matches pattern through FileSystemMatchHelper.
        /// An empty searchDirectory or any missing segment gives an empty array.
        /// </summary>
        public static string[] Matches(PathItem item, bool isFile, string searchDirectory, string pattern, SearchOption searchOption = SearchOption.TopDirectoryOnly, StringComparison stringComparstion = StringComparison.InvariantCulture)
        {
            if (string.IsNullOrEmpty(searchDirectory))
            {
                return new string[] { };
            }

            var searchDir = item;

            var dirs = searchDirectory.Split(Path.DirectorySeparatorChar);
            foreach (var dir in dirs)
            {
                if (!string.IsNullOrEmpty(dir))
                {
                    // Segments are matched against node names exactly and case-sensitively;
                    // stringComparstion is passed only to the pattern check.
                    if (searchDir.Children.TryGetValue(dir, out var match))
                    {
                        searchDir = match;
                    }
                    else
                    {
                        return new string[] { };
                    }
                }
            }

            var result = new List<string>();
            // TopDirectoryOnly looks at direct children only; any other option searches the whole
            // subtree below the found node, without the node itself.
            if (searchOption == SearchOption.TopDirectoryOnly)
            {
                foreach (var children in searchDir.Children)
                {
                    if (children.Value.IsFile == isFile && FileSystemMatchHelper.IsMatch(children.Key, pattern, stringComparstion))
                    {
                        result.Add(children.Value.FullPath);
                    }
                }
            }
            else
            {
                Matches(searchDir, isFile, pattern, result, stringComparstion);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Depth-first: a child's descendants are added before the child itself, and the results
        /// accumulate in the caller's list.
        /// </summary>
        public static void Matches(PathItem item, bool isFile, string pattern, List<string> result, StringComparison stringComparsion)
        {
            foreach (var children in item.Children)
            {
                Matches(children.Value, isFile, pattern, result, stringComparsion);
                if (children.Value.IsFile == isFile && FileSystemMatchHelper.IsMatch(children.Key, pattern, stringComparsion))
                {
                    result.Add(children.Value.FullPath);
                }
            }
        }
    }
}
