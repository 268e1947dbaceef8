using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using ZalroNor.APIDefinition;
using ZalroNor.Error;
using CyroTix.BrickSDK1.Attr;
using CyroTix.DefLib.Core.View.Ribbon.Impl;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Cache;
using CyroTix.Process.Lib.Compact;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Interpreter.Parser;
using CyroTix.Process.Lib.Locking;
using CyroTix.Process.Lib.Packages;
using CyroTix.Process.Lib.Server.Impl;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Process.Lib.Server
{
    /// <summary>
    /// Server side of <see cref="IProcessApi"/>: the scripts of an installation are the script files
    /// (<see cref="ScriptExtension"/>) under Packages/&lt;package id&gt;/Process of its data path; the folders below
    /// Process are the script's namespace, so "0.Mobile.Menu.CustomButtons" is
    /// Packages/0/Process/Mobile/Menu/CustomButtons.script. The folder under Process gives the scope
    /// (<see cref="ScriptFolderProperties.GenerateScopeFromNamespace"/>; Always where it names none); the scripts under
    /// Lib and LibServer are the libraries (LibServer: run on the server).
    /// </summary>
    public sealed class ProcessApi : IProcessApi
    {
        /// <summary>The extension of a script file (the script's source text).</summary>
        public const string ScriptExtension = ".script";

        #region Scripts

        /// <summary>
        /// The installation's scripts: full name (package id, namespace, name) to file.
        /// </summary>
        private static Dictionary<string, string> Scripts(string installId)
        {
            var scripts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var packages = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId ?? SecurityToken.InstallIdFromThread()), ScriptHelper.Processpath);
            foreach (var package in Directory.Exists(packages) ? Directory.GetDirectories(packages) : new string[0])
            {
                var process = Path.Combine(package, "Process");
                if (!int.TryParse(Path.GetFileName(package), out var packageId) || !Directory.Exists(process))
                    continue;
                foreach (var file in Directory.GetFiles(process, "*" + ScriptExtension, SearchOption.AllDirectories))
                {
                    var relative = Path.GetRelativePath(process, file);
                    var name = relative.Substring(0, relative.Length - ScriptExtension.Length).Replace(Path.DirectorySeparatorChar, '.');
                    scripts[packageId + "." + name] = file;
                }
            }
            return scripts;
        }

        /// <summary>
        /// The scope of a script by the folder it lies in; Always for a script whose folder names none.
        /// </summary>
        private static ScriptScope ScopeOf(string fullName)
        {
            var scope = ScriptFolderProperties.GenerateScopeFromNamespace(ScriptHelper.GetRulePath(fullName));
            return scope == null ? ScriptScope.Always : new ScriptFolderProperties { Scope = scope.Value }.GetChildScriptScope();
        }

        /// <summary>
        /// The library folder a script lies in ("Lib" or "LibServer", the namespace part after the package id), else
        /// null.
        /// </summary>
        private static string LibraryOf(string fullName)
        {
            var parts = fullName.Split('.');
            return parts.Length > 2 && (parts[1] == "Lib" || parts[1] == "LibServer") ? parts[1] : null;
        }

        private static ScriptProperties Properties(string file)
        {
            return ScriptParser.ParseScript(File.ReadAllText(file), false) is ScriptBlock script
                ? script.BuildOrFill(null)
                : new ScriptProperties();
        }

        public bool ScriptExists(string installId, string id)
        {
            return id != null && Scripts(installId).ContainsKey(id);
        }

        /// <summary>
        /// The scripts of the calling session's installation that run in the scope (and those of scope Always), by
        /// their lowercased full names, with the server libraries that scripts of the scope may call.
        /// </summary>
        public ScriptCache LoadScripts(ScriptScope targetScope)
        {
            var installId = SecurityToken.InstallIdFromThread();
            var sources = new Dictionary<string, string>();
            var serverLibs = new Dictionary<string, ServerLibDefinition>();
            foreach (var script in Scripts(installId))
            {
                if (LibraryOf(script.Key) == "LibServer")
                {
                    var properties = Properties(script.Value);
                    serverLibs["ExecuteRule_" + (string.IsNullOrEmpty(properties.UniqueScriptId) ? script.Key : properties.UniqueScriptId)] =
                        new ServerLibDefinition { FullScriptName = script.Key, Arguments = properties.ScriptArguments.Select(a => a.Name).ToArray() };
                    continue;
                }
                var scope = ScopeOf(script.Key);
                if (scope == targetScope || scope == ScriptScope.Always)
                    sources[script.Key.ToLowerInvariant()] = File.ReadAllText(script.Value);
            }
            return new ScriptCache(installId, sources, serverLibs);
        }

        /// <summary>
        /// The hash of what <see cref="LoadScripts"/> gives for the scope.
        /// </summary>
        public string ScriptsHash(ScriptScope targetScope)
        {
            return LoadScripts(targetScope).Hash;
        }

        /// <summary>
        /// The properties of the installation's script of that full name, read from its header and arguments.
        /// </summary>
        public ScriptProperties GetScriptProperties(Script script)
        {
            if (!Scripts(null).TryGetValue(script.FullName, out var file))
                throw new ArgumentException("unknown script: " + script.FullName);
            var properties = Properties(file);
            properties.Scope = ScopeOf(script.FullName);
            return properties;
        }

        /// <summary>
        /// The installation's libraries as rule calls (LibServer: run on the server), those whose scope meets the
        /// filter; a library of scope Always meets every filter.
        /// </summary>
        public IReadOnlyList<IApiFunctionDefinition> LoadLibDefinitions(string installId, BrickScope filterByScope = BrickScope.Gui | BrickScope.Always | BrickScope.Server | BrickScope.Mobile)
        {
            var definitions = new List<IApiFunctionDefinition>();
            foreach (var script in Scripts(installId))
            {
                var library = LibraryOf(script.Key);
                if (library == null)
                    continue;
                var properties = Properties(script.Value);
                var definition = new RuleCallApiDefinition(installId, script.Key, ScriptHelper.PackageIdFromRuleId(script.Key), properties.ScriptArguments,
                    properties.ScriptResultType, BrickScopeOf(ScopeOf(script.Key)), properties.UniqueScriptId, library == "LibServer")
                {
                    IsVisibleLibBrick = properties.IsVisibleLibBrick
                };
                if (definition.Scope.HasFlag(BrickScope.Always) || (definition.Scope & filterByScope) != 0)
                    definitions.Add(definition);
            }
            return definitions;
        }

        private static BrickScope BrickScopeOf(ScriptScope scope)
        {
            switch (scope)
            {
                case ScriptScope.GUI:
                    return BrickScope.Gui;
                case ScriptScope.Server:
                    return BrickScope.Server;
                case ScriptScope.Mobile:
                    return BrickScope.Mobile;
                case ScriptScope.Always:
                    return BrickScope.Always;
                default:
                    return BrickScope.None;
            }
        }

        #endregion

        #region Web and overview

        /// <summary>
        /// A new random token for the web pages the calling session opens.
        /// </summary>
        public string InitWebCsrfToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        }

        /// <summary>
        /// The compact overview: one section for each tab of the ribbon of the session's definition world (else of
        /// "def") with a table group for each of its object groups, as far as the user may see the tables; a section's icon
        /// (an image picker name) is that of its first group.
        /// </summary>
        public CompactMainMenu GetCompactOverviewMenu(bool web)
        {
            var token = SecurityToken.FromThread();
            var reader = CallableFactory.Call<IDefReaderApi>();
            var ribbon = reader.ReadViewRibbonFiltered(token.InstallId, token.DefWorld) ?? reader.ReadViewRibbonFiltered(token.InstallId, "def");
            var menu = new CompactMainMenu();
            if (ribbon == null)
                return menu;
            for (var i = 0; i < ribbon.RibbonTabs.Count; i++)
            {
                var tab = ribbon.RibbonTabs[i];
                var section = new CompactMenuSection { Id = i.ToString(), Label = tab.Name, Index = i, MenuLevel = 1 };
                menu.AddMenuSection(section);
                var groups = tab.RibbonGroups.OfType<RibbonGroupObject>().Where(g => g.IsVisible).ToList();
                section.Icon = groups.FirstOrDefault()?.Icon;
                for (var j = 0; j < groups.Count; j++)
                {
                    menu.AddTableToSection(section.Id, new CompactMenuTableGroup
                    {
                        Id = section.Id + "." + groups[j].TableNo, TblNo = groups[j].TableNo, Label = groups[j].Name, Icon = groups[j].Icon, Index = j, MenuLevel = 2
                    });
                }
            }
            return menu;
        }

        #endregion

        #region Not offered by this server

        public string LoadScriptRoot(string installId, string id) => throw new NotSupportedException();
        public string LoadScriptContent(string installId, string id) => throw new NotSupportedException();
        public ScriptAndName[] LoadScriptRootOptimized(string installId, string id) => throw new NotSupportedException();
        public string[] FilterScriptList(string installId, string[] scriptlist) => throw new NotSupportedException();
        public void SaveFunction(Script f, bool saveBothTexts) => throw new NotSupportedException();
        public Script FillScript(Script f) => throw new NotSupportedException();
        public void RenameScript(Script script, String prevFunctionName) => throw new NotSupportedException();
        public bool RevertFunction(Script f) => throw new NotSupportedException();
        public string[] ScriptList(string installId) => throw new NotSupportedException();
        public string[] ListScriptsInSubdirAllPackages(string folderRelativeName, ScriptSearchOptions option) => throw new NotSupportedException();
        public void DeleteScript(Script s) => throw new NotSupportedException();
        public void MoveScript(Script script, string newParentPath) => throw new NotSupportedException();
        public void DeleteScriptFolder(string packageNs) => throw new NotSupportedException();
        public void CopyScriptFolder(ScriptFolder newScriptFolder, ScriptFolder pckToCopy, ScriptFolder parent) => throw new NotSupportedException();
        public void SaveScriptFolder(ScriptFolder scriptFolder, string prevNamespace) => throw new NotSupportedException();
        public List<string> FindRules(string expressionString, bool isExpressionSearch, ScriptSearchOptions option, List<int> packageList) => throw new NotSupportedException();
        public Dictionary<string, List<string>> MultiFindRules(List<string> expressionString, bool isExpressionSearch, ScriptSearchOptions option, List<int> packageList) => throw new NotSupportedException();
        public List<string> CompileUsageCollection(string targetScriptName, bool searchLibReferences) => throw new NotSupportedException();
        public string[] LoadCompleteScriptList(string installId) => throw new NotSupportedException();
        public List<ScriptTreeVertex> LoadCompleteScriptTree() => throw new NotSupportedException();
        public Dictionary<string, ScriptFolderWithScripts> LoadSpecificScriptFolder(string folderFullName) => throw new NotSupportedException();
        public Dictionary<string, ScriptFolderWithScripts> LoadScriptFolderFromAllPackages(string folderRelativeName) => throw new NotSupportedException();
        public ScriptTreeVertex LoadSpecificScriptTree(string folderFullName) => throw new NotSupportedException();
        public IReadOnlyList<IApiFunctionDefinition> InternalLoadLibDefinitions(string installId, BrickScope filterByScope) => throw new NotSupportedException();
        public IReadOnlyList<IApiFunctionDefinition> LoadAllExternalAssemblyDefinitions(string installId) => throw new NotSupportedException();
        public System.Collections.Generic.IReadOnlyList<RuleCallApiDefinition> LoadLibDefinitionsFromDirectory(string installId, string packageDirectory, int packageId) => throw new NotSupportedException();
        public void AutocorrectAllRulesAndFolders(string installId) => throw new NotSupportedException();
        public object InternalExecuteRuleServerSide(string callerRuleName, string ruleName, params KeyValuePair<string, object>[] arguments) => throw new NotSupportedException();
        public void FindAndCorrectAllOrphanedUserScripts(string installId) => throw new NotSupportedException();
        public string RewriteAllXmlToScript(string installId) => throw new NotSupportedException();
        public IErrorLogEntry[] RetrieveLogMessage() => throw new NotSupportedException();
        public void ValidateQuerySql(string sql) => throw new NotSupportedException();
        public void ValidateNonQuerySql(string sql) => throw new NotSupportedException();
        public UserLockInfo AcquireCustomizerLock(LockType lockType, string identifier) => throw new NotSupportedException();
        public void ReleaseCustomizerLock(LockType lockType, string identifier) => throw new NotSupportedException();
        public void InternalReleaseAllCustomizerLock(Guid token) => throw new NotSupportedException();
        public void MarkTestExecution(string testName) => throw new NotSupportedException();
        public void RemoveTestExecutionMark() => throw new NotSupportedException();
        public List<string> GetCompareUnitTestList() => throw new NotSupportedException();
        public List<string> GetUnitTestList() => throw new NotSupportedException();
        public UnitTestResult ExecuteServerUnitTest(string name) => throw new NotSupportedException();
        public bool CheckWebCsrfToken(string csrfToken) => throw new NotSupportedException();
        public string RefreshWebCsrfToken(string csrfToken) => throw new NotSupportedException();
        public void RemoveWebCsrfToken(string initCsrfToken) => throw new NotSupportedException();
        public CompactMenuSection GetCompactPageMenu(string sectionId, int objTblNo, int transTblNo, int pageType, bool web) => throw new NotSupportedException();

        #endregion
    }
}
