/*
 * Implements IPackageApi by forwarding each call to an injected IProxy through FakeInvoke. Each
 * call passes the method's name as a string, followed by its arguments in parameter order.
 * Value-returning methods cast the object FakeInvoke returns to their declared type: a null result
 * stays null for reference types but throws for bool, and a result of any other type throws
 * InvalidCastException. Void methods discard whatever FakeInvoke returns. The proxy is the only
 * state, and the class keeps no cache and requires no call order of its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.MultiLang;
using CyroTix.Package.Package;
using CyroTix.Package.Structure;
using CyroTix.Package.WebService;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Server;
using CyroTix.Toolkit.Util;

namespace CyroTix.Package.Server
{
    /// <summary>
    /// Each member maps one-to-one onto an IPackageApi member. The name strings handed to the proxy
    /// are literals in every method except ExecuteQuery, which uses nameof.
    /// </summary>
    public class PackageApiMockUp : IPackageApi
    {
        #region Con / Des

        /// <summary>
        /// Set once in the constructor and shared by every member. Because it is readonly, it
        /// cannot be replaced after construction.
        /// </summary>
        private readonly IProxy _proxy;
        
        /// <summary>
        /// Stores the proxy without checking it. A null proxy is accepted here, and every later
        /// call then throws NullReferenceException at its FakeInvoke.
        /// </summary>
        public PackageApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        #endregion Con / Des

        #region Create, Delete, Revert Package-Copy

        public void DeleteAllPackagesCopy(string installId)
        {
            // The name is a literal, so renaming this method leaves "DeleteAllPackagesCopy"
            // unchanged. The proxy sees only this string and installId.
            _proxy.FakeInvoke("DeleteAllPackagesCopy", installId);
        }

        public void DeletePackageCopy(string installId, int packageId)
        {
            // installId goes first and packageId second, the same order as the parameters. The
            // other per-package members in this region follow this pattern.
            _proxy.FakeInvoke("DeletePackageCopy", installId, packageId);
        }

        public void RevertPackageFromCopy(string installId, int packageId)
        {
            // Same shape as DeletePackageCopy; only the name string differs, so the two calls are
            // told apart by that string alone.
            _proxy.FakeInvoke("RevertPackageFromCopy", installId, packageId);
        }

        public void CreatePackageFromAnotherPackage(string installId, int packageId, int newpackageId)
        {
            // Sends three arguments after the name, with newpackageId following packageId as in
            // the parameter list.
            _proxy.FakeInvoke("CreatePackageFromAnotherPackage", installId, packageId, newpackageId);

        }

        public void DeletePackageFromAnotherPackageCopy(string installId, int packageId)
        {
            // Takes packageId, whereas RevertPackageFromAnotherPackageCopy takes newpackageId. In
            // both methods the id travels as the second argument.
            _proxy.FakeInvoke("DeletePackageFromAnotherPackageCopy", installId, packageId);
        }

        public void RevertPackageFromAnotherPackageCopy(string installId, int newpackageId)
        {
            // newpackageId is forwarded unchanged as the second argument, in the slot where its
            // sibling methods send packageId.
            _proxy.FakeInvoke("RevertPackageFromAnotherPackageCopy", installId, newpackageId);
        }

        public void CopyAndReplacePackageProcessFolder(string installId, int oldId, int newId)
        {
            // oldId precedes newId, so swapping them at the call site would reverse what the proxy
            // receives.
            _proxy.FakeInvoke("CopyAndReplacePackageProcessFolder", installId, oldId, newId);
        }

        #endregion

        #region WebService
        
        public IReadOnlyList<PackageDependency> MakeFullPackageDependencyCollection(string installId, bool thowException)
        {
            // The cast targets the interface, so any returned object implementing
            // IReadOnlyList<PackageDependency>, such as a List<PackageDependency>, passes.
            // thowException is only forwarded and is not acted on in this class.
            return (IReadOnlyList<PackageDependency>)
                   _proxy.FakeInvoke("MakeFullPackageDependencyCollection", installId, thowException);
        }

        public bool CanExecute(string installId, string currentRule, string ruleToCall)
        {
            // This is an unboxing cast. A null from FakeInvoke throws NullReferenceException
            // rather than giving false, and a boxed value of another type throws
            // InvalidCastException.
            return (bool) _proxy.FakeInvoke("CanExecute", installId, currentRule, ruleToCall);
        }

        public List<WebServiceConfig> UpdateWsdlFiles(string installId, int packageId, List<WebServiceConfig> wsUris)
        {
            // The cast is to the concrete List<WebServiceConfig>, so a returned array would fail
            // even if it held the same configs. wsUris is handed over as the same list instance.
            return (List<WebServiceConfig>) 
                        _proxy.FakeInvoke("UpdateWsdlFiles", installId, packageId, wsUris);
        }
        public WebServiceConfig UploadWsdl(string installId, int packageId, WebServiceImportType importType, byte[] wsdl)
        {
            // The wsdl byte array is passed through as the same reference, and the importType enum
            // value is boxed into the argument list.
            return (WebServiceConfig)_proxy.FakeInvoke("UploadWsdl", installId, packageId, importType, wsdl);
        }

        public void CreateWebserviceAssemblies(string installId, int packageId, string packagePath, List<WebServiceConfig> webServiceConfigs)
        {
            // packagePath and the config list are forwarded unchanged, and any result from
            // FakeInvoke is discarded.
            _proxy.FakeInvoke("CreateWebserviceAssemblies", installId, packageId, packagePath, webServiceConfigs);
        }

        public byte[] GetWebserviceAssemblyBytes(string installId, int packageId, WebServiceImportType importType, string wsdlName, string nsPrefix)
        {
            // A null result comes back as a null byte array rather than an empty one. nsPrefix is
            // the last of five arguments.
            return (byte[])_proxy.FakeInvoke("GetWebserviceAssemblyBytes", installId, packageId, importType, wsdlName, nsPrefix);
        }

        #endregion WebService

        #region Manage PackageFile

        public void DeleteLangEntries(string installId, int packageId)
        {
            // One of several per-package delete calls that send only installId and packageId.
            _proxy.FakeInvoke("DeleteLangEntries", installId, packageId);
        }

        public void DeleteImportComponents(string installId, int packageId)
        {
            _proxy.FakeInvoke("DeleteImportComponents", installId, packageId);
        }

        public void SaveImportComponents(string installId, int packageId, string content)
        {
            // content is the last argument, after installId and packageId.
            _proxy.FakeInvoke("SaveImportComponents", installId, packageId, content);
        }

        public void DeleteSelectionComponents(string installId, int packageId)
        {
            _proxy.FakeInvoke("DeleteSelectionComponents", installId, packageId);
        }

        public void SaveSelectionComponents(string installId, int packageId, string fileName, string content)
        {
            // fileName precedes content, matching the parameter order.
            _proxy.FakeInvoke("SaveSelectionComponents", installId, packageId, fileName, content);
        }

        public void SaveSelectionResources(string installId, int packageId, string fileName, byte[] content)
        {
            // Same argument shape as SaveSelectionComponents, but content here is a byte array
            // rather than a string.
            _proxy.FakeInvoke("SaveSelectionResources", installId, packageId, fileName, content);
        }

        public void WritePackageChangeLog(string installId, int packageId, string changeLogMessage, string packageVersion, bool criticalChange = false)
        {
            // criticalChange is always passed explicitly, so FakeInvoke receives five arguments
            // after the name, with false when the caller omits it.
            _proxy.FakeInvoke("WritePackageChangeLog", installId, packageId, changeLogMessage, packageVersion, criticalChange);
        }

        public UpdatePackageData CheckUpdatePackage(string installId, int updatePackage)
        {
            // Reference cast, so a null result is returned as null and the caller must check it
            // before use.
            return (UpdatePackageData) 
                _proxy.FakeInvoke("CheckUpdatePackage", installId, updatePackage);
        }

        public bool HasSystemPackagesUserChanges(string installId)
        {
            // Unboxing to bool, so a null result throws instead of meaning no changes.
            return (bool) 
                _proxy.FakeInvoke("HasSystemPackagesUserChanges", installId);
        }

        public string DeletePackageUserFiles(string installId, UpdatePackageData packageDataInfo)
        {
            // Sends back the same UpdatePackageData type that CheckUpdatePackage returns. The
            // string result may be null.
            return (string) 
                _proxy.FakeInvoke("DeletePackageUserFiles", installId, packageDataInfo);
        }

        public string[] ListImagesInSubdirAllPackages(string installId)
        {
            // A null result is returned as null, not as an empty array, so callers enumerating it
            // must handle that case.
            return (string[]) _proxy.FakeInvoke("ListImagesInSubdirAllPackages", installId);
        }

        public string[] ListRessourcesInSubdirAllPackages(string installId)
        {
            // Same shape as ListImagesInSubdirAllPackages; only the name string differs.
            return (string[]) _proxy.FakeInvoke("ListRessourcesInSubdirAllPackages", installId);
        }

        public string[] ListWebFilesInSubdirAllPackages(string installId)
        {
            // Third of the list calls that take only installId and return a string array.
            return (string[]) _proxy.FakeInvoke("ListWebFilesInSubdirAllPackages", installId);
        }

        public bool ComparePackageVersion(string version, string realVersion)
        {
            // Unlike the other members in this file, it forwards no installId; the proxy receives
            // only the two version strings.
            return (bool)
                    _proxy.FakeInvoke("ComparePackageVersion", version, realVersion);
        }

        public string CheckDefDb(string installId)
        {
            // The returned string is cast directly, so a non-string result throws
            // InvalidCastException.
            return (string) _proxy.FakeInvoke("CheckDefDb", installId);
        }

        public void MarkAllUpdateScriptsAsDone(string installId, bool onlySystemScripts)
        {
            // onlySystemScripts is boxed and forwarded as the second argument.
            _proxy.FakeInvoke("MarkAllUpdateScriptsAsDone", installId, onlySystemScripts);
        }

        public void MarkScriptAsExecuted(string installId, string scriptPath)
        {
            // scriptPath is a string, where most members in this class take a package id.
            _proxy.FakeInvoke("MarkScriptAsExecuted", installId, scriptPath);
        }

        #endregion Manage PackageFile

        #region ExecuteQuery
        public DataSetRecordSet ExecuteQuery(string installId, string sqlStatement, RestrictionSet restrictionOptions, int ifTransDefDbObjCat, int ifTransTableNo, bool useCache, Dictionary<string, object> args)
        {
            // nameof(ExecuteQuery) yields "ExecuteQuery" and follows a rename, unlike the literals
            // elsewhere. All seven arguments go in parameter order, and args is passed as the same
            // dictionary instance.
            return (DataSetRecordSet) _proxy.FakeInvoke(nameof(ExecuteQuery), installId, sqlStatement,
                                                                               restrictionOptions,
                                                                               ifTransDefDbObjCat, ifTransTableNo,
                                                                               useCache, args);
        }
        #endregion ExecuteQuery

        public bool PackageDelete(string installId, int packageId, PackageStructure packageStructure)
        {
            // Unboxing cast to bool: a null result throws rather than signalling failure.
            return (bool) _proxy.FakeInvoke("PackageDelete", installId, packageId, packageStructure);
        }

        public void PackageStructureWrite(string installId, PackageStructure packageStructure)
        {
            // The PackageStructure instance is passed by reference. Nothing here copies it before
            // forwarding.
            _proxy.FakeInvoke("PackageStructureWrite", installId, packageStructure);
        }

        public PackageStructure PackageStructure(string installId)
        {
            return (PackageStructure) _proxy.FakeInvoke("PackageStructure", installId);
        }

        public PackageStructure PackageStructurebyOpp(string installId)
        {
            // Sends "PackageStructurebyOpp" with installId only. GetPackageStructureByOpp uses a
            // different string and adds path.
            return (PackageStructure) _proxy.FakeInvoke("PackageStructurebyOpp", installId);
        }

        public PackageStructure GetPackageStructureByOpp(string installId, string path)
        {
            return (PackageStructure) _proxy.FakeInvoke("GetPackageStructureByOpp", installId, path);
        }

        public void SavePackageSvoConfiguration(string installId, int packageId, string configFile)
        {
            // configFile is a string passed after packageId.
            _proxy.FakeInvoke("SavePackageSvoConfiguration", installId, packageId, configFile);
        }

        public void DeletePackageSvoOptions(string installId, int packageId)
        {
            _proxy.FakeInvoke("DeletePackageSvoOptions", installId, packageId);
        }

        public string LoadImportOptions(string installId, int packageId)
        {
            // Returns whatever string FakeInvoke produces, which may be null.
            return (string) _proxy.FakeInvoke("LoadImportOptions", installId, packageId);
        }

        public PackageImportOptionSource[] LoadImportOptionsFromAllPackages(string installId)
        {
            // Array cast: a List<PackageImportOptionSource> returned by the proxy would fail it.
            return (PackageImportOptionSource[]) _proxy.FakeInvoke("LoadImportOptionsFromAllPackages", installId);
        }

        public void SaveImportOptions(string installId, int packageId, string configFile)
        {
            _proxy.FakeInvoke("SaveImportOptions", installId, packageId, configFile);
        }

        public PackageSvoConfiguration[] PackageSvoConfigurations(string installId, string displayLang)
        {
            // The name string ends in "s" and the result is an array; the singular
            // PackageSvoConfiguration below returns a string instead.
            return (PackageSvoConfiguration[]) _proxy.FakeInvoke("PackageSvoConfigurations", installId, displayLang);
        }

        public string PackageSvoConfiguration(string installId, int packageId)
        {
            // Differs from PackageSvoConfigurations by one letter in its name string, so the two
            // must not be confused when matching strings.
            return (string) _proxy.FakeInvoke("PackageSvoConfiguration", installId, packageId);
        }

        public ReadOnlyDictionary<int, string> PackageSvoConfigurationFromAllPackages(string installId)
        {
            // The cast is to the concrete ReadOnlyDictionary class, so a plain Dictionary<int,
            // string> would throw InvalidCastException.
            return (ReadOnlyDictionary<int, string>) _proxy.FakeInvoke("PackageSvoConfigurationFromAllPackages", installId);
        }

        public bool PackageWrite(string installId, Package.Config config, bool isNewPackage)
        {
            // isNewPackage is boxed after config. The bool result is unboxed, so null throws.
            return (bool) _proxy.FakeInvoke("PackageWrite", installId, config, isNewPackage);
        }

        //------------------------------------  Write DefDb - BEGIN --------------------------------------

        public void WriteDeltaDefDbs(string installId, Dictionary<int, DefDb> defDbs, int packageId)
        {
            // WriteDeltaDefDbs and WriteMoreDeltaDefDbs take the same argument shape and are told
            // apart only by their name strings.
            _proxy.FakeInvoke("WriteDeltaDefDbs", installId, defDbs, packageId);
        }

        public void WriteMoreDeltaDefDbs(string installId, Dictionary<int, DefDb> defDbs, int packageId)
        {
            // Same arguments as WriteDeltaDefDbs, with the dictionary passed as the same instance.
            _proxy.FakeInvoke("WriteMoreDeltaDefDbs", installId, defDbs, packageId);
        }

        public void WriteDeltaDefViews(string installId, Dictionary<int, DefView> defViews, int packageIdd)
        {
            // packageIdd is forwarded as the third argument, in the slot where its sibling methods
            // send packageId.
            _proxy.FakeInvoke("WriteDeltaDefViews", installId, defViews, packageIdd);
        }

        public void WriteCompleteDefDbs(string installId, List<DefDb> defDbs, int packageId)
        {
            // Takes a List<DefDb>, where the delta writes take a Dictionary<int, DefDb>.
            _proxy.FakeInvoke("WriteCompleteDefDbs", installId, defDbs, packageId);
        }

        public void WriteCompleteDefViews(string installId, List<DefView> defViews, int packageId)
        {
            // The view list is forwarded unchanged as the second argument.
            _proxy.FakeInvoke("WriteCompleteDefViews", installId, defViews, packageId);
        }

        //---------------------------------- Write DefDb - END -----------------------------------------

        public List<DbDef> ReadDeltaDefDbs(string installId, int packageId)
        {
            // The result is cast to List<DbDef>, a type distinct from the DefDb used by the write
            // methods.
            return (List<DbDef>) _proxy.FakeInvoke("ReadDeltaDefDbs", installId, packageId);
        }

        public void WritePackageDescription(string installId, int packageId, string html)
        {
            // html is forwarded as a plain string.
            _proxy.FakeInvoke("WritePackageDescription", installId, packageId, html);
        }

        public string ReadPackageDescription(string installId, int packageId)
        {
            // A missing description comes back as whatever FakeInvoke returns, possibly null.
            return (string)_proxy.FakeInvoke("ReadPackageDescription", installId, packageId);
        }

        public void DeletePackageDescription(string installId, int packageId)
        {
            _proxy.FakeInvoke("DeletePackageDescription", installId, packageId);
        }

        public bool PackageExists(string installId, int packageId)
        {
            // PackageExists and PackageAvailable share an argument shape and differ only in their
            // name strings.
            return (bool) _proxy.FakeInvoke("PackageExists", installId, packageId);
        }

        public bool PackageAvailable(string installId, int packageId)
        {
            return (bool)_proxy.FakeInvoke("PackageAvailable", installId, packageId);
        }

        public void ClearPackageConfigCache(string installId)
        {
            // Sends only installId; nothing is cached in this class, so there is nothing local to
            // clear.
            _proxy.FakeInvoke("ClearPackageConfigCache", installId);
        }

        public Package.Config GetPackageConfig(string installId, int packageId)
        {
            // Package.Config is qualified, and the reference cast lets null through.
            return (Package.Config) _proxy.FakeInvoke("GetPackageConfig", installId, packageId);
        }

        public List<PackageConfigCompareModel> GetAllPackagesFromRepository(string installId)
        {
            // The result is cast to the concrete List<PackageConfigCompareModel>.
            return (List<PackageConfigCompareModel>) _proxy.FakeInvoke("GetAllPackagesFromRepository", installId);
        }

        public ReadOnlyDictionary<int, Package.Config> GetAllPackageConfigs(string installId)
        {
            // A call with only installId binds to this overload rather than the later one with
            // optional onlyLicensed, because C# prefers the candidate that needs no default
            // arguments. This overload sends a single argument.
            return (ReadOnlyDictionary<int, Package.Config>) _proxy.FakeInvoke("GetAllPackageConfigs", installId);
        }

        public bool PackagePathExists(string installId, int packageId)
        {
            // Unboxing cast to bool, as in PackageExists.
            return (bool)_proxy.FakeInvoke("PackagePathExists", installId, packageId);
        }

        public string GetPackagePath(string installId, int packageId)
        {
            return (string) _proxy.FakeInvoke("GetPackagePath", installId, packageId);
        }

        public PackageDefinition LoadPackageDefinition(string installId, int id, string folderName)
        {
            // id and folderName follow installId in parameter order.
            return (PackageDefinition) _proxy.FakeInvoke("LoadPackageDefinition", installId, id, folderName);
        }

        public DirectoryStructure GetAllPackageDataForExport(string installId, int packageId)
        {
            // The DirectoryStructure result is returned as cast, and may be null.
            return (DirectoryStructure) _proxy.FakeInvoke("GetAllPackageDataForExport", installId, packageId);
        }

        public List<int> GetTableNoFromDefDbsInPackages(string installId, int packageId)
        {
            // The table numbers come back as a List<int> cast directly from the proxy result.
            return (List<int>) _proxy.FakeInvoke("GetTableNoFromDefDbsInPackages", installId, packageId);
        }

        public void WriteDumpFiles(string installId, int packageId, SortedList<string, List<string>> dumps)
        {
            // The SortedList is passed as the same instance, so later changes by the caller are
            // visible to whatever holds it.
            _proxy.FakeInvoke("WriteDumpFiles", installId, packageId, dumps);
        }

        public void WriteDefxDefDbs(string installId, List<DefDb> defDbs, Dictionary<int, DefDb> allDefDbs)
        {
            // allDefDbs is a Dictionary<int, DefDb>, the same type as in WriteDefxDefViews.
            _proxy.FakeInvoke("WriteDefxDefDbs", installId, defDbs, allDefDbs);
        }

        public void WriteDefxDefViews(string installId, List<DefView> defViews, Dictionary<int, DefDb> allDefDbs)
        {
            // Views are paired with the DefDb dictionary, not a view dictionary, matching the
            // parameter types.
            _proxy.FakeInvoke("WriteDefxDefViews", installId, defViews, allDefDbs);
        }

        public void DeletePackageDefDbs(string installId, int packageId)
        {
            _proxy.FakeInvoke("DeletePackageDefDbs", installId, packageId);
        }

        public void DeletePackageDefViews(string installId, int packageId)
        {
            _proxy.FakeInvoke("DeletePackageDefViews", installId, packageId);
        }

        public void DeleteInsertedPackages(string installId, List<int> packages)
        {
            // The package id list is forwarded as the same List<int> instance.
            _proxy.FakeInvoke("DeleteInsertedPackages", installId, packages);
        }

        public List<PackageLangEntry> GetLangEntries(int packageId, string installId)
        {
            // packageId comes before installId, matching this method's own parameters and unlike
            // every other member taking both.
            return (List<PackageLangEntry>) _proxy.FakeInvoke("GetLangEntries", packageId, installId);
        }

        public void SaveLangEntries(string installId, int packageId, List<PackageLangEntry> langEntries)
        {
            // langEntries is passed as the same list instance after packageId.
            _proxy.FakeInvoke("SaveLangEntries", installId, packageId, langEntries);
        }

        public void SetPackageServerVersions(string installId)
        {
            _proxy.FakeInvoke("SetPackageServerVersions", installId);
        }

        public string GetLangValue(string installId, int packageId, int langId, LHLangs? lang)
        { 
            // When lang has no value it is boxed as null, so FakeInvoke receives a null argument
            // rather than a Nullable wrapper.
            return (string) _proxy.FakeInvoke("GetLangValue", installId, packageId, langId, lang);
        }

        public IReadOnlyDictionary<int, IReadOnlyDictionary<int, string>> GetLangValues(string installId, LHLangs lang)
        {
            // The nested interface type must match exactly. A Dictionary<int, Dictionary<int,
            // string>> does not satisfy it, since IReadOnlyDictionary is not covariant in its
            // value type.
            return (IReadOnlyDictionary<int, IReadOnlyDictionary<int, string>>) _proxy.FakeInvoke("GetLangValues", installId, lang);
        }

        public IReadOnlyList<int> GetAllActivePackages(string installId)
        {
            // Returns IReadOnlyList<int>, whereas GetAllActivePackagesbyOpp casts to List<int>.
            return (IReadOnlyList<int>) _proxy.FakeInvoke("GetAllActivePackages", installId);
        }

        public List<PackageDefinition> GetAllInstalledPackages(string installId)
        {
            // The installed packages come back as a List<PackageDefinition>.
            return (List<PackageDefinition>) _proxy.FakeInvoke("GetAllInstalledPackages", installId);
        }

        public PackageWebserviceConfig[] GetAllActiveWebServiceConfigs(string installId)
        {
            return (PackageWebserviceConfig[]) _proxy.FakeInvoke("GetAllActiveWebServiceConfigs", installId);
        }

        public List<int> GetAllActivePackagesbyOpp(string installId)
        {
            // Uses a name string distinct from GetAllActivePackages, and casts to the concrete
            // List<int>.
            return (List<int>) _proxy.FakeInvoke("GetAllActivePackagesbyOpp", installId);
        }

        public string ServerImportComponentImport(string installId, int packageId, IPackageDataHelper packageDataHelper)
        {
            // packageDataHelper is forwarded as an object and is not called by this class itself.
            return (string) _proxy.FakeInvoke("ServerImportComponentImport", installId, packageId, packageDataHelper);
        }

        public string ServerDashboardImport(string installId, int packageId, IPackageDataHelper packageDataHelper)
        {
            // Same argument shape as ServerImportComponentImport, with a different name string.
            return (string) _proxy.FakeInvoke("ServerDashboardImport", installId, packageId, packageDataHelper);
        }

        public Ribbon MergeRibbons(string installId, Ribbon first, Ribbon second)
        {
            // first and second are forwarded in that order; the merged Ribbon is whatever
            // FakeInvoke returns.
            return (Ribbon) _proxy.FakeInvoke("MergeRibbons", installId, first, second);
        }

        public Ribbon FilterRibbon(string installId, Ribbon ribbon, List<int> objectTableNos)
        {
            // objectTableNos is forwarded as the same list instance.
            return (Ribbon) _proxy.FakeInvoke("FilterRibbon", installId, ribbon, objectTableNos);
        }

        public void WritePartPackageRibbon(string installId, int packageId, Ribbon ribbon)
        {
            // The ribbon goes last, after packageId.
            _proxy.FakeInvoke("WritePartPackageRibbon", installId, packageId, ribbon);
        }

        public DemoDataConfig GetDemoDataConfig(string installId, int packageId)
        {
            // Reference cast, so a missing config returns null.
            return (DemoDataConfig) _proxy.FakeInvoke("GetDemoDataConfig", installId, packageId);
        }

        public void SaveDemoDataConfig(string installId, int packageId, DemoDataConfig demoConfig)
        {
            // demoConfig is passed as the same instance after packageId.
            _proxy.FakeInvoke("SaveDemoDataConfig", installId, packageId, demoConfig);
        }

        public void DeleteDemoDataConfig(string installId, int packageId)
        {
            _proxy.FakeInvoke("DeleteDemoDataConfig", installId, packageId);
        }

        public void WriteDemoDumpFiles(string installId, int packageId, SortedList<string, List<string>> dumps)
        {
            // Same argument shape as WriteDumpFiles, sent under a different name string.
            _proxy.FakeInvoke("WriteDemoDumpFiles", installId, packageId, dumps);
        }

        //***************************PackagesConfCopy&Thread***************************//
        public void CreatePackagesConfCopy(string installId)
        {
            // The three conf-copy calls each send only installId and are told apart by their name
            // strings.
            _proxy.FakeInvoke("CreatePackagesConfCopy", installId);
        }

        public void DeletePackagesConfCopy(string installId)
        {
            _proxy.FakeInvoke("DeletePackagesConfCopy", installId);
        }

        public void RevertPackagesConfFromCopy(string installId)
        {
            _proxy.FakeInvoke("RevertPackagesConfFromCopy", installId);
        }

        public void CreatePackageCopy(string installId, int packageId)
        {
            _proxy.FakeInvoke("CreatePackageCopy", installId, packageId);
        }

        public string CreateAllPackageCopy(string installId)
        {
            // Unlike CreatePackageCopy, this one returns the string from FakeInvoke.
            return (string) _proxy.FakeInvoke("CreateAllPackageCopy", installId);
        }

        public void RevertAllPackagesFromCopy(string installId)
        {
            // Sends only installId; any result is discarded.
            _proxy.FakeInvoke("RevertAllPackagesFromCopy", installId);
        }

        public LhVersion GetHighestCriticalVersion(string installId, string changeLogPath, int packageId)
        {
            // changeLogPath precedes packageId, matching the parameters.
            return (LhVersion) _proxy.FakeInvoke("GetHighestCriticalVersion", installId, changeLogPath, packageId);
        }

        public void SaveForms(string installId, List<string> selectedForms, int packageId)
        {
            // selectedForms comes before packageId, in parameter order.
            _proxy.FakeInvoke("SaveForms", installId, selectedForms, packageId);
        }

        public PackageStructure GetPackageStructure(string installId)
        {
            // The name string "GetPackageStructure" is distinct from "PackageStructure", although
            // both take installId only and cast to PackageStructure.
            return (PackageStructure) _proxy.FakeInvoke("GetPackageStructure", installId);
        }

        public bool IsPackageInStructure(string installId, int packageId)
        {
            // Unboxing cast to bool.
            return (bool) _proxy.FakeInvoke("IsPackageInStructure", installId, packageId);
        }

        public ReadOnlyDictionary<int, Package.Config> GetAllPackageConfigs(string installId, bool onlyLicensed = true)
        {
            // Sends two arguments, installId and onlyLicensed, under the same name string as the
            // one-argument overload.
            return (ReadOnlyDictionary<int, Package.Config>) _proxy.FakeInvoke("GetAllPackageConfigs", installId, onlyLicensed);
        }

        public List<int> GetAllPackages(string installId)
        {
            // GetAllPackages, GetActivePackages and GetInstalledPackages all return List<int> and
            // differ only in their name strings.
            return (List<int>) _proxy.FakeInvoke("GetAllPackages", installId);
        }

        public List<int> GetActivePackages(string installId)
        {
            return (List<int>) _proxy.FakeInvoke("GetActivePackages", installId);
        }

        public List<int> GetInstalledPackages(string installId)
        {
            return (List<int>) _proxy.FakeInvoke("GetInstalledPackages", installId);
        }
    }
}
