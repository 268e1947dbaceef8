/*
 * Declares the server operations on the packages of one installation. These cover package
 * structure, configs, definitions, language entries, ribbons, demo data, copies, web service
 * assemblies and update scripts. Almost every member takes installId as its first parameter;
 * GetLangEntries takes it second and ComparePackageVersion not at all, so each call must follow
 * its own signature. Members that write or delete mostly carry DataManagementCustomizerPermission,
 * and several read members carry the Cache attribute with CacheSecurityTokenBehavior.Ignore. The
 * two Server*Import members receive an IPackageDataHelper from the caller.
 */
#region Usings

using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.MultiLang;
using CyroTix.Package.Package;
using CyroTix.Package.Structure;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Toolkit.Server;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;

#endregion

namespace CyroTix.Package.Server {
public interface IPackageApi
{

	#region ExecuteQuery + PackageDelete + PackageStructureWrite

	/// <summary>
	/// Takes the SQL text with a RestrictionSet and two int values; the optional args dictionary
	/// defaults to null, so a call that omits it passes no named values.
	/// </summary>
	[DataManagementCustomizerPermission]
	DataSetRecordSet ExecuteQuery(string installId, string sqlStatement, RestrictionSet restrictionOptions, int ifTransDefDbObjCat, int ifTransTableNo, bool useCache, Dictionary<string, object> args = null);

	/// <summary>
	/// Takes a PackageStructure alongside the id, the same type GetPackageStructure returns, and
	/// reports the outcome as a bool.
	/// </summary>
	[DataManagementCustomizerPermission]
	bool PackageDelete(string installId, int packageId, PackageStructure packageStructure);

	/// <summary>
	/// Takes a whole PackageStructure, so a read, change and write round trip with
	/// GetPackageStructure uses one type throughout.
	/// </summary>
	[DataManagementCustomizerPermission]
	void PackageStructureWrite(string installId, PackageStructure packageStructure);

	#endregion

	#region GetPackageStructure

	/// <summary>
	/// Carries the Cache attribute set to ignore the security token, as do the other read members
	/// marked the same way below.
	/// </summary>
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	PackageStructure GetPackageStructure(string installId);

	#endregion

	#region SavePackageSvoConfiguration , DeletePackageSvoOptions , LoadImportOptions , LoadImportOptionsFromAllPackages , SaveImportOptions , PackageSvoConfigurations , PackageSvoConfiguration , PackageSvoConfigurationFromAllPackages


	/// <summary>
	/// Takes the configuration as a string configFile, the same type PackageSvoConfiguration
	/// returns for one package.
	/// </summary>
	[DataManagementCustomizerPermission]
	void SavePackageSvoConfiguration(string installId, int packageId, string configFile);

	[DataManagementCustomizerPermission]
	void DeletePackageSvoOptions(string installId, int packageId);

	/// <summary>
	/// Returns the import options of one package as a string, the form SaveImportOptions accepts in
	/// configFile.
	/// </summary>
	string LoadImportOptions(string installId, int packageId);

	/// <summary>
	/// Takes no package id and returns an array of PackageImportOptionSource instead of a single
	/// string.
	/// </summary>
	PackageImportOptionSource[] LoadImportOptionsFromAllPackages(string installId);


	[DataManagementCustomizerPermission]
	void SaveImportOptions(string installId, int packageId, string configFile);


	/// <summary>
	/// Carries both the permission attribute and the Cache attribute; displayLang defaults to null
	/// when the caller gives no language.
	/// </summary>
	[DataManagementCustomizerPermission]
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	PackageSvoConfiguration[] PackageSvoConfigurations(string installId, string displayLang = null);

	/// <summary>
	/// Returns one package's configuration as a string, whereas
	/// PackageSvoConfigurationFromAllPackages returns a read-only dictionary keyed by int.
	/// </summary>
	string PackageSvoConfiguration(string installId, int packageId);


	[Cache(CacheSecurityTokenBehavior.Ignore)]
	ReadOnlyDictionary<int, string> PackageSvoConfigurationFromAllPackages(string installId);

	#endregion

	#region PackageWrite

	/// <summary>
	/// Takes the whole Package.Config, the type GetPackageConfig returns; isNewPackage defaults to
	/// false when omitted.
	/// </summary>
	[DataManagementCustomizerPermission]
	bool PackageWrite(string installId, Package.Config config, bool isNewPackage = false);

	#endregion

	#region WriteDeltaDefDbs + WriteMoreDeltaDefDbs + WriteDeltaDefViews

	/// <summary>
	/// Takes the definitions in a Dictionary keyed by int, whereas WriteCompleteDefDbs takes a
	/// plain List of DefDb; both name the package last.
	/// </summary>
	[DataManagementCustomizerPermission]
	void WriteDeltaDefDbs(
		string installId,
		Dictionary<int, DefDb> defDbs,
		int          packageId
	);

	
	/// <summary>
	/// Has the same parameters as WriteDeltaDefDbs; the interface alone fixes no order between the
	/// two calls.
	/// </summary>
	[DataManagementCustomizerPermission]
	void WriteMoreDeltaDefDbs(
		string installId,
		Dictionary<int, DefDb> defDbs,
		int          packageId
	);

	/// <summary>
	/// Same shape as WriteDeltaDefDbs for DefView values; its last parameter is named packageIdd,
	/// which matters to callers that pass it by name.
	/// </summary>
	[DataManagementCustomizerPermission]
	void WriteDeltaDefViews(
		string installId,
		Dictionary<int, DefView> defViews,
		int          packageIdd
	);

	#endregion

	#region WriteCompleteDefDbs + WriteCompleteDefViews + ReadDeltaDefDbs
    
	[DataManagementCustomizerPermission]
	void WriteCompleteDefDbs(
		string installId,
		List<DefDb>  defDbs,
		int          packageId
	);
    
	[DataManagementCustomizerPermission]
	void WriteCompleteDefViews(
		string installId,
		List<DefView> defViews,
		int           packageId
	);
    
	/// <summary>
	/// Returns a List of DbDef, a different type from the DefDb values the write members take.
	/// </summary>
	List<DbDef> ReadDeltaDefDbs(
		string installId,
		int    packageId
	);

	#endregion

	#region WritePackageDescription + ReadPackageDescription + DeletePackageDescription

	/// <summary>
	/// Takes the description as an html string, the same type ReadPackageDescription returns for
	/// the package.
	/// </summary>
	[DataManagementCustomizerPermission]
	void WritePackageDescription(
		string installId,
		int    packageId,
		string html
	);

	string ReadPackageDescription(
		string installId,
		int    packageId
	);

	[DataManagementCustomizerPermission]
	void DeletePackageDescription(
		string installId,
		int    packageId
	);

	#endregion

	#region PackageExists + IsPackageInStructure + PackageAvailable + ClearPackageConfigCache + GetPackageConfig + GetAllPackagesFromRepository + GetAllPackageConfigs + GetAllPackages + GetActivePackages + GetInstalledPackages + GetPackagePath + LoadPackageDefinition

	bool PackageExists(string installId, int packageId);

	bool IsPackageInStructure(string installId, int packageId);

	/// <summary>
	/// Kontrolliert bei der Installation eines Updatepakets ob dieses Paket vorher
	/// verfügbar sein muss (zb. wenn Fixes oder Ergänzungen darin beinhaltet sind).
	/// </summary>
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	bool PackageAvailable(string installId, int packageId);

	/// <summary>
	/// Takes no package id, only the installation.
	/// </summary>
	void ClearPackageConfigCache(string installId);
	
	Package.Config GetPackageConfig(string installId, int packageId);

	List<PackageConfigCompareModel> GetAllPackagesFromRepository(string installId);

	/// <summary>
	/// onlyLicensed defaults to true, so a caller that wants false must pass it explicitly.
	/// </summary>
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	ReadOnlyDictionary<int, Package.Config> GetAllPackageConfigs(string installId, bool onlyLicensed = true);
	

	/// <summary>
	/// GetAllPackages, GetActivePackages and GetInstalledPackages all return package ids as a List
	/// of int and carry the same Cache attribute.
	/// </summary>
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	List<int> GetAllPackages(string installId);

	[Cache(CacheSecurityTokenBehavior.Ignore)]
	List<int> GetActivePackages(string installId);

	[Cache(CacheSecurityTokenBehavior.Ignore)]
	List<int> GetInstalledPackages(string installId);

	/// <summary>
	/// Returns the path as a string; IPackageDataHelper methods and CreateWebserviceAssemblies each
	/// take a string packagePath.
	/// </summary>
	[DataManagementCustomizerPermission]
	string GetPackagePath(string installId, int packageId);

	/// <summary>
	/// Takes the package id as id, together with a folderName.
	/// </summary>
	PackageDefinition LoadPackageDefinition(string installId, int id, string folderName);

	#endregion

	#region GetAllPackageDataForExport + GetTableNoFromDefDbsInPackages + DeleteInsertedPackages

	DirectoryStructure GetAllPackageDataForExport(string installId, int packageId);

	List<int> GetTableNoFromDefDbsInPackages(string installId, int packageId);

	/// <summary>
	/// The dumps are a SortedList keyed by string, each key holding a List of strings;
	/// WriteDemoDumpFiles takes the same shape.
	/// </summary>
	[DataManagementCustomizerPermission]
	void WriteDumpFiles(string installId, int packageId, SortedList<string, List<string>> dumps);

	/// <summary>
	/// Takes no package id; allDefDbs is optional and defaults to null, and WriteDefxDefViews takes
	/// the same DefDb dictionary alongside its views.
	/// </summary>
	[DataManagementCustomizerPermission]
	void WriteDefxDefDbs(string installId, List<DefDb> defDbs, Dictionary<int, DefDb> allDefDbs = null);

	[DataManagementCustomizerPermission]
	void WriteDefxDefViews(string installId, List<DefView> defViews, Dictionary<int, DefDb> allDefDbs = null);

	[DataManagementCustomizerPermission]
	void DeletePackageDefDbs(string installId, int packageId);

	[DataManagementCustomizerPermission]
	void DeletePackageDefViews(string installId, int packageId);

	/// <summary>
	/// Takes a List of package ids, so several packages are handled in one call.
	/// </summary>
	[DataManagementCustomizerPermission]
	void DeleteInsertedPackages(string installId, List<int> packages);

	#endregion

	#region GetLangEntries + SaveLangEntries

	/// <summary>
	/// Takes packageId before installId, the reverse of the rest of this interface, so positional
	/// calls must swap them.
	/// </summary>
	List<PackageLangEntry> GetLangEntries(int packageId, string installId);

	[DataManagementCustomizerPermission]
	void SaveLangEntries(string installId, int packageId, List<PackageLangEntry> langEntries);

	#endregion

	#region GetLangValue + GetLangValues

	/// <summary>
	/// lang is a nullable LHLangs defaulting to null, while GetLangValues defaults to
	/// LHLangs.German, so omitting the language means different things for the two.
	/// </summary>
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	string GetLangValue(string installId, int packageId, int langId, LHLangs? lang = null);
	

	/// <summary>
	/// Both levels are exposed as IReadOnlyDictionary keyed by int, so callers cannot add entries
	/// through the result.
	/// </summary>
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	IReadOnlyDictionary<int, IReadOnlyDictionary<int, string>> GetLangValues(string installId, LHLangs lang = LHLangs.German);

	#endregion

	#region  SetPackageServerVersions + GetAllActiveWebServiceConfigs

	[DataManagementCustomizerPermission]
	void SetPackageServerVersions(string installId);

	[Cache(CacheSecurityTokenBehavior.Ignore)]
	PackageWebserviceConfig[] GetAllActiveWebServiceConfigs(string installId);

	#endregion

	#region ServerImportComponentImport + ServerDashboardImport

	/// <summary>
	/// Takes an IPackageDataHelper, whose member of the same name takes a packagePath instead of an
	/// install id.
	/// </summary>
	string ServerImportComponentImport(
		string                installId,
		int                   packageId,
		IPackageDataHelper    packageDataHelper
	);

	string ServerDashboardImport(
		string                installId,
		int                   packageId,
		IPackageDataHelper    packageDataHelper
	);

	#endregion

	#region MergeRibbons + FilterRibbon + WritePartPackageRibbon


	/// <summary>
	/// Returns a Ribbon, the type FilterRibbon and WritePartPackageRibbon take, so the merged
	/// result can be passed on.
	/// </summary>
	[DataManagementCustomizerPermission]
	Ribbon MergeRibbons(
		string installId,
		Ribbon first,
		Ribbon second
	);

	/// <summary>
	/// The table numbers come as a List of int, the same type GetTableNoFromDefDbsInPackages
	/// returns.
	/// </summary>
	Ribbon FilterRibbon(
		string installId,
		Ribbon ribbon,
		List<int>  objectTableNos
	);

	[DataManagementCustomizerPermission]
	void WritePartPackageRibbon(
		string installId,
		int    packageId,
		Ribbon ribbon
	);

	#endregion

	#region GetDemoDataConfig + SaveDemoDataConfig + DeleteDemoDataConfig + WriteDemoDumpFiles

	/// <summary>
	/// Returns a DemoDataConfig, the type SaveDemoDataConfig takes, and carries the permission
	/// attribute like the save and delete members next to it.
	/// </summary>
	[DataManagementCustomizerPermission]
	DemoDataConfig GetDemoDataConfig(string installId, int packageId);
    

	[DataManagementCustomizerPermission]
	void SaveDemoDataConfig(
		string         installId,
		int            packageId,
		DemoDataConfig demoConfig
	);

	[DataManagementCustomizerPermission]
	void DeleteDemoDataConfig(string installId, int packageId);

	[DataManagementCustomizerPermission]
	void WriteDemoDumpFiles(string installId, int packageId, SortedList<string, List<string>> dumps);

	#endregion

	#region CreatePackagesConfCopy + DeletePackagesConfCopy + RevertPackagesConfFromCopy

	/// <summary>
	/// CreatePackagesConfCopy, DeletePackagesConfCopy and RevertPackagesConfFromCopy take only
	/// installId; the interface fixes no call order among them.
	/// </summary>
	[DataManagementCustomizerPermission]
	void CreatePackagesConfCopy(string installId);

	/// <summary>
	/// Takes the package id last, after the list of selected form names.
	/// </summary>
	[DataManagementCustomizerPermission]
	void SaveForms(string installId, List<string> selectedForms, int packageId);

	[DataManagementCustomizerPermission]
	void DeletePackagesConfCopy(string installId);

	[DataManagementCustomizerPermission]
	void RevertPackagesConfFromCopy(string installId);
    
	#endregion

	#region CreatePackageCopy + CreateAllPackageCopy + RevertAllPackagesFromCopy + DeleteAllPackagesCopy + DeletePackageCopy + RevertPackageFromCopy

	[DataManagementCustomizerPermission]
	void CreatePackageCopy(string installId, int packageId);

	/// <summary>
	/// Unlike CreatePackageCopy, which returns nothing, this returns a string.
	/// </summary>
	[DataManagementCustomizerPermission]
	string CreateAllPackageCopy(string installId);

	[DataManagementCustomizerPermission]
	void RevertAllPackagesFromCopy(string installId);

	[DataManagementCustomizerPermission]
	void DeleteAllPackagesCopy(string installId);

	[DataManagementCustomizerPermission]
	void DeletePackageCopy(string installId, int packageId);
    
	[DataManagementCustomizerPermission]
	void RevertPackageFromCopy(string installId, int packageId);

	/// <summary>
	/// Takes the source packageId and a newpackageId; RevertPackageFromAnotherPackageCopy takes the
	/// new id, while DeletePackageFromAnotherPackageCopy takes packageId.
	/// </summary>
	[DataManagementCustomizerPermission]
	void CreatePackageFromAnotherPackage(string installId, int packageId, int newpackageId);

	[DataManagementCustomizerPermission]
	void DeletePackageFromAnotherPackageCopy(string installId, int packageId);
    
	[DataManagementCustomizerPermission]
	void RevertPackageFromAnotherPackageCopy(string installId, int newpackageId);

	/// <summary>
	/// Takes oldId and newId in that order, both as int.
	/// </summary>
	[DataManagementCustomizerPermission]
	void CopyAndReplacePackageProcessFolder(string installId, int oldId, int newId);

	#endregion

	#region MakeFullPackageDependencyCollection

	/// <summary>
	/// Loads all packages from the webpackage collection (also the non installed ones) verifies all
	/// dependencies and builds finally the ordered collection.
	/// </summary>
	[Cache(CacheSecurityTokenBehavior.Ignore)]
	IReadOnlyList<PackageDependency> MakeFullPackageDependencyCollection(string installId, bool thowException = false);

	#endregion

	#region CanExecute + UpdateWsdlFiles + UploadWsdl + CreateWebserviceAssemblies + GetWebserviceAssemblyBytes

	/// <summary>
	/// Takes the current rule and the rule to call as strings and answers with a bool.
	/// </summary>
	bool CanExecute(string installId, string currentRule, string ruleToCall);

	/// <summary>
	/// Takes a List of WebServiceConfig and returns one of the same type.
	/// </summary>
	List<WebServiceConfig> UpdateWsdlFiles(string installId, int packageId, List<WebServiceConfig> wsUris);

	/// <summary>
	/// Takes the WSDL as raw bytes plus a WebServiceImportType, whose two values carry the names of
	/// the two import interfaces; each of those has an UploadWsdl without the type.
	/// </summary>
	WebServiceConfig UploadWsdl(string installId, int packageId, WebService.WebServiceImportType importType, byte[] wsdl);
	
	/// <summary>
	/// Takes the package path and a list of WebServiceConfig, the type UpdateWsdlFiles returns as a
	/// list and UploadWsdl returns singly.
	/// </summary>
	[DataManagementCustomizerPermission]
	void CreateWebserviceAssemblies(string installId, int packageId, string packagePath, List<WebServiceConfig> webServiceConfigs);

	/// <summary>
	/// Has the same parameters as IWebserviceImport.GetAssemblyBytes and returns the assembly as a
	/// byte array.
	/// </summary>
	byte[] GetWebserviceAssemblyBytes(string installId, int packageId, WebService.WebServiceImportType importType, string wsdlName, string nsPrefix);

	#endregion

	#region DeleteLangEntries + DeleteImportComponents + SaveImportComponents

	[DataManagementCustomizerPermission]
	void DeleteLangEntries(string installId, int packageId);

	[DataManagementCustomizerPermission]
	void DeleteImportComponents(string installId, int packageId);

	[DataManagementCustomizerPermission]
	void SaveImportComponents(string installId, int packageId, string content);

	#endregion

	#region DeleteSelectionComponents + SaveSelectionComponents + SaveSelectionResources

	[DataManagementCustomizerPermission]
	void DeleteSelectionComponents(string installId, int packageId);

	/// <summary>
	/// Takes the content as text, while SaveSelectionResources takes it as bytes; both name the
	/// file.
	/// </summary>
	[DataManagementCustomizerPermission]
	void SaveSelectionComponents(string installId, int packageId, string fileName, string content);

	[DataManagementCustomizerPermission]
	void SaveSelectionResources(string installId, int packageId, string fileName, byte[] content);

	#endregion

	#region WritePackageChangeLog + GetHighestCriticalVersion + CheckUpdatePackage

	/// <summary>
	/// criticalChange defaults to false; the version goes in as a string, while
	/// GetHighestCriticalVersion returns an LhVersion.
	/// </summary>
	[DataManagementCustomizerPermission]
	void WritePackageChangeLog(string installId, int packageId, string changeLogMessage, string packageVersion, bool criticalChange = false);

	[DataManagementCustomizerPermission]
	LhVersion GetHighestCriticalVersion(string installId, string changeLogPath, int packageId);

	/// <summary>
	/// Returns an UpdatePackageData, the type DeletePackageUserFiles takes.
	/// </summary>
	UpdatePackageData CheckUpdatePackage(string installId, int updatePackage);

	#endregion

	#region HasSystemPackagesUserChanges + DeletePackageUserFiles

	bool HasSystemPackagesUserChanges(string installId);

	string DeletePackageUserFiles(string installId, UpdatePackageData packageDataInfo);

	#endregion

	#region  ListImagesInSubdirAllPackages + ListRessourcesInSubdirAllPackages + ListWebFilesInSubdirAllPackages

	string[] ListImagesInSubdirAllPackages(string installId);

	string[] ListRessourcesInSubdirAllPackages(string installId);

	string[] ListWebFilesInSubdirAllPackages(string installId);

	#endregion

	#region ComparePackageVersion

	/// <summary>
	/// Takes no installId, only two version strings, and returns a bool.
	/// </summary>
	bool ComparePackageVersion(string version, string realVersion);

	#endregion

	#region CheckDefDb + MarkAllUpdateScriptsAsDone + MarkScriptAsExecuted

	string CheckDefDb(string installId);

	/// <summary>
	/// Markiert alle Skripte als ausgeführt.
	/// </summary>
	/// <param name="onlySystemScripts">True: Es werden nur jene Scripts als ausgeführt markiert wo nicht der Benutzer Änderungen vorgenommen hat.</param>
	void MarkAllUpdateScriptsAsDone(string installId, bool onlySystemScripts = true);

	/// <summary>
	/// Marks a single script, named by its path.
	/// </summary>
	void MarkScriptAsExecuted(string installId, string scriptPath);

	#endregion
}
}
