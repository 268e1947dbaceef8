/*
 * Implements IProcessApi by handing every call to an injected proxy's FakeInvoke, passing the
 * method's own name as a string literal followed by its arguments in declaration order. Results
 * are cast back to the declared return type, and void methods drop whatever the proxy returns.
 * ScriptAndName is a small serializable record of a script id, a compression string and a flag,
 * used as the element type of LoadScriptRootOptimized. No member adds logic of its own, so
 * behaviour depends entirely on the proxy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZalroNor.APIDefinition;
using ZalroNor.Error;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Framework.Common;
using CyroTix.Process.Lib.Cache;
using CyroTix.Process.Lib.Compact;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Locking;
using CyroTix.Process.Lib.Packages;
using CyroTix.Process.Lib.Server.Impl;
using CyroTix.Server.Network.Lib.Callable;
using Unity;

namespace CyroTix.Process.Lib.Server
{
    /// <summary>
    /// DebuggerDisplay shows the id and the IsScr flag; IsScr defaults to false when the
    /// constructor is called with two arguments.
    /// </summary>
    [Serializable, DebuggerDisplay("Script: {Id}/{IsScr}")]
    public sealed class ScriptAndName
    {
        public string Id;

        public string CompressionString { get; set; }

        public bool IsScr;

        public ScriptAndName(string id, string c, bool isScr = false)
        {
            Id = id;
            CompressionString = c;
            IsScr = isScr;
        }
    }

    /// <summary>
    /// In every member the string literal equals the method name, so renaming a method means
    /// changing its literal as well.
    /// </summary>
    public class ProcessApiMockUp : IProcessApi
    {
        /// <summary>
        /// Stored as given and used by every call, so it must be non-null before the first call.
        /// </summary>
        private readonly IProxy _proxy;

        public ProcessApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public string LoadScriptRoot(string installId, string id)
        {
            // A null result passes through the string cast unchanged; a result of another type
            // throws InvalidCastException.
            return (string)_proxy.FakeInvoke("LoadScriptRoot", installId, id);
        }

        public string LoadScriptContent(string installId, string id)
        {
            return (string)_proxy.FakeInvoke("LoadScriptContent", installId, id);
        }

        public ScriptAndName[] LoadScriptRootOptimized(string installId, string id)
        {
            // Cast to ScriptAndName[], the record type declared above.
            return (ScriptAndName[])_proxy.FakeInvoke("LoadScriptRootOptimized", installId, id);
        }

        public bool ScriptExists(string installId, string id)
        {
            // Unboxing to bool throws NullReferenceException if the proxy returns null, and
            // InvalidCastException for any other type.
            return (bool)_proxy.FakeInvoke("ScriptExists", installId, id);
        }

        public string[] FilterScriptList(string installId, string[] scriptlist)
        {
            return (string[])_proxy.FakeInvoke("FilterScriptList", installId, scriptlist);
        }

        public void SaveFunction(Script f, bool saveBothTexts)
        {
            // The proxy's return value is ignored; only an exception from the proxy reaches the
            // caller.
            _proxy.FakeInvoke("SaveFunction", f, saveBothTexts);
        }

        public Script FillScript(Script f)
        {
            // Returns whatever object the proxy supplies, which need not be the instance passed
            // in.
            return (Script)_proxy.FakeInvoke("FillScript", f);
        }

        public ScriptProperties GetScriptProperties(Script script)
        {
            return (ScriptProperties)_proxy.FakeInvoke("GetScriptProperties", script);
        }

        public ScriptCache LoadScripts(ScriptScope targetScope)
        {
            return (ScriptCache)_proxy.FakeInvoke("LoadScripts", targetScope);
        }

        public string ScriptsHash(ScriptScope targetScope)
        {
            return (string)_proxy.FakeInvoke("ScriptsHash", targetScope);
        }

        public void RenameScript(Script script, string prevFunctionName)
        {
            _proxy.FakeInvoke("RenameScript", script, prevFunctionName);
        }

        public bool RevertFunction(Script f)
        {
            return (bool)_proxy.FakeInvoke("RevertFunction", f);
        }

        public string[] ScriptList(string installId)
        {
            return (string[])_proxy.FakeInvoke("ScriptList", installId);
        }

        public string[] ListScriptsInSubdirAllPackages(string folderRelativeName, ScriptSearchOptions option)
        {
            return (string[])_proxy.FakeInvoke("ListScriptsInSubdirAllPackages", folderRelativeName, option);
        }

        public void DeleteScript(Script s)
        {
            _proxy.FakeInvoke("DeleteScript", s);
        }

        public void MoveScript(Script script, string newParentPath)
        {
            _proxy.FakeInvoke("MoveScript", script, newParentPath);
        }

        public void DeleteScriptFolder(string packageNs)
        {
            _proxy.FakeInvoke("DeleteScriptFolder", packageNs);
        }

        public void CopyScriptFolder(ScriptFolder newScriptFolder, ScriptFolder pckToCopy, ScriptFolder parent)
        {
            _proxy.FakeInvoke("CopyScriptFolder", newScriptFolder, pckToCopy, parent);
        }

        public void SaveScriptFolder(ScriptFolder scriptFolder, string prevNamespace)
        {
            _proxy.FakeInvoke("SaveScriptFolder", scriptFolder, prevNamespace);
        }

        public List<string> FindRules(string expressionString, bool isExpressionSearch, ScriptSearchOptions option,
            List<int> packageList)
        {
            return (List<string>)_proxy.FakeInvoke("FindRules", expressionString, isExpressionSearch, option,
                packageList);
        }

        public Dictionary<string, List<string>> MultiFindRules(List<string> expressionString, bool isExpressionSearch,
            ScriptSearchOptions option, List<int> packageList)
        {
            return (Dictionary<string, List<string>>)_proxy.FakeInvoke("MultiFindRules", expressionString,
                isExpressionSearch, option, packageList);
        }

        public List<string> CompileUsageCollection(string targetScriptName, bool searchLibReferences)
        {
            return (List<string>)_proxy.FakeInvoke("CompileUsageCollection", targetScriptName, searchLibReferences);
        }

        public string[] LoadCompleteScriptList(string installId)
        {
            return (string[])_proxy.FakeInvoke("LoadCompleteScriptList", installId);
        }

        public List<ScriptTreeVertex> LoadCompleteScriptTree()
        {
            // Takes no arguments, so FakeInvoke receives only the name.
            return (List<ScriptTreeVertex>)_proxy.FakeInvoke("LoadCompleteScriptTree");
        }

        public Dictionary<string, ScriptFolderWithScripts> LoadSpecificScriptFolder(string folderFullName)
        {
            // Cast to a dictionary keyed by string; a result of a different dictionary type throws
            // InvalidCastException.
            return (Dictionary<string, ScriptFolderWithScripts>)_proxy.FakeInvoke("LoadSpecificScriptFolder",
                folderFullName);
        }

        public Dictionary<string, ScriptFolderWithScripts> LoadScriptFolderFromAllPackages(string folderRelativeName)
        {
            return (Dictionary<string, ScriptFolderWithScripts>)_proxy.FakeInvoke("LoadScriptFolderFromAllPackages",
                folderRelativeName);
        }

        public ScriptTreeVertex LoadSpecificScriptTree(string folderFullName)
        {
            return (ScriptTreeVertex)_proxy.FakeInvoke("LoadSpecificScriptTree", folderFullName);
        }

        public IReadOnlyList<IApiFunctionDefinition> LoadLibDefinitions(string installId, BrickScope scope)
        {
            return (IReadOnlyList<IApiFunctionDefinition>)_proxy.FakeInvoke("LoadLibDefinitions", installId, scope);
        }

        public IReadOnlyList<IApiFunctionDefinition> InternalLoadLibDefinitions(string installId,
            BrickScope filterByScope = BrickScope.Gui | BrickScope.Always | BrickScope.Server | BrickScope.Mobile)
        {
            // The default filter combines the four scope flags Gui, Always, Server and Mobile;
            // callers through IProcessApi get that interface's default instead, because C# takes
            // optional values from the static type at the call site, and the chosen value is
            // always passed on explicitly.
            return (IReadOnlyList<IApiFunctionDefinition>)_proxy.FakeInvoke("InternalLoadLibDefinitions", installId,
                filterByScope);
        }

        public IReadOnlyList<IApiFunctionDefinition> LoadAllExternalAssemblyDefinitions(string installId)
        {
            return (IReadOnlyList<IApiFunctionDefinition>)_proxy.FakeInvoke("LoadAllExternalAssemblyDefinitions",
                installId);
        }

        public IReadOnlyList<RuleCallApiDefinition> LoadLibDefinitionsFromDirectory(string installId,
            string packageDirectory, int packageId)
        {
            // The cast targets IReadOnlyList<RuleCallApiDefinition>, unlike the other definition
            // loaders, which cast to IReadOnlyList<IApiFunctionDefinition>.
            return (IReadOnlyList<RuleCallApiDefinition>)_proxy.FakeInvoke("LoadLibDefinitionsFromDirectory", installId,
                packageDirectory, packageId);
        }

        public void AutocorrectAllRulesAndFolders(string installId)
        {
            _proxy.FakeInvoke("AutocorrectAllRulesAndFolders", installId);
        }

        public object InternalExecuteRuleServerSide(string callerRuleName, string ruleName,
            KeyValuePair<string, object>[] arguments)
        {
            // The result is returned uncast as object, so the caller handles its type.
            return _proxy.FakeInvoke("InternalExecuteRuleServerSide", callerRuleName, ruleName, arguments);
        }

        public void FindAndCorrectAllOrphanedUserScripts(string installId)
        {
            _proxy.FakeInvoke("FindAndCorrectAllOrphanedUserScripts", installId);
        }

        public string RewriteAllXmlToScript(string installId)
        {
            return (string)_proxy.FakeInvoke("RewriteAllXmlToScript", installId);
        }

        public IErrorLogEntry[] RetrieveLogMessage()
        {
            // Cast to an array of IErrorLogEntry; no argument is sent.
            return (IErrorLogEntry[])_proxy.FakeInvoke("RetrieveLogMessage");
        }

        public void ValidateQuerySql(string sql)
        {
            _proxy.FakeInvoke("ValidateQuerySql", sql);
        }

        public void ValidateNonQuerySql(string sql)
        {
            _proxy.FakeInvoke("ValidateNonQuerySql", sql);
        }

        public UserLockInfo AcquireCustomizerLock(LockType lockType, string identifier)
        {
            // Lock type and identifier are forwarded unchanged; the result is cast to
            // UserLockInfo, and null passes through.
            return (UserLockInfo)_proxy.FakeInvoke("AcquireCustomizerLock", lockType, identifier);
        }

        public void ReleaseCustomizerLock(LockType lockType, string identifier)
        {
            _proxy.FakeInvoke("ReleaseCustomizerLock", lockType, identifier);
        }

        public void InternalReleaseAllCustomizerLock(Guid token)
        {
            _proxy.FakeInvoke("InternalReleaseAllCustomizerLock", token);
        }

        public void MarkTestExecution(string testName)
        {
            _proxy.FakeInvoke("MarkTestExecution", testName);
        }

        public void RemoveTestExecutionMark()
        {
            _proxy.FakeInvoke("RemoveTestExecutionMark");
        }

        public List<string> GetCompareUnitTestList()
        {
            return (List<string>)_proxy.FakeInvoke("GetCompareUnitTestList");
        }

        public List<string> GetUnitTestList()
        {
            return (List<string>)_proxy.FakeInvoke("GetUnitTestList");
        }

        public UnitTestResult ExecuteServerUnitTest(string name)
        {
            // The result is cast to UnitTestResult, the serializable record of one test's outcome,
            // message and duration.
            return (UnitTestResult)_proxy.FakeInvoke("ExecuteServerUnitTest", name);
        }

        public string InitWebCsrfToken()
        {
            // These CSRF token members only forward strings; no token is created, checked or
            // stored in this class.
            return (string)_proxy.FakeInvoke("InitWebCsrfToken");
        }

        public bool CheckWebCsrfToken(string csrfToken)
        {
            return (bool)_proxy.FakeInvoke("CheckWebCsrfToken", csrfToken);
        }

        public string RefreshWebCsrfToken(string csrfToken)
        {
            return (string)_proxy.FakeInvoke("RefreshWebCsrfToken", csrfToken);
        }

        public void RemoveWebCsrfToken(string initCsrfToken)
        {
            _proxy.FakeInvoke("RemoveWebCsrfToken", initCsrfToken);
        }

        public CompactMainMenu GetCompactOverviewMenu(bool web)
        {
            return (CompactMainMenu)_proxy.FakeInvoke("GetCompactOverviewMenu", web);
        }

        public CompactMenuSection GetCompactPageMenu(string sectionId, int objTblNo, int transTblNo, int pageType,
            bool web)
        {
            // Section id, both table numbers, page type and the web flag are forwarded in this
            // order.
            return (CompactMenuSection)_proxy.FakeInvoke("GetCompactPageMenu", sectionId, objTblNo, transTblNo,
                pageType, web);
        }
    }
}
