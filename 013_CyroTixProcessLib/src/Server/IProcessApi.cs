/*
 * Defines the server contract for rule scripts: loading, saving, renaming, moving and deleting
 * scripts and folders, and searching rules and usages. It also covers loading library API
 * definitions, running rules server side, customizer locks, SQL validation, unit tests, web CSRF
 * tokens and compact menus. Many calls take an install id, and others take Script or ScriptFolder
 * objects. Script and folder edits, rule searches, usage collection and SQL validation carry the
 * administrator permission attribute, and the lock calls carry the customizer one. Several lookups
 * carry a Cache attribute that ignores the security token.
 */
using System;
using System.Collections.Generic;
using ZalroNor.APIDefinition;
using ZalroNor.Error;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Process.Lib.Cache;
using CyroTix.Process.Lib.Compact;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Locking;
using CyroTix.Process.Lib.Packages;
using CyroTix.Process.Lib.Server.Impl;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Attributes.Permissions;

namespace CyroTix.Process.Lib.Server
{
	public interface IProcessApi
	{
		string LoadScriptRoot(string installId, string id);

		string LoadScriptContent(string installId, string id);

		ScriptAndName[] LoadScriptRootOptimized(string installId, string id);

		[Cache(CacheSecurityTokenBehavior.Ignore)]
		bool ScriptExists(string installId, string id);

		string[] FilterScriptList(string installId, string[] scriptlist);

		[DataManagamentAdministratorPermission]
		void SaveFunction(Script f, bool saveBothTexts = false);

		Script FillScript(Script f);

		ScriptProperties GetScriptProperties(Script script);

		ScriptCache LoadScripts(ScriptScope targetScope);

		string ScriptsHash(ScriptScope targetScope);

		[DataManagamentAdministratorPermission]
		void RenameScript(Script script, String prevFunctionName);

		[DataManagamentAdministratorPermission]
		bool RevertFunction(Script f);

		string[] ScriptList(string installId);

		[Cache(CacheSecurityTokenBehavior.Ignore)]
		string[] ListScriptsInSubdirAllPackages(string folderRelativeName, ScriptSearchOptions option = ScriptSearchOptions.IncludeUser);

		[DataManagamentAdministratorPermission]
		void DeleteScript(Script s);

		[DataManagamentAdministratorPermission]
		void MoveScript(Script script, string newParentPath);

		[DataManagamentAdministratorPermission]
		void DeleteScriptFolder(string packageNs);

		[DataManagamentAdministratorPermission]
		void CopyScriptFolder(ScriptFolder newScriptFolder, ScriptFolder pckToCopy, ScriptFolder parent);

		[DataManagamentAdministratorPermission]
		void SaveScriptFolder(ScriptFolder scriptFolder, string prevNamespace);

		/// <summary>
		/// The default IncludeUserUnconfirmed sets SystemOnly, UserOnly and UserUnconfirmedOnly but
		/// not SystemUnconfirmedOnly. packageList defaults to null and isExpressionSearch defaults
		/// to false.
		/// </summary>
		[DataManagamentAdministratorPermission]
		List<string> FindRules(string expressionString, bool isExpressionSearch = false, ScriptSearchOptions option = ScriptSearchOptions.IncludeUserUnconfirmed, List<int> packageList = null);

		/// <summary>
		/// Takes a list of expressions and returns a dictionary of string lists, with the same
		/// optional arguments and defaults as FindRules.
		/// </summary>
		[DataManagamentAdministratorPermission]
		Dictionary<string, List<string>> MultiFindRules(List<string> expressionString, bool isExpressionSearch = false, ScriptSearchOptions option = ScriptSearchOptions.IncludeUserUnconfirmed, List<int> packageList = null);

		[DataManagamentAdministratorPermission]
		List<string> CompileUsageCollection(string targetScriptName, bool searchLibReferences = true); 

		string[] LoadCompleteScriptList(string installId = null);

		List<ScriptTreeVertex> LoadCompleteScriptTree();

		Dictionary<string, ScriptFolderWithScripts> LoadSpecificScriptFolder(string folderFullName);

		Dictionary<string, ScriptFolderWithScripts> LoadScriptFolderFromAllPackages(string folderRelativeName);

		ScriptTreeVertex LoadSpecificScriptTree(string folderFullName);

		/// <summary>
		/// Loads all library api definitions, including specials from routing, webmdi, explorer and cslproject
		/// </summary>
		/// <param name="installId"></param>
		/// <param name="filterByScope">To which global event script scope the target definitions should belong</param>
		[Cache(CacheSecurityTokenBehavior.Ignore)]
		System.Collections.Generic.IReadOnlyList<ZalroNor.APIDefinition.IApiFunctionDefinition> LoadLibDefinitions(string installId, BrickScope filterByScope = BrickScope.Gui | BrickScope.Always | BrickScope.Server | BrickScope.Mobile);

		/// <summary>
		/// Has the same parameters as LoadLibDefinitions. Its default filterByScope ORs Gui,
		/// Always, Server and Mobile, so leaving the argument out asks for all four scopes.
		/// </summary>
		[Cache(CacheSecurityTokenBehavior.Ignore)]
		System.Collections.Generic.IReadOnlyList<ZalroNor.APIDefinition.IApiFunctionDefinition> InternalLoadLibDefinitions(string installId, BrickScope filterByScope = BrickScope.Gui | BrickScope.Always | BrickScope.Server | BrickScope.Mobile);

		System.Collections.Generic.IReadOnlyList<ZalroNor.APIDefinition.IApiFunctionDefinition> LoadAllExternalAssemblyDefinitions(string installId);

		/// <summary>
		/// Unlike the other definition loaders, it yields RuleCallApiDefinition items and takes a
		/// package directory plus a package id.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<RuleCallApiDefinition> LoadLibDefinitionsFromDirectory(string installId, string packageDirectory, int packageId);
		
		void AutocorrectAllRulesAndFolders(string installId);
		
		/// <summary>
		/// Takes the calling rule's name and the rule name, then key/value arguments as a params
		/// array that may be empty. The result comes back untyped as object.
		/// </summary>
		object InternalExecuteRuleServerSide(string callerRuleName, string ruleName, params KeyValuePair<string, object>[] arguments);

		void FindAndCorrectAllOrphanedUserScripts(string installId);

		string RewriteAllXmlToScript(string installId);

		IErrorLogEntry[] RetrieveLogMessage();
		
		[DataManagamentAdministratorPermission]
		void ValidateQuerySql(string sql);

		[DataManagamentAdministratorPermission]
		void ValidateNonQuerySql(string sql);

		[DataManagementCustomizerPermission]
		UserLockInfo AcquireCustomizerLock(LockType lockType, string identifier);

		[DataManagementCustomizerPermission]
		void ReleaseCustomizerLock(LockType lockType, string identifier);

		[DataManagementCustomizerPermission]
		void InternalReleaseAllCustomizerLock(Guid token);

		void MarkTestExecution(string testName);

		void RemoveTestExecutionMark();

		List<string> GetCompareUnitTestList();

		List<string> GetUnitTestList();

		UnitTestResult ExecuteServerUnitTest(string name);

		/// <summary>
		/// InitWebCsrfToken returns a token string and CheckWebCsrfToken answers true or false for
		/// a token. RefreshWebCsrfToken takes a token and returns a string, and RemoveWebCsrfToken
		/// takes a token.
		/// </summary>
		string InitWebCsrfToken();

		bool CheckWebCsrfToken(string csrfToken);

		string RefreshWebCsrfToken(string csrfToken);

		void RemoveWebCsrfToken(string initCsrfToken);

		CompactMainMenu GetCompactOverviewMenu(bool web);

		CompactMenuSection GetCompactPageMenu(string sectionId, int objTblNo, int transTblNo, int pageType, bool web);
    }
}
