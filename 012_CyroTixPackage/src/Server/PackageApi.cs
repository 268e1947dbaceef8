using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Package.Package;
using CyroTix.Package.Structure;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.Server;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using PackageLeaf = CyroTix.Package.Structure.Package;

namespace CyroTix.Package.Server
{
    /// <summary>
    /// Server side of <see cref="IPackageApi"/>: the packages of an installation are the folders
    /// Packages/&lt;id&gt; of its data path that hold a package.conf, as <see cref="PackageDefinition"/> reads them.
    /// The package licence check stays with the licence guard of the installation.
    /// </summary>
    public sealed class PackageApi : IPackageApi
    {
        /// <summary>The file of a package's language entries (<see cref="PackageLangEntries"/>).</summary>
        public const string LangEntriesFile = "LangEntries.xml";

        /// <summary>
        /// The change log of a package's folder: one entry a line, "version|critical|message" (critical: true or
        /// false).
        /// </summary>
        public const string ChangeLogFile = "ChangeLog.txt";

        #region Packages of the installation

        /// <summary>
        /// A null installId falls back to the installation of the calling thread's security token.
        /// The result is "&lt;data path&gt;/Packages".
        /// </summary>
        private static string PackagesFolder(string installId) =>
            Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId ?? SecurityToken.InstallIdFromThread()), "Packages");

        /// <summary>
        /// Invariant culture keeps the folder name plain digits whatever the thread culture is.
        /// This must match the parse in PackageIds.
        /// </summary>
        private static string PackageFolder(string installId, int packageId) =>
            Path.Combine(PackagesFolder(installId), packageId.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// The ids of the installation's packages (a numeric folder with a package.conf) in ascending order, without
        /// the packages the licence helper excludes.
        /// </summary>
        private static List<int> PackageIds(string installId)
        {
            var folder = PackagesFolder(installId);
            return (Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0])
                .Select(f => int.TryParse(Path.GetFileName(f), NumberStyles.None, CultureInfo.InvariantCulture, out var id) && File.Exists(Path.Combine(f, "package.conf")) ? id : -1)
                .Where(id => id >= 0 && !LicenseHelper.ExcludedPackages.Contains(id))
                .OrderBy(id => id)
                .ToList();
        }

        public bool PackageExists(string installId, int packageId)
        {
            // Existence means a package.conf is present. This does not consult the licence
            // helper's exclusions that PackageIds applies.
            return File.Exists(Path.Combine(PackageFolder(installId, packageId), "package.conf"));
        }

        /// <summary>
        /// The package's config with its file as <see cref="Package.Config.Path"/>; null for a package the installation does
        /// not hold.
        /// </summary>
        public Package.Config GetPackageConfig(string installId, int packageId)
        {
            var file = Path.Combine(PackageFolder(installId, packageId), "package.conf");
            return File.Exists(file) ? Package.Config.FromXmlFile(file) : null;
        }

        /// <summary>
        /// The installation's packages by id; with onlyLicensed those the installation's licence holds.
        /// </summary>
        public ReadOnlyDictionary<int, Package.Config> GetAllPackageConfigs(string installId, bool onlyLicensed = true)
        {
            // The id is resolved once, so the licence check and the folder reads use the same
            // installation.
            installId = installId ?? SecurityToken.InstallIdFromThread();
            var configs = new Dictionary<int, Package.Config>();
            foreach (var id in PackageIds(installId))
            {
                // The licence is checked before package.conf is read, so the configs of unlicensed
                // packages are never loaded when onlyLicensed is set.
                if (onlyLicensed && !LicenseGuard.IsPackageLicensed(id, installId))
                    continue;
                var config = GetPackageConfig(installId, id);
                // The config can still be null here if package.conf vanished after the folder
                // listing; that package is then left out.
                if (config != null)
                    configs[id] = config;
            }
            // The wrapper is built over a new dictionary on each call, so callers cannot change
            // the result.
            return new ReadOnlyDictionary<int, Package.Config>(configs);
        }

        /// <summary>
        /// The ids of the installation's packages.
        /// </summary>
        public List<int> GetActivePackages(string installId)
        {
            // Unlike GetAllPackageConfigs this does not filter by licence; it only drops the
            // helper's excluded packages.
            return PackageIds(installId);
        }

        /// <summary>
        /// The installation's packages, each in the folder its config names as default folder.
        /// </summary>
        public PackageStructure GetPackageStructure(string installId)
        {
            var structure = new PackageStructure { Items = new List<PackageItem>() };
            foreach (var id in PackageIds(installId))
            {
                var config = GetPackageConfig(installId, id);
                // A package without a DefaultFolder, or whose config could not be read, goes into
                // the folder named "". Folders appear in the order of their first package by
                // ascending id.
                var folderName = (string)config?.DefaultFolder ?? "";
                // Folders are matched by exact, case-sensitive name, so "Sales" and "sales" become
                // two folders.
                var folder = structure.Items.OfType<PackageFolder>().FirstOrDefault(f => (string)f.Name == folderName);
                if (folder == null)
                {
                    folder = new PackageFolder { Name = new MultiLangString(folderName, true), Items = new List<PackageItem>() };
                    structure.Items.Add(folder);
                }
                // The name is null when package.conf could not be read; the package is still
                // listed.
                folder.Items.Add(new PackageLeaf { PackageId = id, Name = config?.Name });
            }
            return structure;
        }

        public PackageDefinition LoadPackageDefinition(string installId, int id, string folderName)
        {
            return new PackageDefinition(installId ?? SecurityToken.InstallIdFromThread(), id, folderName);
        }

        #endregion

        #region Rules, languages, versions

        /// <summary>
        /// A rule may be started only when its package (the leading number of its name, 0 for a "System." rule) is
        /// licensed for the installation.
        /// </summary>
        public bool CanExecute(string installId, string currentRule, string ruleToCall)
        {
            // A null or empty rule name is never allowed.
            if (string.IsNullOrEmpty(ruleToCall))
                return false;
            // A rule name starting with "System" is treated as package 0. "System.Log" becomes
            // "0.Log" and so package 0.
            var rule = ruleToCall.StartsWith("System", StringComparison.Ordinal) ? "0" + ruleToCall.Substring(6) : ruleToCall;
            var first = rule.Split('.')[0];
            // If the part before the first dot is not plain digits, the package defaults to 0. So
            // "Foo.Bar" and "-5.Bar" are both checked against package 0's licence, and "12.Bar"
            // against package 12.
            var packageId = int.TryParse(first, NumberStyles.None, CultureInfo.InvariantCulture, out var id) ? id : 0;
            return LicenseGuard.IsPackageLicensed(packageId, installId ?? SecurityToken.InstallIdFromThread());
        }

        /// <summary>
        /// For each package with language entries (<see cref="LangEntriesFile"/>) its texts in the given language by
        /// text id.
        /// </summary>
        public IReadOnlyDictionary<int, IReadOnlyDictionary<int, string>> GetLangValues(string installId, LHLangs lang = LHLangs.German)
        {
            var values = new Dictionary<int, IReadOnlyDictionary<int, string>>();
            foreach (var id in PackageIds(installId))
            {
                var file = Path.Combine(PackageFolder(installId, id), LangEntriesFile);
                if (!File.Exists(file))
                    continue;
                // A file that deserializes to null, or has no entry list, gives the package an
                // empty text map rather than leaving it out.
                var entries = XmlSerializerCache.DeserializeFromFile<PackageLangEntries>(file)?.LangEntries ?? new List<PackageLangEntry>();
                var texts = new Dictionary<int, string>();
                foreach (var entry in entries)
                    texts[entry.LangId] = entry.LangString[lang];
                // Packages without a language file are absent from the result, not present with an
                // empty map.
                values[id] = texts;
            }
            return values;
        }

        /// <summary>
        /// True when version (the offered one) is higher than realVersion (the installed one); a missing version is
        /// never higher, and any version is higher than a missing installed one.
        /// </summary>
        public bool ComparePackageVersion(string version, string realVersion)
        {
            // The offered version is checked first, so two missing versions give false.
            if (string.IsNullOrEmpty(version))
                return false;
            if (string.IsNullOrEmpty(realVersion))
                return true;
            return new LhVersion(version) > new LhVersion(realVersion);
        }

        /// <summary>
        /// The highest version of the critical entries of the change log (<see cref="ChangeLogFile"/>) in the given
        /// package folder; null without one.
        /// </summary>
        public LhVersion GetHighestCriticalVersion(string installId, string changeLogPath, int packageId)
        {
            var file = Path.Combine(changeLogPath, ChangeLogFile);
            // Without a change log file the result is null, the same as a log with no critical
            // entry.
            if (!File.Exists(file))
                return null;
            LhVersion highest = null;
            foreach (var line in File.ReadAllLines(file))
            {
                // The line is split into at most three parts, so the message may itself contain
                // '|'.
                var parts = line.Split(new[] { '|' }, 3);
                // A line counts only when its second field parses as a bool and is true.
                // bool.TryParse ignores case and the Trim removes surrounding spaces.
                // "3.2|true|fix" counts; "3.2|false|x", "3.2|yes|x" and a bare "3.2" are skipped.
                if (parts.Length < 2 || !bool.TryParse(parts[1].Trim(), out var critical) || !critical)
                    continue;
                var version = new LhVersion(parts[0].Trim());
                // Only a strictly higher version replaces the current one, so of two equal
                // critical versions the first one stays.
                if (highest == null || version > highest)
                    highest = version;
            }
            return highest;
        }

        /// <summary>
        /// Which parts of the installed package hold the user's own copies (".lhu_" files; ".user_" for web files),
        /// which an update of the package would override.
        /// </summary>
        public UpdatePackageData CheckUpdatePackage(string installId, int updatePackage)
        {
            var folder = PackageFolder(installId, updatePackage);
            bool UserFiles(string part, string mark)
            {
                var path = Path.Combine(folder, part);
                // Subfolders are searched recursively, and the mark may appear anywhere in the
                // file name, for example "Rule.lhu_1.xml". A part folder that does not exist
                // counts as having no user files.
                return Directory.Exists(path) && Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).Any(f => Path.GetFileName(f).Contains(mark));
            }
            var rules = UserFiles("Process", ".lhu_");
            var ressources = UserFiles("Resources", ".lhu_");
            var images = UserFiles("Images", ".lhu_");
            var webFiles = UserFiles("asp", ".user_");
            var defViews = UserFiles("defx", ".lhu_");
            // For a package that is not installed, every part reports false and PackageName is
            // null.
            return new UpdatePackageData(false, false, false, false, false, defViews, rules, ressources, images, webFiles)
            {
                PackageId = updatePackage,
                PackageName = (string)GetPackageConfig(installId, updatePackage)?.Name
            };
        }

        #endregion

        #region Not offered by this server

        /// <summary>
        /// Every member in this region throws NotSupportedException on any call, whatever its
        /// arguments.
        /// </summary>
        public DataSetRecordSet ExecuteQuery(string installId, string sqlStatement, RestrictionSet restrictionOptions, int ifTransDefDbObjCat, int ifTransTableNo, bool useCache, Dictionary<string, object> args) => throw new NotSupportedException();
        public bool PackageDelete(string installId, int packageId, PackageStructure packageStructure) => throw new NotSupportedException();
        public void PackageStructureWrite(string installId, PackageStructure packageStructure) => throw new NotSupportedException();
        public void SavePackageSvoConfiguration(string installId, int packageId, string configFile) => throw new NotSupportedException();
        public void DeletePackageSvoOptions(string installId, int packageId) => throw new NotSupportedException();
        public string LoadImportOptions(string installId, int packageId) => throw new NotSupportedException();
        public PackageImportOptionSource[] LoadImportOptionsFromAllPackages(string installId) => throw new NotSupportedException();
        public void SaveImportOptions(string installId, int packageId, string configFile) => throw new NotSupportedException();
        public PackageSvoConfiguration[] PackageSvoConfigurations(string installId, string displayLang) => throw new NotSupportedException();
        public string PackageSvoConfiguration(string installId, int packageId) => throw new NotSupportedException();
        public ReadOnlyDictionary<int, string> PackageSvoConfigurationFromAllPackages(string installId) => throw new NotSupportedException();
        public bool PackageWrite(string installId, Package.Config config, bool isNewPackage) => throw new NotSupportedException();
        public void WriteDeltaDefDbs(string installId, Dictionary<int, DefDb> defDbs, int packageId) => throw new NotSupportedException();
        public void WriteMoreDeltaDefDbs(string installId, Dictionary<int, DefDb> defDbs, int packageId) => throw new NotSupportedException();
        public void WriteDeltaDefViews(string installId, Dictionary<int, DefView> defViews, int packageIdd) => throw new NotSupportedException();
        public void WriteCompleteDefDbs(string installId, List<DefDb> defDbs, int packageId) => throw new NotSupportedException();
        public void WriteCompleteDefViews(string installId, List<DefView> defViews, int packageId) => throw new NotSupportedException();
        public List<DbDef> ReadDeltaDefDbs(string installId, int packageId) => throw new NotSupportedException();
        public void WritePackageDescription(string installId, int packageId, string html) => throw new NotSupportedException();
        public string ReadPackageDescription(string installId, int packageId) => throw new NotSupportedException();
        public void DeletePackageDescription(string installId, int packageId) => throw new NotSupportedException();
        public bool IsPackageInStructure(string installId, int packageId) => throw new NotSupportedException();
        public bool PackageAvailable(string installId, int packageId) => throw new NotSupportedException();
        public void ClearPackageConfigCache(string installId) => throw new NotSupportedException();
        public List<PackageConfigCompareModel> GetAllPackagesFromRepository(string installId) => throw new NotSupportedException();
        public List<int> GetAllPackages(string installId) => throw new NotSupportedException();
        public List<int> GetInstalledPackages(string installId) => throw new NotSupportedException();
        public string GetPackagePath(string installId, int packageId) => throw new NotSupportedException();
        public DirectoryStructure GetAllPackageDataForExport(string installId, int packageId) => throw new NotSupportedException();
        public List<int> GetTableNoFromDefDbsInPackages(string installId, int packageId) => throw new NotSupportedException();
        public void WriteDumpFiles(string installId, int packageId, SortedList<string, List<string>> dumps) => throw new NotSupportedException();
        public void WriteDefxDefDbs(string installId, List<DefDb> defDbs, Dictionary<int, DefDb> allDefDbs) => throw new NotSupportedException();
        public void WriteDefxDefViews(string installId, List<DefView> defViews, Dictionary<int, DefDb> allDefDbs) => throw new NotSupportedException();
        public void DeletePackageDefDbs(string installId, int packageId) => throw new NotSupportedException();
        public void DeletePackageDefViews(string installId, int packageId) => throw new NotSupportedException();
        public void DeleteInsertedPackages(string installId, List<int> packages) => throw new NotSupportedException();
        public List<PackageLangEntry> GetLangEntries(int packageId, string installId) => throw new NotSupportedException();
        public void SaveLangEntries(string installId, int packageId, List<PackageLangEntry> langEntries) => throw new NotSupportedException();
        public string GetLangValue(string installId, int packageId, int langId, LHLangs? lang) => throw new NotSupportedException();
        public void SetPackageServerVersions(string installId) => throw new NotSupportedException();
        public PackageWebserviceConfig[] GetAllActiveWebServiceConfigs(string installId) => throw new NotSupportedException();
        public string ServerImportComponentImport(string installId, int packageId, IPackageDataHelper packageDataHelper) => throw new NotSupportedException();
        public string ServerDashboardImport(string installId, int packageId, IPackageDataHelper packageDataHelper) => throw new NotSupportedException();
        public Ribbon MergeRibbons(string installId, Ribbon first, Ribbon second) => throw new NotSupportedException();
        public Ribbon FilterRibbon(string installId, Ribbon ribbon, List<int> objectTableNos) => throw new NotSupportedException();
        public void WritePartPackageRibbon(string installId, int packageId, Ribbon ribbon) => throw new NotSupportedException();
        public DemoDataConfig GetDemoDataConfig(string installId, int packageId) => throw new NotSupportedException();
        public void SaveDemoDataConfig(string installId, int packageId, DemoDataConfig demoConfig) => throw new NotSupportedException();
        public void DeleteDemoDataConfig(string installId, int packageId) => throw new NotSupportedException();
        public void WriteDemoDumpFiles(string installId, int packageId, SortedList<string, List<string>> dumps) => throw new NotSupportedException();
        public void CreatePackagesConfCopy(string installId) => throw new NotSupportedException();
        public void SaveForms(string installId, List<string> selectedForms, int packageId) => throw new NotSupportedException();
        public void DeletePackagesConfCopy(string installId) => throw new NotSupportedException();
        public void RevertPackagesConfFromCopy(string installId) => throw new NotSupportedException();
        public void CreatePackageCopy(string installId, int packageId) => throw new NotSupportedException();
        public string CreateAllPackageCopy(string installId) => throw new NotSupportedException();
        public void RevertAllPackagesFromCopy(string installId) => throw new NotSupportedException();
        public void DeleteAllPackagesCopy(string installId) => throw new NotSupportedException();
        public void DeletePackageCopy(string installId, int packageId) => throw new NotSupportedException();
        public void RevertPackageFromCopy(string installId, int packageId) => throw new NotSupportedException();
        public void CreatePackageFromAnotherPackage(string installId, int packageId, int newpackageId) => throw new NotSupportedException();
        public void DeletePackageFromAnotherPackageCopy(string installId, int packageId) => throw new NotSupportedException();
        public void RevertPackageFromAnotherPackageCopy(string installId, int newpackageId) => throw new NotSupportedException();
        public void CopyAndReplacePackageProcessFolder(string installId, int oldId, int newId) => throw new NotSupportedException();
        public IReadOnlyList<PackageDependency> MakeFullPackageDependencyCollection(string installId, bool thowException) => throw new NotSupportedException();
        public List<WebServiceConfig> UpdateWsdlFiles(string installId, int packageId, List<WebServiceConfig> wsUris) => throw new NotSupportedException();
        public WebServiceConfig UploadWsdl(string installId, int packageId, WebService.WebServiceImportType importType, byte[] wsdl) => throw new NotSupportedException();
        public void CreateWebserviceAssemblies(string installId, int packageId, string packagePath, List<WebServiceConfig> webServiceConfigs) => throw new NotSupportedException();
        public byte[] GetWebserviceAssemblyBytes(string installId, int packageId, WebService.WebServiceImportType importType, string wsdlName, string nsPrefix) => throw new NotSupportedException();
        public void DeleteLangEntries(string installId, int packageId) => throw new NotSupportedException();
        public void DeleteImportComponents(string installId, int packageId) => throw new NotSupportedException();
        public void SaveImportComponents(string installId, int packageId, string content) => throw new NotSupportedException();
        public void DeleteSelectionComponents(string installId, int packageId) => throw new NotSupportedException();
        public void SaveSelectionComponents(string installId, int packageId, string fileName, string content) => throw new NotSupportedException();
        public void SaveSelectionResources(string installId, int packageId, string fileName, byte[] content) => throw new NotSupportedException();
        public void WritePackageChangeLog(string installId, int packageId, string changeLogMessage, string packageVersion, bool criticalChange) => throw new NotSupportedException();
        public bool HasSystemPackagesUserChanges(string installId) => throw new NotSupportedException();
        public string DeletePackageUserFiles(string installId, UpdatePackageData packageDataInfo) => throw new NotSupportedException();
        public string[] ListImagesInSubdirAllPackages(string installId) => throw new NotSupportedException();
        public string[] ListRessourcesInSubdirAllPackages(string installId) => throw new NotSupportedException();
        public string[] ListWebFilesInSubdirAllPackages(string installId) => throw new NotSupportedException();
        public string CheckDefDb(string installId) => throw new NotSupportedException();
        public void MarkAllUpdateScriptsAsDone(string installId, bool onlySystemScripts) => throw new NotSupportedException();
        public void MarkScriptAsExecuted(string installId, string scriptPath) => throw new NotSupportedException();

        #endregion
    }
}
