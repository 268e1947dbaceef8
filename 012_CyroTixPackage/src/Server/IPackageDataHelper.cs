/*
 * Declares the imports that run from a package folder: dumps, demo dumps, import components,
 * selections and dashboards. Each takes a packagePath and returns a string. Every member carries
 * DataManagamentAdministratorPermission, and isUpdate defaults to false in each.
 */
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Attributes.Permissions;

namespace CyroTix.Package.Server {
public interface IPackageDataHelper
{
	[DataManagamentAdministratorPermission]
	string ServerDumpImport(string packagePath, int packageId, bool isUpdate = false, List<string> addedDefDbs = null);


	[DataManagamentAdministratorPermission]
	string ServerDemoDumpImport(
		string packagePath,
		int    packageId,
		bool   isUpdate = false
	);

	[DataManagamentAdministratorPermission]
	string ServerImportComponentImport(
		string packagePath,
		bool   isUpdate = false
	);

	[DataManagamentAdministratorPermission]
	string ServerSelectionImport(
		string packagePath,
		bool   isUpdate = false
	);

	[DataManagamentAdministratorPermission]
	string ServerDashboardImport(
		string packagePath,
		bool   isUpdate = false
	);
}
}
