/*
 * Holds the package tree of folders and packages as deserialized from XML and turns it into loaded
 * PackageDefinition objects. LoadPackage caches definitions per instance under a lock shared by
 * all instances. AllPackages walks the folders once and keeps the result until ClearAllPackages,
 * and the indexer searches that list. Merge flattens two trees into package-and-path entries and
 * rebuilds one tree from them, and the XML helpers read and write the whole structure.
 */
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CyroTix.Package.Structure
{
    [Serializable]
    public class PackageStructure
    {
        /// <summary>
        /// Keyed by id and folder name. It is excluded from serialization, so it can be null after
        /// a deserializer that skips field initializers, which LoadPackage handles.
        /// </summary>
        [NonSerialized]
        [LanronoNonSerialized]
        private List<PackageDefinition> _pkgDefinitionCache = new List<PackageDefinition>();

        /// <summary>
        /// Static, so one lock serializes LoadPackage across every instance, even though each
        /// instance has its own cache.
        /// </summary>
        private static readonly object PkgDefinitionCacheLock = new object();
        private volatile List<PackageDefinition> _all;

        private List<PackageItem> _items;

        [XmlArrayItem(Type = typeof(PackageFolder))]
        [XmlArrayItem(Type = typeof(Package))]
        public List<PackageItem> Items
        {
            get => _items;
            set => _items = value;
        }

        internal PackageDefinition LoadPackage(int id, string folderName, string installId = null)
        {
            lock (PkgDefinitionCacheLock)
            {
                _pkgDefinitionCache = _pkgDefinitionCache ?? new List<PackageDefinition>();

                PackageDefinition pd;
                try
                {
                    pd = _pkgDefinitionCache.Where(d => d.Id == id && d.FolderName == folderName).FirstOrDefault();
                }
                catch (Exception)
                {
                    pd = _pkgDefinitionCache.Where(d => d.Id == id && d.FolderName == folderName).FirstOrDefault();
                }
                // Only definitions of existing packages are cached; for an id the API reports
                // missing, null is returned and the API is asked again on the next call.
                if (pd == null &&
                    CallableFactory.Call<CyroTix.Package.Server.IPackageApi>().PackageExists(installId, id))
                {
                    pd = CallableFactory.Call<CyroTix.Package.Server.IPackageApi>().LoadPackageDefinition(installId, id, folderName);
                    _pkgDefinitionCache.Add(pd);
                }

                return pd;
            }
        }

        /// <summary>
        /// Uses the install id of the current thread's security token and returns null when no
        /// listed package has the id.
        /// </summary>
        public PackageDefinition this[int id] => AllPackages(SecurityToken.InstallIdFromThread()).Where(p => p.Id == id).FirstOrDefault();


        /// <summary>
        /// Computed on the first call and reused for every later call whatever installId is passed,
        /// until ClearAllPackages resets it. Only packages inside top-level folders are walked, not
        /// packages placed directly under Items.
        /// </summary>
        public IReadOnlyList<PackageDefinition> AllPackages(string installId)
        {
            return _all ?? (_all =
                Items.OfType<PackageFolder>().SelectMany(f => f.AllPackages(this, string.Empty, installId)).ToList());

        }

        /// <summary>
        /// returns all <see cref="PackageDefinition"/> that are not system packages.
        /// </summary>
        public List<PackageDefinition> AllInstalledPackages(string installId = null, string displayLang = null)
        {
            // Keeps only definitions whose config loaded and is not marked as system.
            return AllPackages(installId).Where(p => p.Package != null && !p.Package.IsSystem).ToList();
        }

        public void ClearAllPackages()
        {
            _all = null;
        }

        [XmlIgnore]
        public List<Package> AllStructurePackages
        {
            // Walks the raw tree, including top-level packages, without loading definitions.
            // Matching uses exact types, so subclasses of Package or PackageFolder are not
            // collected.
            get
            {
                var result = new List<Package>();
                if (Items == null)
                    return result;

                foreach (var item in Items)
                {
                    if (item.GetType() == typeof(Package))
                        result.Add((Package)item);
                    else if (item.GetType() == typeof(PackageFolder))
                        result = GetAllPackageItems((PackageFolder)item, result);
                }
                return result;
            }
        }

        [XmlIgnore]
        public List<PackageFolder> AllFolders
        {
            get
            {
                // Nested folders are added before their parent, e.g. Root containing Sub yields
                // Sub then Root.
                var result = new List<PackageFolder>();
                if (Items == null)
                    return result;

                foreach (var item in Items)
                {
                    if (item.GetType() == typeof(PackageFolder))
                    {
                        result = GetAllPackageFolder((PackageFolder)item, result);
                        result.Add((PackageFolder)item);
                    }
                }
                return result;
            }
        }

        private static List<PackageFolder> GetAllPackageFolder(PackageFolder packageFolder, List<PackageFolder> ret)
        {
            foreach (var item in packageFolder.Items)
            {
                if (item.GetType() == typeof(PackageFolder))
                {
                    ret = GetAllPackageFolder((PackageFolder)item, ret);
                    ret.Add(((PackageFolder)item));
                }
            }

            return ret;
        }

        private static List<Package> GetAllPackageItems(PackageFolder packageFolder, List<Package> ret)
        {
            foreach (var item in packageFolder.Items)
            {
                if (item.GetType() == typeof(Package))
                    ret.Add((Package)item);
                else if (item.GetType() == typeof(PackageFolder))
                    ret = GetAllPackageItems((PackageFolder)item, ret);
            }
            return ret;
        }

        #region Merging

        /// <summary>
        /// Left is flattened first and duplicate package ids keep their first entry, so left wins
        /// for a package present in both. Folders are matched by Name at each level, and packages
        /// are copied with only PackageId and Name.
        /// </summary>
        public static PackageStructure Merge(PackageStructure left, PackageStructure right)
        {
            var pathLookup = new List<ItemPathComp>();
            MergeHelper(left.Items, pathLookup);
            MergeHelper(right.Items, pathLookup);
            return AssemblePackageStructure(pathLookup);

        }

        #region ASSEMBLE STRUCTURE

        /// <summary>
        /// One flattened package with the folders leading to it; Item is null for an entry that
        /// only keeps an empty folder.
        /// </summary>
        private struct ItemPathComp
        {
            public readonly CyroTix.Package.Structure.Package Item;
            public readonly Stack<CyroTix.Package.Structure.PackageFolder> Path;

            public ItemPathComp(CyroTix.Package.Structure.Package item, Stack<CyroTix.Package.Structure.PackageFolder> path)
            {
                Item = item;
                Path = path;
            }

        }

        private static PackageStructure AssemblePackageStructure(List<ItemPathComp> path, PackageStructure result = null)
        {
            if (result == null)
            {
                result = new PackageStructure { Items = new List<PackageItem>() };
            }

            foreach (ItemPathComp p in path)
            {
                AssemblingHelper(result.Items, p.Item, p.Path);
            }

            return result;
        }

        /// <summary>
        /// Consumes the path by popping it, outermost folder first. At each level it reuses the
        /// entry whose Name compares equal or adds a new folder, and it adds the package copy at
        /// the end; a null item still creates the folders.
        /// </summary>
        private static void AssemblingHelper(List<PackageItem> result, CyroTix.Package.Structure.Package pitem, Stack<PackageFolder> path)
        {
            if (path.Count == 0)
            {
                if (pitem != null)
                {
                    result.Add(new CyroTix.Package.Structure.Package
                    {
                        PackageId = pitem.PackageId,
                        Name = pitem.Name
                    });
                }
                return;
            }
            PackageFolder folder = path.Pop();

            PackageFolder currentLevelPath = result.Find(d => d.Name == folder.Name) as PackageFolder;
            if (currentLevelPath == null)
            {
                currentLevelPath = new PackageFolder
                {
                    Name = folder.Name,
                    Items = new List<PackageItem>()
                };
                result.Add(currentLevelPath);
            }
            AssemblingHelper(currentLevelPath.Items, pitem, path);
        }

        #endregion

        private static void MergeHelper(List<PackageItem> items, List<ItemPathComp> itemPathLookup, Stack<PackageFolder> pathStack = null)
        {
            pathStack = pathStack ?? new Stack<PackageFolder>();
            // An empty list records its folder path with a null item so empty folders survive the
            // rebuild; for an empty top level the path is empty and nothing gets added.
            if (items.Count == 0)
            {
                // A copy is needed because pathStack keeps changing. Copying a stack reverses it:
                // with Root pushed then Sub, the copy pops Root first, which is the order
                // AssemblingHelper needs.
                itemPathLookup.Add(new ItemPathComp(null, new Stack<PackageFolder>(pathStack)));
            }

            foreach (PackageItem pitem in items)
            {
                var folder = pitem as PackageFolder;
                var package = pitem as CyroTix.Package.Structure.Package;

                if (folder != null)
                {
                    pathStack.Push(folder);
                    MergeHelper(folder.Items, itemPathLookup, pathStack);
                    pathStack.Pop();
                }
                else if (package != null && !itemPathLookup.Any(i => i.Item != null && i.Item.PackageId == package.PackageId))
                {
                    // Reached only for a package id not yet recorded from either structure, so the
                    // first occurrence wins.
                    itemPathLookup.Add(new ItemPathComp(package, new Stack<PackageFolder>(pathStack)));
                }
            }
        }

        #endregion

        #region Deserialization

        public static CyroTix.Package.Structure.PackageStructure FromXmlString(string xmlContent)
        {
            return XmlSerializerCache.Deserialize<CyroTix.Package.Structure.PackageStructure>(xmlContent);
        }

        public static CyroTix.Package.Structure.PackageStructure FromXmlFile(string fileName)
        {
            try
            {
                return XmlSerializerCache.DeserializeFromFile<CyroTix.Package.Structure.PackageStructure>(fileName);
            }
            catch (Exception ex)
            {
                // Logs the failure with the file name and rethrows with the original stack.
                LogWrapper.LogException(ex, "unable to load package structure from: " + fileName);
                throw;
            }
        }

        public string ToXmlString()
        {
            return XmlSerializerCache.Serialize(this);
        }

        public void ToXmlFile(string fileName)
        {
            try
            {
                XmlSerializerCache.SerializeToFile(fileName, this);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to write " + fileName);
                throw;
            }
        }
        #endregion
    }
}
