/*
 * Declares the server's fixed table of remotely callable APIs as a static array of RemoteApi
 * entries. Each entry pairs an assembly-qualified interface name with the method names listed for
 * it. The array is built once in a static initializer and returned unchanged through the Apis
 * override of StaticRemoteTable. The class holds no other state and has no methods of its own, so
 * any matching or checking against these entries happens wherever Apis is read. Adding or removing
 * a callable method means editing the string list under the right interface entry, because nothing
 * here reads names from the interfaces themselves.
 */
namespace CyroTix.Server.CoreApi.Lib.Network
{
    using Server.Network.Lib.RemoteTable;

    /// <summary>
    /// The class is sealed, so no subclass can replace Apis or add entries by overriding it. Any
    /// change to the table must be made in ServerApis below. The interface is reached through the
    /// type RemoteTable, which sits inside the namespace of the same name. That is why it is
    /// written with its full path even though that namespace is imported above.
    /// </summary>
    public sealed class ServerRemoteCallTable : StaticRemoteTable, Server.Network.Lib.RemoteTable.RemoteTable.IServerRemoteCallTable
    {
        /// <summary>
        /// Every read returns the same static array instance. No copy is made, and the array is not
        /// rebuilt between calls. Code that holds the returned reference therefore sees exactly the
        /// entries in ServerApis, in the order they are written. Because this is an
        /// expression-bodied getter over a static readonly field, ServerApis is fully initialized
        /// before Apis can return it.
        /// </summary>
        public override RemoteApi[] Apis => ServerApis;

        #region "Remote Table"

        /// <summary>
        /// Built once by the static initializer, before the class first uses it, and never
        /// reassigned afterwards. Each TypeName has the form "Namespace.Interface, assembly": the
        /// part before the comma is the full type name and the part after it is the assembly's
        /// simple name. For example, "CyroTix.Server.CoreApi.Lib.ISessionApi,
        /// cyrotix.server.coreapi.lib" names ISessionApi in the cyrotix.server.coreapi.lib
        /// assembly. Keep every string exactly as written, including its case, such as the
        /// lower-case namespace in the final entry. Calls hold bare method names without parameter
        /// lists, so one entry covers every overload of that name. The same name can appear under
        /// several interfaces, for example CreateTransaction under both IDbBuilderApi and
        /// ITransactionApi; each entry applies only to its own interface. Some lists contain the
        /// same name twice, and this table stores them as written without removing repeats.
        /// </summary>
        private static readonly RemoteApi[] ServerApis = new[]
        {
            new RemoteApi
            {
                // Entries are not grouped by assembly or sorted by name. For example, entries for
                // cyrotix.server.dblayer.api.lib appear here at the start and again at several
                // later points. The array keeps the written order, so a new entry can go anywhere
                // in the list. To extend an interface that is already listed, add the name to that
                // interface's existing Calls list rather than adding a second entry with the same
                // TypeName.
                TypeName = "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IUiConfigApi, cyrotix.server.dblayer.api.lib",
                Calls = new[]
                {
                    "ConfigurationSave",
                    "ConfigurationDelete",
                    "DeleteCurrentUserSettings",
                    "ConfigurationLoad",
                    "ConfigurationExist",
                    "ConfigurationLoadForAllUsers",
                    "ConfigurationSaveForAllUser",
                    "GetRoleLayouts",
                    "GetCardWideLayouts",
                    "CardLayoutExist",
                    "SaveCardLayout",
                    "LoadCardLayout",
                    "DeleteCardLayout",
                    "GetAllCardConfigurations"
                }
            },
            new RemoteApi
            {
                TypeName = "ZalroNor.ServerAPI.Debugger.IDebuggerCommunicationApi, cyrotix.appstack.lib",
                Calls = new[]
                {
                    "BreakpointReached",
                    "SendDebugMessage",
                    "SendExceptionWarning",
                    "SendForceStopDebugModus",
                    "RequestFullDebugStatusSet",
                    "RequestThreadDebuggerCollection",
                    "OpenRuleInEditor",
                    "KillDebugger",
                    "KillAllDebuggers",
                    "RequestDirectDebugModusStatusFromServer",
                    "RegisterNewDebugger",
                    "UnregisterDebugger",
                    "RequestDebuggerIds",
                    "GetCurrentClaimedUsers",
                    "ReleaseClaim",
                    "ClaimUserforDebugging"
                }
            },
            new RemoteApi
            {
                TypeName = "ZalroNor.ServerAPI.DynamicResolver.IDynamicResolverApi, cyrotix.appstack.lib",
                Calls = new[]
                {
                    "GetLastChange",
                    "LoadDll"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Process.Lib.Server.ISvoCacheApi, cyrotix.process.lib",
                Calls = new[]
                {
                    "ClearCache"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Dashboard.Lib.Recorder.IRecorderServerApi, cyrotix.dashboard.lib",
                Calls = new[]
                {
                    "ChangeKpiState",
                    "TestKpi",
                    "ReloadKpi",
                    "GetErrors",
                    "GetNextExecutionTime",
                    "GetNextExecutionTimes",
                    "GetValues",
                    "GetRowNames",
                    "GetColumnNames",
                    "GetKpiList",
                    "GetServerSeriesSettings",
                    "SetServerSeriesSettings",
                    "GetSelectionName",
                    "DeleteAllKpiResults"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Dashboard.Lib.Viewer.IViewerServerApi, cyrotix.dashboard.lib",
                Calls = new[]
                {
                    "WhoLocksDashboard",
                    "GotDashboardLock",
                    "LockDashboard",
                    "UnlockDashboard",
                    "InternalExecuteNonQuery",
                    "InternalExecuteQuery",
                    "SetServerAlarmSettings",
                    "ExecuteFilteredSelection",
                    "CreateDrilledSelection",
                    "GetSelectionFields",
                    "InternalFileWriteAllText",
                    "SaveAvailabilities",
                    "GetDashboardsForLocation",
                    "SaveCanvasSettings",
                    "RemoveCanvasSettingsByGuid",
                    "GetValuesFromDatabase",
                    "GetFilteredSelectionData"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Dashboard.Lib.Viewer.API.IAlarmServerApi, cyrotix.dashboard.lib",
                Calls = new[]
                {
                    "AlarmsChanged",
                    "CreateAlarmList",
                    "HasAlarmsToCheck",
                    "CheckAlarms",
                    "CheckSelectionAlarms"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.DataManagement.Lib.Api.IDbBuilderApi, cyrotix.datamanagement.lib",
                Calls = new[]
                {
                    "DeleteDb",
                    "RenameDb",
                    "CreateTransaction",
                    "ExecuteSqlInClientTransaction",
                    "ExecuteSqlInClientTransactionWithArguments",
                    "RollbackClientTransaction",
                    "CommitClientTransaction",
                    "ExecuteSql",
                    "ExecuteAdminSql",
                    "ExecuteSqlWithReturn",
                    "ExecuteStatementWithReturn",
                    "ExecuteSqlWithReturnReaderRecordSetWrapper",
                    "GetAllTables",
                    "CheckServerVersion",
                    "ClearConnectionPool",
                    "CheckAndDoDbChanges",
                    "ClearDatabaseStructureCache",
                    "IsChangeValid",
                    "FillLangColumns",
                    "HasChanges",
                    "ImportChangedOrAddedDefs"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.DataManagement.Lib.Api.IDataManagementApi, cyrotix.datamanagement.lib",
                Calls = new[]
                {
                    "SwitchInstallId",
                    "RemoveAllNonUserData",
                    "SavePackage",
                    "SavePackageSubFolder",
                    "GetDef",
                    "GetDbDef",
                    "BackupDataBase",
                    "GetDataBaseSize",
                    "GetDataBaseLastBackupDate",
                    "GetDataBaseLastBackupDuration",
                    "GetDataBaseRecoveryModel",
                    "RestoreDataBase",
                    "GetDataWorldSize",
                    "BackupDataWorld",
                    "RestoreDataWorld",
                    "RemoveDataWorld",
                    "CreateDefDbWorld",
                    "SaveDefDb",
                    "SaveOneDefDb",
                    "ChangeDmsLinkView",
                    "OverrideDesignerTemplates",
                    "OverrideDefDbs",
                    "CheckAndOverrideDefViews",
                    "UpgradePackagesConf",
                    "MergeLicense",
                    "SaveLicense",
                    "UpgradePackage",
                    "StartFileStreaming",
                    "SendStreamFile",
                    "GetStreamFile",
                    "ExtractAndRemoveZipFile",
                    "CheckTransaction",
                    "CopyTransactionFiles",
                    "GetTransactionGuid",
                    "GetTransactionNumber",
                    "MakeTransactionDataWorld",
                    "UpgradePackageRepository",
                    "SetInstallIdLanguages",
                    "GetServerDefDbs",
                    "GetServerDefViews",
                    "WriteDefDbFiles",
                    "WriteDefViewFiles",
                    "GetPackageDumpFolder",
                    "GetPackageDemoDumpFolder",
                    "GetPackageDashboardFolder",
                    "AuthenticateCustomizer",
                    "AuthenticateServerAdministrator",
                    "GetDmLoggedInUsers",
                    "KillDmUser",
                    "KillAllDmUser",
                    "MakeSelectiveTransaction",
                    "ExtractDataZip",
                    "GetExtractionPath",
                    "CleanExtract",
                    "NeedsPackageUpdate",
                    "GetServerLocation",
                    "AddZipFileInfo",
                    "GetZipFileInfo",
                    "CheckInstallId",
                    "BackupDms",
                    "LogOffAllUsers",
                    "LogOffUser",
                    "GetVersionControlDocPath",
                    "GetDmsSize",
                    "DmsInDataPath",
                    "RestoreDms",
                    "RemoveDmSecurityToken",
                    "ChangeDataBaseOwner",
                    "RunTaskOnServer",
                    "SaveDatamanagementLog",
                    "GetDatamanagementLog",
                    "InsertSamlFolder",
                    "RemoveAllNonUserRessources",
                    "GetActiveSessionInfo",
                    "ResetFileCache",
                    "SetDialogReturn"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Db.Connectionlib.RecordSet.Reader.Server.IReaderRecordSetApi, cyrotix.db.connection.lib",
                Calls = new[]
                {
                    "InternalCreateReaderRecordSet",
                    "GetReaderRecordSetInnerTable",
                    "GetReaderRecordSetCommandText",
                    "DisposeReaderRecordSet",
                    "Read",
                    "ReQuery"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Db.Connectionlib.Transaction.Server.ITransactionApi, cyrotix.db.connection.lib",
                Calls = new[]
                {
                    "CreateTransaction",
                    "RollbackClientTransaction",
                    "CommitClientTransaction"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IDefReaderApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "ReadDefDbs",
                    "ReadDefViews",
                    "ReadViewRibbon",
                    "ReadDefGuid",
                    "DeleteDefGuid",
                    "WriteDefGuid",
                    "DeleteDefGuids",
                    "ReadViewRibbonFiltered"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IFileOperationApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "FileExists",
                    "FileReadAllLines",
                    "DirectoryExists",
                    "GetFiles",
                    "GetDirectories",
                    "FileReadAllBytes",
                    "FileWriteAllText",
                    "CopyFile",
                    "FileReplace",
                    "FileMoveTo",
                    "CreateDirectory",
                    "DeleteDirectory",
                    "DeleteFile",
                    "CopyLocalFileToServer",
                    "FileWriteAllBytes",
                    "GetTempFolder",
                    "DirectoryCopy",
                    "DirectoryMove",
                    "CollectServerLogs"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Designer.Lib.Server.ISessionDefReadWrite, cyrotix.designer.lib",
                Calls = new[]
                {
                    "GetDesignerInfo",
                    "GetDefDb",
                    "SetDefDb",
                    "RemoveDefDb",
                    "GetDefView",
                    "SetDefView",
                    "RemoveDefView",
                    "CreateViewWorld",
                    "DuplicateViewWorld",
                    "RemoveViewWorld",
                    "GetRibbon",
                    "GetRibbons",
                    "SetRibbon",
                    "CreateDesignerSession",
                    "ApplyDesignerSession",
                    "AssertDefxNotLocked",
                    "LockDefDb",
                    "LockDefView",
                    "LockRibbon",
                    "SaveRibbon",
                    "LastRibbonChangeByMe",
                    "LastDefViewChangeByMe",
                    "SetTableFlags",
                    "GetTransDbInfosLinkingToUTrans",
                    "RemoveLock",
                    "LastDefDbChangeByMe",
                    "SaveDesignerSession",
                    "RevertDesignerSession",
                    "DeleteDesignerSession",
                    "GetViewPath",
                    "GetDbPath",
                    "GetSessionPath",
                    "ExportDesignerSession",
                    "ImportDesignerSession",
                    "FindParentTables",
                    "ClearServerCaches",
                    "GetDefViews",
                    "PreviewDesignerSession",
                    "BlockColumn",
                    "IsBlockedColumn",
                    "SaveViewFile",
                    "MakeDefxBackup",
                    "FileWriteAllText",
                    "GetDependencies",
                    "ClearDesignerInfo"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Dms.Lib.Api.IDmsVersionControlApi, cyrotix.dms.lib",
                Calls = new[]
                {
                    "DeleteLink",
                    "CreateHistoryEntry",
                    "DeleteAssociatedDocument",
                    "CreateDocumentObjectWithTrans",
                    "GetLastRevision",
                    "BuildDocumentLinkList",
                    "GetDocumentByFileName",
                    "BuildRevisions",
                    "BuildDocumentListByHash",
                    "DeleteHistoryAndLinks",
                    "GetLastCheckoutUser",
                    "GetLastVersionControlState",
                    "BuildLink",
                    "DocumentLinksExist",
                    "BuildDocumentList",
                    "GetDocument",
                    "GetCategoryReader",
                    "CreateDocument",
                    "CreateLink",
                    "Checkout",
                    "Commit",
                    "GetRequestedFileChunk",
                    "View",
                    "LastVersion",
                    "CompareHashes",
                    "Revert",
                    "RevertToRevision",
                    "Publish",
                    "LastActionPath",
                    "ChangeVersionNumber",
                    "GetUrlInDocument",
                    "Put",
                    "Get",
                    "CheckDirectorySize",
                    "DeleteDocumentFolder"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Import.Common.Api.Components.IImportComponentsApi, cyrotix.import.common",
                Calls = new[]
                {
                    "DeleteImportSchema",
                    "DeleteImportSourceSetting",
                    "DeleteImportOption",
                    "UserCanDeleteCheck",
                    "UserCanChangeIsStandardComponent",
                    "UserCanUpdateCheck",
                    "GetImportSchemaDatas",
                    "FillSchemaData",
                    "SaveImportSchemaData",
                    "GetImportSourceSettingDatas",
                    "SaveImportSourceSettingData",
                    "FillImportSourceSettingData",
                    "GetImportOptionDatas",
                    "FillImportOptionData",
                    "FillImportSchemaData",
                    "FillImportSettingData",
                    "SaveImportOptionData",
                    "AttachOptionsToPackage",
                    "AttachSourceSettingToPackage",
                    "AttachSchemaToPackage"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Import.Common.Api.IImportApi, cyrotix.import.common",
                Calls = new[]
                {
                    "SetImportSettingContext",
                    "End",
                    "ExecutePreImportServerRule",
                    "ExecutePostImportServerRule",
                    "ExecuteCsvInterfaceServerRule",
                    "PrepareStateTable",
                    "ImportRecord",
                    "PrepareStateTable2",
                    "ImportOptionsConfig",
                    "ImportOptionsCombined",
                    "ClearImportCache",
                    "PackageStructureWrapper",
                    "CopyDmsData",
                    "DeleteDmsData",
                    "GetTempImportFolder",
                    "GetImportSettingContext",
                    "ImportLh",
                    "ImportCsv",
                    "GetNumberOfImportRecords",
                    "SetNumberOfImportRecords",
                    "GetImportOverviewText",
                    "GetImportErrorMessages",
                    "ReleaseImportSettingsContext",
                    "CallPostImportRules",
                    "GetImportSourceLogMessages",
                    "SetCancelImportFlag"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Package.Server.IPackageApi, cyrotix.package.lib",
                Calls = new[]
                {
                    "ExecuteQuery",
                    "CanExecute",
                    "GetAllActiveWebServiceConfigs",
                    "RevertPackageFromAnotherPackageCopy",
                    "CopyAndReplacePackageProcessFolder",
                    "PackageDelete",
                    "PackageStructureWrite",
                    "PackageSvoConfiguration",
                    "SavePackageSvoConfiguration",
                    "DeletePackageSvoOptions",
                    "PackageSvoConfigurationFromAllPackages",
                    "LoadImportOptions",
                    "LoadImportOptionsFromAllPackages",
                    "SaveImportOptions",
                    "PackageSvoConfigurations",
                    "PackageWrite",
                    "WriteDeltaDefDbs",
                    "WriteMoreDeltaDefDbs",
                    "WriteDeltaDefViews",
                    "WriteCompleteDefDbs",
                    "WriteCompleteDefViews",
                    "ReadDeltaDefDbs",
                    "WritePackageDescription",
                    "ReadPackageDescription",
                    "DeletePackageDescription",
                    "PackageExists",
                    "GetPackageConfig",
                    "GetAllPackageConfigs",
                    "LoadPackageDefinition",
                    "GetAllPackageDataForExport",
                    "GetTableNoFromDefDbsInPackages",
                    "WriteDumpFiles",
                    "WriteDefxDefDbs",
                    "WriteDefxDefViews",
                    "DeletePackageDefDbs",
                    "DeletePackageDefViews",
                    "DeleteInsertedPackages",
                    "GetLangEntries",
                    "SaveLangEntries",
                    "GetLangValue",
                    "GetLangValues",
                    "SetPackageServerVersions",
                    "ServerImportComponentImport",
                    "ServerDashboardImport",
                    "MergeRibbons",
                    "FilterRibbon",
                    "WritePartPackageRibbon",
                    "GetDemoDataConfig",
                    "SaveDemoDataConfig",
                    "DeleteDemoDataConfig",
                    "WriteDemoDumpFiles",
                    "CreatePackagesConfCopy",
                    "DeletePackagesConfCopy",
                    "RevertPackagesConfFromCopy",
                    "CreatePackageCopy",
                    "DeletePackageCopy",
                    "RevertPackageFromCopy",
                    "CreatePackageFromAnotherPackage",
                    "DeletePackageFromAnotherPackageCopy",
                    "MakeFullPackageDependencyCollection",
                    "UpdateWsdlFiles",
                    "UploadWsdl",
                    "CreateWebserviceAssemblies",
                    "GetWebserviceAssemblyBytes",
                    "DeleteLangEntries",
                    "DeleteImportComponents",
                    "SaveImportComponents",
                    "DeleteSelectionComponents",
                    "SaveSelectionComponents",
                    "SaveSelectionResources",
                    "WritePackageChangeLog",
                    "CheckUpdatePackage",
                    "DeletePackageUserFiles",
                    "ListImagesInSubdirAllPackages",
                    "ListRessourcesInSubdirAllPackages",
                    "ListWebFilesInSubdirAllPackages",
                    "CreateAllPackageCopy",
                    "RevertAllPackagesFromCopy",
                    "DeleteAllPackagesCopy",
                    "HasSystemPackagesUserChanges",
                    "ComparePackageVersion",
                    "ClearPackageConfigCache",
                    "CheckDefDb",
                    "GetAllPackagesFromRepository",
                    "MarkAllUpdateScriptsAsDone",
                    "MarkScriptAsExecuted",
                    "GetPackagePath",
                    "PackageAvailable",
                    "GetHighestCriticalVersion",
                    "SaveForms",
                    "GetPackageStructure",
                    "IsPackageInStructure",
                    "GetAllPackageConfigs",
                    "GetAllPackages",
                    "GetActivePackages",
                    "GetInstalledPackages"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Package.Server.IPackageDataHelper, cyrotix.package.lib",
                Calls = new[]
                {
                    "ServerDumpImport",
                    "ServerDemoDumpImport",
                    "ServerImportComponentImport",
                    "ServerSelectionImport",
                    "ServerDashboardImport"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Package.Server.IProcessLogApi, cyrotix.package.lib",
                Calls = new[]
                {
                    "GetLogItems",
                    "AddLogItem",
                    "RemoveLogItem",
                    "RemoveLogItems",
                    "RemoveLogItemsForPath",
                    "ReplaceLogItem",
                    "LogItemsExists",
                    "CheckLogItem",
                    "CheckCriticalLogItem",
                    "ResetLogItems"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Process.Lib.Brick.IBrickDefinitionFactoryApi, cyrotix.process.lib",
                Calls = new[]
                {
                    "EmptyCache"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Process.Lib.Server.IProcessApi, cyrotix.process.lib",
                Calls = new[]
                {
                    "AcquireCustomizerLock",
                    "ReleaseCustomizerLock",
                    "LoadScriptRoot",
                    "LoadScriptContent",
                    "LoadScriptRootOptimized",
                    "ScriptExists",
                    "FilterScriptList",
                    "SaveFunction",
                    "FillScript",
                    "GetScriptProperties",
                    "RevertFunction",
                    "ScriptList",
                    "ListScriptsInSubdirAllPackages",
                    "DeleteScript",
                    "MoveScript",
                    "DeleteScriptFolder",
                    "CopyScriptFolder",
                    "SaveScriptFolder",
                    "CompileUsageCollection",
                    "LoadCompleteScriptList",
                    "LoadCompleteScriptTree",
                    "LoadSpecificScriptFolder",
                    "LoadScriptFolderFromAllPackages",
                    "LoadSpecificScriptTree",
                    "LoadLibDefinitions",
                    "LoadAllExternalAssemblyDefinitions",
                    "LoadLibDefinitionsFromDirectory",
                    "AutocorrectAllRulesAndFolders",
                    "FindAndCorrectAllOrphanedUserScripts",
                    "RewriteAllXmlToScript",
                    "RetrieveLogMessage",
                    "ValidateQuerySql",
                    "ValidateNonQuerySql",
                    "MarkTestExecution",
                    "RemoveTestExecutionMark",
                    "GetCompareUnitTestList",
                    "GetUnitTestList",
                    "FindRules",
                    "MultiFindRules",
                    "RenameScript",
                    "InternalExecuteRuleServerSide",
                    "ExecuteServerUnitTest",
                    "InitWebCsrfToken",
                    "CheckWebCsrfToken",
                    "RefreshWebCsrfToken",
                    "RemoveWebCsrfToken",
                    "InternalReleaseAllCustomizerLock",
                    "LoadScripts",
                    "ScriptsHash",
                    "GetCompactOverviewMenu",
                    "GetCompactPageMenu",
                    "InternalLoadLibDefinitions"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IReauthApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "GetReauthEntries",
                    "RemoveReauthSession",
                    "RemoveAllSessions",
                    "CreateReauthenticationTicket",
                    "AuthenticateWithReauthenticationTicket"
                }
            },
            new RemoteApi
            {
                TypeName = "ZalneVio.Common.RightContext.IRightsApiExtended, cyrotix.rights.lib",
                Calls = new[]
                {
                    "GetRestrictionOptionsWithClientGroup",
                    "GetUsersWithGlobalRight",
                    "GetAllClientGroupsOfUser",
                    "GetFieldRightsOfRole",
                    "CreateSession",
                    "CloseSession",
                    "CheckTableRights",
                    "CheckGlobalRights",
                    "AddRoleToUser",
                    "RemoveRoleFromUser",
                    "GetRestrictionManagerOfUser",
                    "GetRestrictionManagerOfRole",
                    "GetRestrictionOptions",
                    "GetAllMandatorRestrictionOption",
                    "GetRoleListOfUser",
                    "UserHasRole",
                    "GetRemainingRoleListOfUser",
                    "GetMandatorListOfUser",
                    "GetMandatorListOfUserSso",
                    "IsMandatorAllowedForUser",
                    "GetAllMandators",
                    "CheckMandatorMapping",
                    "GetAllUsers",
                    "GetUserFromGuid",
                    "GetAllRoles",
                    "DeleteUser",
                    "RunAfterDeleteUser",
                    "DeleteRole",
                    "UserExist",
                    "LoginExist",
                    "AddNewUser",
                    "RoleExist",
                    "AddNewRole",
                    "PersistMandatorMapping",
                    "ResetPassword",
                    "RenameRole",
                    "AddExistingSubRoleToRole",
                    "CopyUser",
                    "CopyRole",
                    "PersistRoleRestriction",
                    "DeleteObsoleteRestrictions",
                    "RemoveSubRoleFromRole",
                    "GetTableRightsOfRole",
                    "GetGlobalRightsOfRole",
                    "SaveGlobalTableFieldRights",
                    "GetRemainingRoleList",
                    "ChangePassword",
                    "UpdatePersonalFunctionGroup",
                    "GetUserGuid",
                    "GetRoleFromGuid",
                    "SetRoleIcon",
                    "AddPersonalFunctionGroup",
                    "RenameDomainUser",
                    "GetUserListOfRole",
                    "AddStandardRole",
                    "AddNewPersonnelFunctionGroup",
                    "SaveRoleStartDate",
                    "SaveRoleEndDate",
                    "GetStandardRoleGuid",
                    "AddGlobalRightsToRole",
                    "AddTableRightsToRole",
                    "ClearPools",
                    "GetUserRestrictionOptions",
                    "WriteChangeLog",
                    "GetCurrentUserRecord",
                    "SaveRolePasswordPolicy",
                    "GetAllRightsOfUser",
                    "GetRoleNameById",
                    "GetAvailableRoleIds",
                    "LoadAvailabilities",
                    "GetRemainingRoleListOfUserInCurrentClient",
                    "GetClientToken",
                    "CheckFieldRights",
                    "GetClientContextListOfUser",
                    "DeleteRestrictionFromRole"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Sap.Server.ISapApi, cyrotix.extinterface.lib",
                Calls = new[]
                {
                    "InternalRetrieveDocument",
                    "InternalCallSap",
                    "InternalGetSapIds",
                    "InternalGetSapIdsByInstallId",
                    "InternalGetSapId",
                    "InternalPingSap",
                    "GetSapIdOwner",
                    "ActivateSapIdDM",
                    "DeactivateSapIdDM",
                    "GetSapIdsByInstallIdDM",
                    "InsertSapIdDM",
                    "RemoveSapIdDM"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Print.Common.IPrintApi, cyrotix.print.common",
                Calls = new[]
                {
                    "SendMailWithPdf",
                    "PrintTemplateExists",
                    "PrintTemplateWrite",
                    "PrintTemplateRead",
                    "PrintTemplateCopy",
                    "PrintTemplateDelete",
                    "CreateListProject",
                    "CreateTemplateProject",
                    "CreateStandardTemplates",
                    "CreateLabelProject",
                    "GetPrintFiles",
                    "UpdateSelectionsSettings",
                    "PrintTemplateIsUsed",
                    "GetImagesToSync",
                    "GetTemplatesToSync",
                    "SearchByName",
                    "IsLastStandardPrintTemplate",
                    "LoadPrintSettings",
                    "SavePrintSettings",
                    "DeletePrintSettings",
                    "GetMpInstructions"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Selection.Common.Server.ISelectionApi, cyrotix.selection.common",
                Calls = new[]
                {
                    "GetColors",
                    "DeleteSelection",
                    "DeleteFieldset",
                    "DeleteFilterset",
                    "GetFiltersetName",
                    "DeleteOutputset",
                    "DeleteCombiSelection",
                    "DeleteExportSetting",
                    "UserCanDeleteCheck",
                    "UserCanChangeIsStandardComponent",
                    "UserCanUpdateCheck",
                    "GetOutputTypesList",
                    "ReadPredsuccessors",
                    "ReadUTransLinkInfos",
                    "ReadRecordSet",
                    "ExecuteById",
                    "ExecuteByName",
                    "ExecuteByData",
                    "GetSelectionRecordCountFromSelection",
                    "GetSelectionRecordCount",
                    "GetExecutionResult",
                    "WorkStateTableExport",
                    "ExecuteExportServerPreRules",
                    "ExecuteExportServerPostRules",
                    "RunExportDoWorkForUiOnServer",
                    "CancelExportDoWorkForUiOnServer",
                    "CleanUpAfterExportDoWorkForUiOnServer",
                    "GetRequestedExportFileChunk",
                    "AddReaderRecordSetWrapperToCache",
                    "GetReaderRecordSetWrapperFromCache",
                    "RemoveReaderRecordSetWrapperFromCache",
                    "LoadSelections",
                    "LoadSelection",
                    "SelectionExists",
                    "FilterExists",
                    "ListExists",
                    "OutputExists",
                    "LoadFavorites",
                    "SaveServCoordMyFavorites",
                    "LoadSelectionsForCombiSelections",
                    "LoadTemplateResources",
                    "LoadTemplateResource",
                    "LoadTemplateSubFolders",
                    "GetAllSelectionLists",
                    "LoadAvailabilitiesForComponent",
                    "GetFieldsetDatas",
                    "SaveFieldsetData",
                    "FillFieldsetData",
                    "GetSelectionDatas",
                    "FillSelectionData",
                    "SaveSelectionData",
                    "ChangeCalendarViewFlag",
                    "AttachSelectionToPackage",
                    "AttachOutputsetToPackage",
                    "AttachFiltersetToPackage",
                    "GetFiltersetDatas",
                    "SaveFiltersetData",
                    "FillFiltersetData",
                    "GetOutputsetDatas",
                    "SaveOutputsetData",
                    "FillOutputsetData",
                    "ExistSettingsWithPropertyValue",
                    "GetCombiSelectionDatas",
                    "FillCombiSelectionData",
                    "SaveCombiSelectionData",
                    "FillExportSettingData",
                    "SaveExportSettingData",
                    "GetExportSettingDatas",
                    "InternalGetFreeSqlResult",
                    "GetFreeSqlResultRecordCount",
                    "CheckFreeSqlRulePaging",
                    "GetDataForFreeSql",
                    "GetSelectionResult",
                    "GetFreeSqlSelectionDatas",
                    "FillFreeSqlSelectionData",
                    "SaveFreeSqlSelectionData",
                    "DeleteFreeSqlSelection",
                    "GetFreeSqlRuleDatas",
                    "FillFreeSqlRuleData",
                    "SaveFreeSqlRuleData",
                    "UserCanUseFreeSqlRule",
                    "GetSelectionName",
                    "GetSelectionInfo"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Selection.Common.Server.IMultiApi, cyrotix.selection.common",
                Calls = new[]
                {
                    "Delete",
                    "Update",
                    "RecCalc",
                    "InsertTransesWithUTranses",
                    "InsertUTranses",
                    "ExecuteRule"
                }
            },
            new RemoteApi
            {
                TypeName = "ZalroNor.ServerAPI.Profiler.IProfilerServerApi, cyrotix.appstack.lib",
                Calls = new[]
                {
                    "UpdateRuleCallStatistics",
                    "UpdateBrickExecutionStatistics",
                    "AvailableRuleProfiles",
                    "AvailableBrickProfiles",
                    "CallCount",
                    "TotalElapsedTicks",
                    "ProfilerEnabled",
                    "EnableProfiler",
                    "ResetStatistics",
                    "Remark",
                    "CompilationTime"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Cad.Api.Api.ICadImport, cyrotix.server.cad.api",
                Calls = new[]
                {
                    "AddDrawing",
                    "AddDrawingPolyline",
                    "AddDrawingPolygon",
                    "AddDrawingMultiPolygon",
                    "AddDrawingPoint",
                    "AddDrawingText",
                    "AddDrawingTextExtended",
                    "AddDrawingImage",
                    "FinishDrawing",
                    "FinishSymbolDrawing",
                    "AddSymbolDrawing",
                    "UpdateSymbolDrawing",
                    "GetImportResult",
                    "AddDrawingLayer",
                    "AddSymbolLayer",
                    "PurgeUnusedLayers",
                    "SortLayer",
                    "SetLayerVisibility",
                    "SchemaGroupExists",
                    "SchemaGroupDelete",
                    "SchemaGroupSave",
                    "SchemaGroupRename",
                    "SchemaGroups",
                    "SchemaGroupsFiles",
                    "SchemaGroupLoad",
                    "UpdateDrawing",
                    "CheckUpdateDrawingRequirements"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Cad.Api.Api.ICadApi, cyrotix.server.cad.api",
                Calls = new[]
                {
                    "View",
                    "GetDrawingGeometries",
                    "GeneratePdf",
                    "AllProjectGroups",
                    "Hit",
                    "HitByLayer",
                    "AllLinkedLayersFromDrawingId",
                    "StateTableKeyFromEntityId",
                    "EntityIdFromStateTableKey",
                    "ExtendsFromStateTableKey",
                    "Link",
                    "UnLink",
                    "AllDrawings",
                    "AllDrawingGroups",
                    "ProjectGroupsFromStateTable",
                    "GetFmHieraDefNo",
                    "Insert",
                    "AllLinks",
                    "AllSymbolLinks",
                    "AllLinkedObjects",
                    "SaveSymbolLinksModifications",
                    "ViewSymbols",
                    "GetDrawingUnits",
                    "AllDrawingStampLinks",
                    "LoadDrawing",
                    "LoadDrawingGroup",
                    "LoadDrawings",
                    "LoadDrawingGroups",
                    "LoadAllDrawings",
                    "LoadAllDrawingGroups",
                    "LoadAllHatches",
                    "LoadLatestDrawingByPath",
                    "LoadDrawingGroupDrawingTranses",
                    "LoadDrawingDrawingGroupTranses",
                    "LoadDrawingLayerTranses",
                    "LoadDrawingGroupLayerTranses",
                    "GetWebGeometryElements",
                    "GetWebViewSymbols",
                    "AllSourceReferences",
                    "AllManufacturers",
                    "AllItemCategories",
                    "AllItemMainCategories",
                    "AllItemSubCategories",
                    "AllSymbolItems",
                    "AllSymbolProxyItems",
                    "CopySymbolLinks",
                    "GetAllLayerGroups",
                    "GetAllLayerGroupViews",
                    "GetLayerGroupById",
                    "GetLayerGroupViewById",
                    "AllPrintScaleSettings",
                    "AddLayerGroupLayerTrans",
                    "RemoveLayerGroupLayerTrans",
                    "MoveLayerGroupLayerTrans"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Cad.Api.Api.ICadUiApi, cyrotix.server.cad.api",
                Calls = new[]
                {
                    "LoadConfig",
                    "SetConfig",
                    "SaveConfig"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Cad.Api.Api.IBimApi, cyrotix.server.cad.api",
                Calls = new[]
                {
                    "CreateSession",
                    "InitIfcDataStructure",
                    "SynchronizeData",
                    "SynchronizeDataStructure",
                    "ResetDataStructure",
                    "GetBuckets",
                    "GetViewerUrl",
                    "GetViewerParams",
                    "GetViewableItems",
                    "GetBucketItems",
                    "TranslateBucketItem",
                    "ApplyTagConfiguration",
                    "SaveTagConfiguration"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Configuration.Lib.AppCommunication.IConfigurationApi, cyrotix.server.configuration.lib",
                Calls = new[]
                {
                    "Save",
                    "FindChangesAndSave",
                    "Load",
                    "RemoveValueFromDb",
                    "UpgradeSvoDefinitions",
                    "UpgradeSvoDefinitionForPackage",
                    "LoadConfigurationModel",
                    "LoadConfigurationModels",
                    "ClearSvoAccessManagerCache"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IAdminApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "GetTransactionForScUpdate",
                    "GetSpnName",
                    "InternalGetActiveInstallIds",
                    "InternalGetInactiveInstallIds",
                    "InternalGetWebserverUnauthenticatedRedirect",
                    "InternalInstallIdExists",
                    "DbName",
                    "DbServername",
                    "DbLanguage",
                    "DbType",
                    "InstallIdActive",
                    "GetPerformanceCsv",
                    "GetPerformanceCsvHeader",
                    "GetPerformanceDump",
                    "TableExists",
                    "ClearCache",
                    "GetWebserverConfiguration",
                    "GetAuthenticationServicePort",
                    "SetAdminLanguage",
                    "GetAdminLanguage",
                    "GetDmUsers",
                    "SetDmUsers",
                    "GetServerFileLogPath",
                    "GetUserConfigPath",
                    "IsTransactionSender",
                    "IsTransactionListener",
                    "GetTransactionSenderGuid",
                    "GetTransactionListenerGuid",
                    "SetTransactionSenderGuid",
                    "SetTransactionListenerGuid",
                    "GetListenerTransactionNumber",
                    "SetListenerTransactionNumber",
                    "GetSenderTransactionNumber",
                    "SetSenderTransactionNumber",
                    "CheckInstallIdInfo",
                    "SetInstallIdInfoVersion",
                    "IsInstallIdInServiceMode",
                    "EnableServiceMode",
                    "DisableServiceMode",
                    "DeleteDbTables",
                    "CreateDb",
                    "ClearConnectionPool",
                    "RemoveInstallId",
                    "SetWebserverAccessList",
                    "GetWebserverAccessList",
                    "SetWebserverConfiguration",
                    "GetAutoLogOffTime",
                    "SetAutoLogOffTime",
                    "GetWebAutoLogOffTime",
                    "SetWebAutoLogOffTime",
                    "AvoidAutoLogOff",
                    "GetMaschineName",
                    "GetCurrentDateTime",
                    "GetMaschineIp",
                    "GetServerVersion",
                    "GetServerNetVersion",
                    "ServerStatus",
                    "GetInstallIdVersion",
                    "GetInstallIdData",
                    "EnableBeat",
                    "DisableBeat",
                    "IsBeatEnabled",
                    "GetLicense",
                    "GetInstallIds",
                    "SetServerPassword",
                    "GetDataPath",
                    "CreateDefxCopy",
                    "DeleteDefxCopy",
                    "RevertDefXFromCopy",
                    "ContainsInstallId",
                    "InsertInstallId",
                    "InternalConnectionString",
                    "HasValidLicenceInformationsFile",
                    "DeactivateInstallId",
                    "ActivateInstallId",
                    "DbExists",
                    "SetServerFlag",
                    "GetServerFlag",
                    "CheckValidDbAuthentication",
                    "CheckValidAlternativeDbAuthentication",
                    "GetLastUpgradeVersion",
                    "GetLastTranslation",
                    "SetLastTranslation",
                    "SetLastUpgradeVersion",
                    "GetMajorSqlServerVersion",
                    "SetWebserverDefaultPage",
                    "GetWebserverDefaultPage",
                    "ResetPerformanceCounters",
                    "GetInstallIdLangs",
                    "SetInstallIdLangs",
                    "GetRunningThreads",
                    "GetApiKeys",
                    "SetApiKeys",
                    "GetSqlServerVersion",
                    "GetMaschineOperatingSystem",
                    "CheckJavaScriptBricks",
                    "GetMainLanguage",
                    "GetDefaultLocale",
                    "GetMainLanguageFromFile",
                    "GetDefaultLocaleFromFile",
                    "RecoverMultiUserModeForInstallId",
                    "IsUsingOldNetworkApi",
                    "DeepScanRulesWhenActivatingInstallId",
                    "GetCallCounterCsv",
                    "ResetCallCounter",
                    "GetRuleCounterCsv",
                    "ResetRuleCounter",
                    "GetCurrentStateCsv",
                    "GetQueryCounterCsv",
                    "GetNonQueryCounterCsv",
                    "ResetQueryCounter",
                    "ResetNonQueryCounter",
                    "SystemUserRightsUpdate",
                    "GetInstallIdDynamicData",
                    "InternalGetServerPassword",
                    "GetGeneralAutoLogOffTime",
                    "SetGeneralAutoLogOffTime",
                    "GetWebKeepAliveTime",
                    "SetWebKeepAliveTime",
                    "DisableTaskProcessing",
                    "GetPackageRepositoryPath",
                    "SetPackageRepositoryPath",
                    "GetCommonRepositoryPath",
                    "GetUseCommonPackageRepositoryPath",
                    "SetCommonRepositoryPath",
                    "SetUseCommonPackageRepositoryPath",
                    "EnableTaskProcessing",
                    "IsTaskProcessingEnabled",
                    "GetInstallIdUrl",
                    "UpgradeNeeded",
                    "GetDataZipFileHash",
                    "SetInstallIdInfoSystemPackageHash",
                    "GetDbCollations",
                    "GetDbCollation",
                    "SetLastBackupDateAndDuration",
                    "GetSideCurrencies",
                    "GetMainCurrency",
                    "AddCurrency",
                    "GetInstallIdCurrencies",
                    "SetCreationDate",
                    "GetNetworkConfiguration",
                    "SetNetworkConfiguration",
                    "ClientRunsOnServer",
                    "GetDefDbFileHash",
                    "DeleteDbTableData",
                    "SetInstallIdInfoDefDbHash",
                    "TakeOffline",
                    "TakeOnline",
                    "IsOffline",
                    "GetInstallIdCurrencies",
                    "CheckImageCompleteness",
                    "ForceImageCompleteness",
                    "GetExecutionDependencies",
                    "DeleteTransactionInfo",
                    "SetInstallIdSystemType",
                    "GetInstallIdSystemType",
                    "CreateExportDefDbWorld",
                    "CreateExportDatabaseSchema",
                    "DbServerReachable",
                    "GetRedirectMode",
                    "GetSqlServerBackupPath",
                    "GetLhServerBackupPath",
                    "GetUseOldBackupMethod",
                    "SetSqlServerBackupPath",
                    "SetLhServerBackupPath",
                    "SetUseOldBackupMethod",
                    "IsCrsfEnabled",
                    "InternalInstallIdActive",
                    "GetLicenseUsageInfo",
                    "GetMobileAutoLogOffTime",
                    "SetMobileAutoLogOffTime"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IAppStackApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "RefreshScriptCache"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IImageApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "ImageInternal",
                    "GetAllInstallIdImages",
                    "GetInstallIdImage",
                    "CacheAllImages",
                    "ImageExists",
                    "ImageSync",
                    "AllImageNames",
                    "AllImages",
                    "Image",
                    "ImageWrite",
                    "ClearAllInstallIdImages",
                    "ImageRename",
                    "ImageDelete",
                    "PackageImageFolderExists",
                    "GetLastUpdateMark",
                    "ResetLastUpdateMark",
                    "ImageContent"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.ISessionApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "ClearPayloads",
                    "ClearSessionPayloadsWithPrefix",
                    "SetSessionPayload",
                    "GetSessionPayload",
                    "RemoveSessionPayload"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IResourceApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "InternalGetFullResourcePath",
                    "AllResources",
                    "GetResource",
                    "ResourceWrite",
                    "ResourceRename",
                    "ResourceDelete",
                    "AddResourceFolder",
                    "GetFolders",
                    "GetFoldersForAllPackages",
                    "RenameFolder",
                    "DeleteFolder",
                    "ResourceExist",
                    "HasResources",
                    "AllPackagesWithResourceFolder",
                    "GetResourceFolderHash"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IRightsApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "Salt",
                    "Authenticate",
                    "InternalAuthenticateWebClient",
                    "AuthenticateSimple",
                    "CheckInstallation",
                    "ValidateToken",
                    "ValidateTokenList",
                    "ResetSupervisorPassword",
                    "ChangeSupervisorPassword",
                    "GetRightsSetting",
                    "RemoveSecurityToken",
                    "InternalAuthenticateWebservice",
                    "ReplaceSecurityToken",
                    "SwitchMandator",
                    "PasswordPolicyActive",
                    "PasswordGuideLineOptions",
                    "InternalAuthenticateWebApplication",
                    "BindToken",
                    "GetClientData",
                    "GetLicenceCustomerId"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.ISettingsApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "ReadSettingsValue",
                    "ReadSection"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IFilterApi, cyrotix.server.dblayer.api.lib",
                Calls = new[]
                {
                    "InternalRetrieveAll",
                    "InternalIndex",
                    "InternalIndices",
                    "InternalCount",
                    "InternalRetrieveFirst",
                    "InternalRetrieveLast",
                    "InternalRetrievePrev",
                    "InternalRetrieveNext",
                    "InternalCustomRetrieveAll",
                    "InternalRetrievePage",
                    "RetrieveNoneExistingCatalogFids",
                    "LoadParsedFieldFormels"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Navigator.Lib.Api.INavigatorApi, cyrotix.navigator.lib",
                Calls = new[]
                {
                    "GetColor",
                    "GetRecordFromKey",
                    "GetOverviewFields",
                    "GetRecordIndex",
                    "GetRecordIndices",
                    "GetTotalNumberOfRecords",
                    "GetTreeNodeItems",
                    "LoadCompleteViewData",
                    "LoadErrorModel",
                    "LoadStructureListViewData",
                    "LoadStructureViewData",
                    "LoadTreeNode",
                    "LoadViewData",
                    "SetUserSpecificSortOrder",
                    "GetUserSpecificSortOrder",
                    "StructureListViewDataChildren"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IRecordApi, cyrotix.server.dblayer.api.lib",
                Calls = new[]
                {
                    "ExecuteRuleCurrencyConversion",
                    "AllViewMandatoriesFilled",
                    "CatalogCleanUp",
                    "InternalCreateTransLinkRecord",
                    "InternalCommit",
                    "InternalCreate",
                    "InternalCreateObjCat",
                    "InternalExecuteRule",
                    "InternalExecuteSimpleRuleAsync",
                    "InternalExecuteSimpleRulePassSaveContext",
                    "InternalExecuteQuery",
                    "InternalExecuteQuery",
                    "InternalExecuteNonQuery",
                    "InternalMoveTrans",
                    "InternalAddOTransToTrans",
                    "GetAllObjCat",
                    "GenerateSequenceNo",
                    "GenerateSequenceNoWithoutDefinition",
                    "GetPredecessor",
                    "GetFollowers",
                    "GetTransTableLinksDefNos",
                    "Check",
                    "CheckRecord",
                    "ClearGlobalStateTableCache",
                    "InternalInnerCommit",
                    "InternalCreateTrans",
                    "GetFirstObjCatByFIdValue",
                    "GetObjCatByUniqueId",
                    "GetObjCatByObjCatId",
                    "GetObjCatByObjCatIdList",
                    "GetCatByCatalogPkField",
                    "GetTypeCatByCatalogPkField",
                    "GetFirstChildTransByFIdValue",
                    "GetRecordByFIdValue",
                    "GetRecordByUniqueId",
                    "GetAllObjCatByFIdValue",
                    "GetTransChildren",
                    "GetPrevObjCat",
                    "GetPrevTransChild",
                    "GetNextObjCat",
                    "GetNextTransChild",
                    "GetFirstObjCat",
                    "GetFirstUTransOfTrans",
                    "GetFirstTransChild",
                    "GetLastObjCat",
                    "GetLastTransChild",
                    "GetObjCatPosition",
                    "GetTransChildPosition",
                    "CountObjCatRecords",
                    "GetTransRecordByUniqueId",
                    "GetSeriesTemplate",
                    "GetTransRecords",
                    "GetUTransChildren",
                    "GetAssignedUTrans",
                    "CountTransRecords",
                    "CountTransRecordsOfParent",
                    "CountUTransChildren",
                    "GetOverlappingTimePeriodTransChildren",
                    "GetObjCatFieldValue",
                    "CopyDocumentLinks",
                    "GetMandatorId",
                    "ExecuteServerLibRule",
                    "GetUTransPosition",
                    "GetNextTransChildAndPosition",
                    "GetPrevTransChildAndPosition",
                    "GetNextUTrans",
                    "GetPrevUTrans",
                    "GetFirstUTrans",
                    "GetUTransRecordByUniqueId",
                    "GetSetByFIdValue",
                    "GetLastUTransOfTrans"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Network.Lib.AppCommunication.IAppCommunication, cyrotix.server.network.lib",
                Calls = new[]
                {
                    "RegisterMultipleInternal",
                    "RegisterInternal",
                    "UnRegisterInternal",
                    "Call",
                    "SendByTargetId",
                    "SendByAttributes",
                    "Dispatch",
                    "GetSessions",
                    "GetSessionsForAllInstallIds",
                    "GetMySession",
                    "ResetChannel",
                    "CountClients"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Vfm.Lib.Web.IRulesApi, cyrotix.server.vfm.lib",
                Calls = new[]
                {
                    "GetServerWrapper",
                    "GetAllPackages",
                    "GetAllRules",
                    "GetEnums"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.VfmApi.Lib.IMandantApi, cyrotix.server.vfmapi.lib",
                Calls = new[]
                {
                    "GetMandantContext",
                    "GetAllMandants"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.VfmApi.Lib.ISearchApi, cyrotix.server.vfmapi.lib",
                Calls = new[]
                {
                    "Search",
                    "GlobalSearchMobile",
                    "GlobalSearch",
                    "SearchRoles",
                    "CatalogData",
                    "SearchExact",
                    "SearchCatalog"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.VfmApi.Lib.IUiApi, cyrotix.server.vfmapi.lib",
                Calls = new[]
                {
                    "ResetProgressBar",
                    "SetProgressBar",
                    "GetProgressBar",
                    "GetRibbonList",
                    "LoadImage",
                    "AddProgressBar"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.VfmApi.Lib.IUpdateApi, cyrotix.server.vfmapi.lib",
                Calls = new[]
                {
                    "UpdateImportErrorTypeNoImport",
                    "GetAllSystemTables",
                    "GetAllTransTablesWithColumn",
                    "GetAllTransTablesWithoutColumn",
                    "ColumnExists",
                    "IndexExists",
                    "CreateIndex",
                    "ForeignKeyExists",
                    "GetColumnType",
                    "GetColumnMaxLength",
                    "TableExists",
                    "AppendColumn",
                    "DropColumn",
                    "ExecuteSqlNoResult",
                    "GetValuesFromTable",
                    "GetValuesFromColumn",
                    "GetValuesFromColumns",
                    "ReadDefDbs",
                    "WriteDefDbs",
                    "WriteDefViews",
                    "DropDefDbFields",
                    "SetDbSnapShotIsolationOn",
                    "ExecuteSql",
                    "PrimaryKeyExists",
                    "DropPrimaryKey",
                    "LogDbChanges",
                    "ViewExists",
                    "UpdateImportRuleFolderStructureAndScopes",
                    "UpdatePrintFormularsForMultiLang",
                    "UpdatePrintFormularForMultiLang",
                    "UpdatePrintTemplatesInPrintFormular",
                    "UpdateResources",
                    "AddTimeStempFieldToUTransLink",
                    "AddFavoriteFieldToCombiSelection",
                    "UpdateSelectionFieldTableAddFieldMonitorlistInvisible",
                    "UpdateOutputTypePrintListSettings",
                    "SystemUserRightsUpdate",
                    "IsTableEmpty",
                    "UpdateUTransLinkStep127",
                    "ClearConnectionPool",
                    "SetGlobalRightForEMailWithPdf",
                    "SetGlobalRightForCustomPages"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.VfmApi.Lib.Web.IWebPackageEditorApi, cyrotix.server.vfmapi.lib",
                Calls = new[]
                {
                    "GetWebFolders",
                    "GetWebFoldersAndFilesForAllPackages",
                    "CreateWebFolder",
                    "DeleteWebFolder",
                    "RenameWebFolder",
                    "GetWebFiles",
                    "GetWebFile",
                    "GetWebFileContent",
                    "SaveWebFile",
                    "DeleteWebFile",
                    "RenameWebFile",
                    "CopyWebFile",
                    "CheckForSystemFiles"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Tester.Lib.Server.ITesterApi, cyrotix.tester.lib",
                Calls = new[]
                {
                    "DeviceTemplateContent",
                    "DeviceResourceContent",
                    "DeviceExists",
                    "ResourceFile",
                    "ResourcePath",
                    "DeviceTemplateFile",
                    "AvailableTesterDevices"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.DataManagement.Lib.Module.Packages.UpdateApi.IPackageManagerApi, cyrotix.datamanagement.lib",
                Calls = new[]
                {
                    "IsSvoUsedInScripts",
                    "GetScriptsWithSvo",
                    "DeleteSvoConfigXml",
                    "DeleteSvoInConfigXml",
                    "DeleteSvoTableInConfigXml",
                    "DeleteSvoTableCellInConfigXml",
                    "DeleteSvoPanel",
                    "DeleteSvoPage",
                    "DeleteSvoNode",
                    "RenameDefDb",
                    "ChangeFieldCatalog",
                    "SetFieldDefCatalog",
                    "ChangeFieldType",
                    "ChangeFieldTooltip",
                    "RenameField",
                    "CreateField",
                    "CreateUTransField",
                    "ChangeFieldUnit",
                    "ChangeFieldMandatory",
                    "ChangeFieldMandatoryCatalog",
                    "AddFieldDefCatMember",
                    "ChangeFieldDefCatValue",
                    "RenameTransChild",
                    "RenameUTransChild",
                    "AddSortField",
                    "RemoveSortField",
                    "AddFieldTag",
                    "AddTransTag",
                    "AddUTransTag",
                    "AddDefDbTag",
                    "RemoveFieldTag",
                    "DeactivateFieldTag",
                    "RemoveTransTag",
                    "RemoveUTransTag",
                    "RemoveDefDbTag",
                    "RenameDefView",
                    "RenameViewField",
                    "RenameRange",
                    "ChangeViewFieldMandatory",
                    "RenameViewTransChild",
                    "RenameViewUTransChild",
                    "RemoveCatalogFields",
                    "RemoveNavigatorFields",
                    "RemoveNavigatorTrans",
                    "RemoveNavigatorUTrans",
                    "RemoveSelectionFields",
                    "InsertSelectionField",
                    "RemoveSelectionTrans",
                    "RemoveSelectionUTrans",
                    "RemoveSearchFields",
                    "RenameCatalogField",
                    "RenameNavigatorField",
                    "RenameNavigatorTrans",
                    "RenameNavigatorUTrans",
                    "RenameSelectionField",
                    "RenameSelectionTrans",
                    "RenameSelectionUTrans",
                    "RenameSearchField",
                    "ChangeSearchFieldListOnly",
                    "ChangeSelectionFieldIsInDefaultList",
                    "ChangeSelectionFieldIsInDefaultFilter",
                    "ChangeSelectionFieldIsAggreatable",
                    "DeleteTable",
                    "SetTypeCat",
                    "SetTermCat",
                    "GetAllTables",
                    "GetAllObjectTables",
                    "GetAllCatalogTables",
                    "GetAllTransTables",
                    "GetAllUTransTables",
                    "GetAllTablesWithDefDbTag",
                    "GetAllTablesWithDefDbTagAndValue",
                    "GetChildTranses",
                    "GetChildUTranses",
                    "GetFieldsWithTag",
                    "RemoveDrawnDefDbFields",
                    "SetFieldDefCatDescription",
                    "SetFieldDefCatColor",
                    "SetFieldDefCatPattern",
                    "SetFieldDefCatSymbol",
                    "GetFieldDefCatWithTag",
                    "GetFieldDefCatKey",
                    "SetFieldDefCatTag",
                    "RemoveFieldDefCatTag",
                    "SetCardFieldNameOnRange",
                    "SetDrawnFieldNameByName",
                    "SetDrawnFieldNameByNameOnRange",
                    "RemoveDrawnFieldsOnRange",
                    "RemoveDrawnFields",
                    "RemoveDrawnFieldsByName",
                    "RemoveDrawnFieldsByNameOnRange",
                    "SetCardRangeIsVisible",
                    "DeleteRowInTableByGuid",
                    "ExistsScript",
                    "IsScriptHiddenByUserScript",
                    "DeleteScript",
                    "DeleteScriptFolder",
                    "ChangeFieldIsEditable",
                    "RemoveFields",
                    "RemoveCardFieldOnRange",
                    "TableExists",
                    "RemoveDefDbFields",
                    "FolderContainsUserScript",
                    "IsFieldDefCatMember",
                    "GetAllFids",
                    "GetHirastructures",
                    "GetCatDefFileNo",
                    "CopyValuesFromTableField",
                    "GetSvoValue",
                    "SetSvoValue",
                    "ExistsFieldTag",
                    "DeactivateUTransTag",
                    "ExistsUTransTag",
                    "SetRangeRuleId",
                    "GetRangeRuleId",
                    "GetTableTagValue",
                    "GetFieldTagValue",
                    "CardFieldExistsOnRange",
                    "SelectionFieldExists",
                    "ChangeFieldComment",
                    "StackNewViewFieldOverFid",
                    "SetObjBezCat",
                    "SetObjTypCat"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.CoreApi.Lib.IUiRecordingApi, cyrotix.server.coreapi.lib",
                Calls = new[]
                {
                    "LoadUiRecording",
                    "SaveUiRecording",
                    "GetUiRecordList",
                    "DeleteUiRecording",
                    "ExistsUiRecording"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Toolkit.Server.IWebCacheApi, cyrotix.toolkit.lib",
                Calls = new[]
                {
                    "Refresh"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IChangeRangeApi, cyrotix.server.dblayer.api.lib",
                Calls = new[]
                {
                    "InternalIsRecordLockable",
                    "ReleaseLock",
                    "InternalLock",
                    "InternalLockUTrans",
                    "InternalTransferLocks",
                    "GetAllLocksByChangeRange",
                    "GetUserLocks",
                    "ClearUserLocks",
                    "ClearAndDispose",
                    "RemoveMessage",
                    "BuildDrawnFields",
                    "CheckAndSetIsCardChanged",
                    "DeleteLink",
                    "CreateTransLinkRecord",
                    "AddMessage",
                    "AddErrorMessage",
                    "AddToDeletions",
                    "AddUTransParent",
                    "LinkUTransToOTrans",
                    "MoveTrans",
                    "Locking",
                    "Check",
                    "CheckModificationsState",
                    "CheckRecords",
                    "Clear",
                    "Commit",
                    "CommitUnmodified",
                    "Create",
                    "Delete",
                    "Dispose",
                    "SaveChangeRange",
                    "SetChanges",
                    "SetIsCardChange",
                    "SetOption",
                    "SetOptions",
                    "SetValuesImplicit",
                    "Sync",
                    "SyncModifications",
                    "SyncNewMessages",
                    "SetMultipleIsCardChange",
                    "ReorderUtranses",
                    "GetServerChangeRange",
                    "ClearOldAndCheckNewRecord",
                    "ResetUtransListChangedFlag",
                    "ClearLocks",
                    "ClearWithDbOldValues"
                }
            },
            new RemoteApi
            {
                TypeName = "ZalroNor.Webservices.IWebServiceApi, cyrotix.appstack.lib",
                Calls = new[]
                {
                    "SetWebServiceBrickOptions",
                    "CallWebServiceMethod",
                    "CloseWebServiceClients",
                    "ConfigureDefaultProxy"
                }
            },
            new RemoteApi {
                TypeName = "CyroTix.Server.VfmApi.Lib.ICardApi, cyrotix.server.vfmapi.lib",
                Calls = new[] {
                    "IsCatalogNewEntry"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IValidityTransApi, cyrotix.server.dblayer.api.lib",
                Calls = new[]
                {
                    "CheckExistingValidityTransBetween2Dates",
                    "GetAllExistingValidityTransBetween2Dates",
                    "GetPredecessorValidityTrans",
                    "GetSuccessorValidityTrans",
                    "CheckUpdateDeleteValidityRecord",
                    "CheckInsertValidityRecord",
                    "GetFirstValidityTrans",
                    "GetLastValidityTrans",
                    "GetActiveValidityTrans"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Crosstab.Ui.API.ICrosstabServerApi, cyrotix.crosstab.ui",
                Calls = new[]
                {
                    "LoadSqlVariantItems",
                    "LoadSqlLinkItems",
                    "GetInfoTable",
                    "ClearSqlCache",
                    "MatrixToMirrorTrans"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Snmp.Api.ISnmpServerApi, cyrotix.extinterface.lib",
                Calls = new[]
                {
                    "GetSnmpConfigurations",
                    "UpdateSnmpConfigurations"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.Network.Lib.Api.IGatewayApi, cyrotix.server.network.lib",
                Calls = new[]
                {
                    "ResolveToken"
                }
            },
            new RemoteApi
            {
                TypeName = "CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.ICalendarApi, cyrotix.server.dblayer.api.lib",
                Calls = new[]
                {
                    "GetCalendars",
                    "GetHolidays",
                    "IsBusinessDay",
                    "IsHoliday",
                    "IsWeekend",
                    "GetDayType",
                    "GetFirstDayOfWeek",
                    "GetCalendarWeekRule",
                    "ClearCache"
                }
            },
            new RemoteApi
            {
                TypeName = "cyrotix.translator.lib.API.ITranslatorApi, cyrotix.datamanagement.lib",
                Calls = new[]
                {
                    "Read",
                    "Write"
                }
            }
        };

        #endregion
    }
}
