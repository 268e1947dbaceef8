/*
 * Runs mobile rules (compiled scripts) by name. The single-script path maps the name, copies the
 * caller's context, adds the rule name and package id to the copy, stores argument pairs in a
 * shared ParameterContext, and loads, compiles and runs the source through IScriptSourceLoader and
 * ICompilerService. The table-aware path builds candidate script names for each package in
 * SortedPackageIdList and runs the first existing candidate per package through the single-script
 * path. Results are collected per package, and a stop signal or a stopping rule can cut the walk
 * short. Package lists come lazily from the admin API, and one static instance is kept.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using ZalroNor.Debugger;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Util.Performance;
using AppContext = ZalroNor.Context.Impl.DictionaryAppContext;

namespace ZalroNor
{
    /// <summary>
    /// AppRuntime implementation for Mobile Application Projects
    /// </summary>
    public sealed class AppRuntimeMobile : IAppRuntime
    {
        /// <summary>
        /// Set by the first Instance call; later calls return it whatever install id they pass.
        /// </summary>
        private static AppRuntimeMobile _instance = null;

        /// <summary>
        /// Matches a leading run of digits and a dot, such as "7." at the start of
        /// "7.R100447.ComputeRounding".
        /// </summary>
        private static Regex RuleNamePackageId = new Regex("^[0-9]+\\.");

        private Dictionary<string, string> _ruleSource = new Dictionary<string, string>();

        /// <summary>
        /// initializes a new Runtime Object with the specified installation id as "environment"
        /// </summary>
        /// <param name="installId"></param>
        /// <exception cref="T:System.ArgumentException">when installId is null or empty</exception>
        public AppRuntimeMobile(string installId)
        {
            // The install id is only validated, not stored; package lists are later loaded for the
            // install id of the thread's security token.
            if (string.IsNullOrEmpty(installId))
                throw new ArgumentException("installid on securitytoken cannot be null");
        }

        /// <summary>
        /// Executes the specified rule id with the given execution context and a number of optional parameters
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="context"></param>
        /// <param name="arguments">optional parameters for the rule. The number of arguments has to be even and each pair consists of a name followed by the parameter
        /// e.g. ("Table", 777, "ReTable", 2) would create two global parameters as follows; Table = 777; ReTable = 2 </param>
        /// <returns></returns>
        public object Execute(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, params object[] arguments)
        {
            // No stopping rule and not all results: every package runs, and the result of the
            // first package that had a script is returned.
            return ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, false, false, false, arguments);
        }

        public object Execute(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool stoppingRule, bool continueOnFalse,
            bool getAllResults, params object[] arguments)
        {
            // Passes all flags through unchanged; with getAllResults the result is a List<object>
            // of every executed rule's result.
            return ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, stoppingRule, continueOnFalse, getAllResults, arguments);
        }

        public object Execute(string id, IAppContext context, params object[] arguments)
        {
            // Runs exactly one script with no per-package search.
            return ExecuteInternal(id, context, arguments);
        }

        /// <summary>
        /// Resolves the specified script and executes it with the given context and parameters
        /// </summary>
        /// <param name="id">the full specified script name to execute, ie: "7.R100447.ComputeRounding"</param>
        /// <param name="context">the context to execute the rule in</param>
        /// <param name="arguments">local, optional arguments to the rule, these should be supplied in pairs, thats is: A "key" element with the name of the argument and then the argument itself, ie ("A", 1). There can be an arbitrary number of arguments which cannot be smaller than zero or uneven.</param>
        /// <returns>the result of the specified rule</returns>
        private object ExecuteInternal(string id, IAppContext context, params object[] arguments)
        {
            // check, ob falsche Namen durch gemappte Namen ersetzt werden müssen (im mobile gibt es keine ObjRule, ...)
            id = MapRuleName(id);

            // The watch is disposed at the end of the using block, so it also covers the early
            // null return when no source is found.
            using (new AppWatch(AppCounter.ScriptExecuteTime, AppCounter.ScriptExecuteCounter, "Rule: " + id + " took: "))
            {
                //use a copy of the given rulecontext to enable passing global executioncontext in this method
                var retContext = new AppContext();
                // The rule name and package id are added to this copy rather than to the caller's
                // context.
                retContext.Include(context);

                retContext.Add(id, RuleArgNames.RuleName, Context.Side.Server);

                // Parameters live in the caller's context. On first use a ParameterContext is
                // created there, so later calls sharing that context use the same parameter set.
                var pCtx = context.Find(RuleArgNames.RuleParameters) as ParameterContext;
                if (pCtx == null)
                {
                    pCtx = new ParameterContext();
                    context.Add(pCtx, RuleArgNames.RuleParameters, Context.Side.Server);
                }

                if (arguments != null && arguments.Length > 0)
                {
                    // Arguments must come in name/value pairs: ("Table", 777) becomes
                    // pCtx.Add(777, "Table"). An odd count makes arguments[i + 1] run past the end
                    // and throw, and a key that is not a string becomes null.
                    for (var i = 0; i < arguments.Length; i += 2)
                    {
                        string key = arguments[i] as string;
                        var value = arguments[i + 1];

                        pCtx.Add(value, key);
                    }
                }

                int packageId;
                // The package id is the first dot-separated part: "7.R100447.ComputeRounding"
                // gives 7, and a non-numeric first part such as "System" gives 0.
                if (int.TryParse(id.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(), out packageId))
                    retContext.Add(packageId, RuleArgNames.PackageId, Context.Side.Server);
                else
                    retContext.Add(0, RuleArgNames.PackageId, Context.Side.Server);

                var scriptSource = UnityBase.Resolve<IScriptSourceLoader>().Load(id);
                // A script unknown to the loader yields null and nothing is compiled.
                if (scriptSource == null)
                {
                    return null;
                }

                // Compiles the loaded source and runs it with the prepared copy of the context
                // under the mapped id.
                return UnityBase.Resolve<ICompilerService>().Compile(scriptSource).Run(retContext, id);
            }
        }

        public void ClearCache(bool clearOnAllClients = false)
        {
        }

        public static bool InstanceExists(string installId)
        {
            // Returns true for every install id without looking at _instance.
            return true;
        }

        public static AppRuntimeMobile Instance(string installId)
        {
            // The install id is used only when no instance exists yet. On that first call a null
            // or empty id throws ArgumentException from the constructor.
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new AppRuntimeMobile(installId);

            return _instance;
        }

        public static AppRuntimeMobile Instance()
        {
            var securityToken = SecurityToken.FromThread();
            // Takes the install id from the security token of the current thread.
            return Instance(securityToken.InstallId);
        }

        public static AppRuntimeMobile Instance(SecurityToken token)
        {
            return Instance(token.InstallId);
        }

        /// <summary>
        /// for legacy code: Execute a SubRule, which is def in datatype1000, p.ex. CCurrencySubRoutines
        /// </summary>
        /// <param name="id">rule name</param>
        /// <param name="context">rule context</param>
        /// <param name="arguments">rule arguments</param>
        /// <returns>result of the sub rule</returns>
        public object ExecuteBaseOrSubRule(string id, IAppContext context, KeyValuePair<string, object>[] arguments)
        {
            // Flattens the pairs into the alternating name/value layout ExecuteInternal reads:
            // [("A",1),("B",2)] becomes ["A",1,"B",2].
            var temp = new object[arguments.Length * 2];
            for (var i = 0; i < arguments.Length; i++)
            {
                temp[i * 2] = arguments[i].Key;
                temp[i * 2 + 1] = arguments[i].Value;
            }

            return ExecuteBaseOrSubRule(id, context, temp);
        }

        /// <summary>
        /// Execute a BaseRule, which is def in System, p.ex. CCurrencySubRoutines
        /// </summary>
        /// <param name="id">rule name</param>
        /// <param name="context">rule context</param>
        /// <param name="arguments">rule arguments</param>
        /// <returns>result of the sub rule</returns>
        public object ExecuteBaseOrSubRule(string id, IAppContext context, params object[] arguments)
        {
            // Replaces the six characters of "System" with package 0: "System.X.Y" becomes
            // "0.X.Y".
            if (id.StartsWith("System"))
                id = "0" + id.Substring(6);

            // Goes to the single-script path, so no package search happens.
            return Execute(id, context, arguments);
        }

        public bool ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool continueOnFalse,
            params object[] arguments)
        {
            // The name of the breaking script is discarded by this overload.
            string dummy;
            return ExecuteWithStop(objTblNo, transTblNo, id, context, isUTrans, continueOnFalse, out dummy, arguments);
        }

        public bool ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool continueOnFalse,
            out string breakingRuleName, params object[] arguments)
        {
            breakingRuleName = null;
            // A Tuple comes back only when the walk stopped early: a rule result matched
            // continueOnFalse, or package 1 signalled a package stop. Otherwise the first result
            // comes back as is.
            var res = ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, true, continueOnFalse, false, arguments);
            if (res is Tuple<object, string>)
            {
                var t = res as Tuple<object, string>;
                breakingRuleName = t.Item2;
                // Item2 is the full name of the script that stopped the walk. Item1, its result,
                // is turned into a bool by ReturnToBool.
                return Util.Helper.ReturnToBool(t.Item1);
            }
            else
                return Util.Helper.ReturnToBool(res);
        }

        public object ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, params object[] arguments)
        {
            // With continueOnFalse true, the walk stops at the first rule whose result converts to
            // true; that raw result is returned without the script name.
            var result = ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, true, true, false, arguments);
            var t2 = result as Tuple<object, string>;
            if (t2 != null)
            {
                return t2.Item1;
            }

            return result;
        }

        private object ExecuteInternal(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool stoppingRule,
            bool continueOnFalse, bool returnAllResults, params object[] arguments)
        {
            using (new AppWatch(AppCounter.ExecuteInternalTime, AppCounter.ExecuteInternalCounter))
            {
                // Mapping first means the split below sees the "Custom" or "Compact" part inserted
                // by MapRuleName.
                id = MapRuleName(id);
                var collectedResults = new List<object>();
                var scriptNameList = new List<string>();

                // For "7.Mobile.Custom.Orders.Save" this gives the name "Save" and the suffix
                // ".Mobile.Custom.Orders". The suffix is later prefixed with each package id.
                var splittedId = SplitRulename(id);
                var callingScriptId = splittedId.Item1;
                var callingScriptName = splittedId.Item2;
                var searchSuffix = splittedId.Item3; // der Suffix, der angehängt wird, um alle Packages abzuarbeiten

                // Tracks whether any package has run yet, so firstResult holds the result of the
                // first package that had a script.
                var first = false;
                object firstResult = null;

                // These path fragments stay empty unless objTblNo is given; they are inserted
                // between the package prefix and the script name.
                string searchPathObCatDataSet = "";
                string searchPathObCatRule = "";
                string searchPathUTransDataset = "";
                string searchPathUTransRule = "";
                string searchPathTransDataset = "";
                string searchPathTransRule = "";

                // With only an object table, e.g. objTblNo 3 and name "Save", the candidates are
                // ".#ObjCat#.#ObjCat3#.Save" (table-specific) and then ".#ObjCat#.Save" (generic).
                if (objTblNo.HasValue && !transTblNo.HasValue)
                {
                    searchPathObCatDataSet = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#." + callingScriptName;
                    searchPathObCatRule = ".#ObjCat#." + callingScriptName;
                }
                else if (!objTblNo.HasValue && transTblNo.HasValue)
                    throw new ArgumentException("objTblNo has to be supplied if transTblNo is used");
                else
                {
                    // With both tables, isUTrans chooses the "#UTrans#" or "#Trans#" markers. For
                    // objTblNo 3, transTblNo 5 and Trans, the most specific path is
                    // ".#ObjCat#.#ObjCat3#.#Trans#.#Trans5#.Save". With neither table given, all
                    // fragments stay empty and only the plain name is searched.
                    if (objTblNo.HasValue)
                    {
                        if (isUTrans) // UTrans
                        {
                            searchPathUTransDataset = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#UTrans#.#UTrans" + transTblNo.Value + "#." +
                                                      callingScriptName;
                            searchPathTransRule = ".#ObjCat#.#UTrans#.#UTrans" + transTblNo.Value + "#." + callingScriptName;
                            searchPathObCatDataSet = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#UTrans#." + callingScriptName;
                            searchPathObCatRule = ".#ObjCat#.#UTrans#." + callingScriptName;
                        }
                        else // Trans
                        {
                            searchPathUTransDataset = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#Trans#.#Trans" + transTblNo.Value + "#." +
                                                      callingScriptName;
                            searchPathTransRule = ".#ObjCat#.#Trans#.#Trans" + transTblNo.Value + "#." + callingScriptName;
                            searchPathObCatDataSet = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#Trans#." + callingScriptName;
                            searchPathObCatRule = ".#ObjCat#.#Trans#." + callingScriptName;
                        }
                    }
                }

                // Stays null until a rule signals a package stop; after that it lists package ids
                // the loop skips.
                var visitedPackageIdList = default(IList<int>);
                // iterate all packages
                foreach (var packageId in SortedPackageIdList)
                {
                    // Skips packages already covered by a stop signal.
                    if (visitedPackageIdList != null && visitedPackageIdList.Contains(packageId))
                        continue;

                    // Prefixes the package id to the suffix: 7 and ".Mobile.Custom.Orders" give
                    // "7.Mobile.Custom.Orders".
                    var fullScriptIdPart = packageId + searchSuffix;

                    // search in objcat and utrans, only if objtblno defined
                    if (objTblNo.HasValue)
                    {
                        // Candidates are added from most specific to least specific, so the filter
                        // below leaves the most specific existing script at index 0.
                        if (transTblNo.HasValue)
                        {
                            scriptNameList.Add(fullScriptIdPart + searchPathUTransDataset);
                            scriptNameList.Add(fullScriptIdPart + searchPathTransRule);
                            scriptNameList.Add(fullScriptIdPart + searchPathObCatDataSet);
                            scriptNameList.Add(fullScriptIdPart + searchPathObCatRule);
                        }
                        else
                        {
                            scriptNameList.Add(fullScriptIdPart + searchPathObCatDataSet);
                            scriptNameList.Add(fullScriptIdPart + searchPathObCatRule);
                        }
                    }

                    // The plain package-level name is always the last candidate.
                    scriptNameList.Add(fullScriptIdPart + "." + callingScriptName);
                    // Drops names the script loader does not know and keeps the order of the rest.
                    scriptNameList = FilterScriptList(scriptNameList);
                    // A package with no matching script is skipped without adding a result.
                    if (!scriptNameList.Any())
                        continue;

                    //pops the first item and executes until its not found
                    var workingScriptName = scriptNameList[0];
                    // Only the first surviving candidate runs for this package; the remaining
                    // candidates are discarded by the Clear below.
                    scriptNameList.RemoveAt(0);

                    // Goes through the single-script path, which maps the name again (a no-op for
                    // an already mapped name) and sets the rule name and package id for this
                    // script.
                    var ruleResult = Execute(workingScriptName, context, arguments);
                    // One entry per package that had a script, in package order; a null result is
                    // still added.
                    collectedResults.Add(ruleResult);

                    if (!first)
                    {
                        firstResult = ruleResult;
                        first = true;
                    }

                    // A rule can put a PackageProgressionStopper into the context to restrict
                    // which further packages run. When the stop comes from package 1, its result
                    // is returned at once as a Tuple.
                    var ps = context.Find(RuleArgNames.PackageProgressionStop) as CyroTix.AppStack.Util.PackageProgressionStopper;
                    if (ps != null && ps.StopPackageProgression)
                    {
                        // the available packages that will be used are only those that depend on the container, all others are returned
                        if (packageId == 1)
                            return new Tuple<object, string>(ruleResult, workingScriptName);

                        // From the first stop on, the list holds 0 plus the dependencies of each
                        // stopping package, and the check at the top of the loop skips every
                        // listed id.
                        if (visitedPackageIdList == null)
                            visitedPackageIdList = new List<int> { 0 }; // always want to execute system rules, even if they are overridden

                        // Concat adds each stopping package's dependencies to those already
                        // collected, so several stops accumulate.
                        var dependencies = PackageDependencyDict[packageId];
                        visitedPackageIdList = visitedPackageIdList.Concat(dependencies).ToList();
                    }

                    // The list is reused, so it must start empty for the next package.
                    scriptNameList.Clear();

                    // A stopping rule ends the walk when its result, converted by ReturnToBool,
                    // equals continueOnFalse. With false, a falsy result stops; with true, a
                    // truthy one does.
                    if (stoppingRule)
                    {
                        if (Util.Helper.ReturnToBool(ruleResult) == continueOnFalse)
                        {
                            return new Tuple<object, string>(ruleResult, workingScriptName);
                        }
                    }
                }

                // With returnAllResults an empty list is returned when no package had a script;
                // otherwise the first result, or null.
                return returnAllResults ? collectedResults : firstResult;
            }
        }

        /// <summary>
        /// Loaded lazily together with the package id list. An empty dictionary is returned if
        /// loading left the field null.
        /// </summary>
        public IReadOnlyDictionary<int, IReadOnlyList<int>> PackageDependencyDict
        {
            get
            {
                if (_packageDependencyDict == null)
                    CreatePackageLists();

                return _packageDependencyDict ?? new Dictionary<int, IReadOnlyList<int>>();
            }
        }

        /// <summary>
        /// Both fields are filled by CreatePackageLists, the dependency dictionary first, and read
        /// by the lazy getters above and below.
        /// </summary>
        private volatile IReadOnlyList<int> _packageContainerList;
        private volatile IReadOnlyDictionary<int, IReadOnlyList<int>> _packageDependencyDict;

        /// <summary>
        /// Package ids in execution order: 1 first, 0 last, the rest in the order the dependency
        /// dictionary enumerates them.
        /// </summary>
        public IReadOnlyList<int> SortedPackageIdList
        {
            get
            {
                if (_packageContainerList == null)
                    CreatePackageLists();

                return _packageContainerList ?? new List<int>();
            }
        }

        public AppRuntimeDebugger Debugger => null;

        /// <summary>
        /// Splits a rule id into script id, script name and search suffix; the suffix omits the
        /// package id so any package id can be put in front.
        /// </summary>
        public static Tuple<string, string, string> SplitRulename(string id)
        {
            var ary = id.Split('.');
            if (ary.Length > 4)
            {
                // Length of the first three parts plus their three dots, which is the index where
                // the fourth part starts.
                int substrLen = ary[0].Length + ary[1].Length + ary[2].Length + 3;
                // The dot that ends the fourth part: for "7.A.B.C.D.E" the script id is "7.A.B.C"
                // and the name is "D.E", so the name may contain dots.
                int separatorIndex = id.IndexOf('.', substrLen);

                var callingScriptId = id.Substring(0, separatorIndex);
                var callingScriptName = id.Substring(callingScriptId.Length + 1);

                string[] splittedId = callingScriptId.Split('.');
                // The suffix is parts two to four: ".A.B.C" for the example above.
                var searchSuffix = "." + splittedId[splittedId.Length - 3] + "." + splittedId[splittedId.Length - 2] + "." + splittedId[splittedId.Length - 1];

                return new Tuple<string, string, string>(callingScriptId, callingScriptName, searchSuffix);
            }
            else
            {
                int index = id.IndexOf('.');
                index = id.IndexOf('.', index + 1);
                // With four parts, e.g. "7.R100447.X.ComputeRounding", the script id ends at the
                // third dot ("7.R100447.X") and the name is "ComputeRounding".
                var callingScriptId = id.Substring(0, id.IndexOf('.', index + 1));
                var callingScriptName = id.Substring(callingScriptId.Length + 1);

                // The suffix is the two parts before the name: ".R100447.X".
                var searchSuffix = "." + ary[ary.Length - 3] + "." + ary[ary.Length - 2];
                return new Tuple<string, string, string>(callingScriptId, callingScriptName, searchSuffix);
            }
        }

        public List<string> FilterScriptList(List<string> possibleScriptNames)
        {
            var list = new List<string>();
            var scriptSourceLoader = UnityBase.Resolve<IScriptSourceLoader>();

            foreach (var s in possibleScriptNames)
            {
                // Each candidate is lowercased and compared with ScriptList entries by ==, so a
                // match needs an entry equal to the lowercase form.
                if (scriptSourceLoader.ScriptList.Any(x => x == s.ToLower()))
                {
                    list.Add(s);
                }
            }
            // Removes the non-matching names in place and returns the same list instance; order
            // and duplicates among the matches are kept.
            possibleScriptNames.RemoveAll(sn => !list.Contains(sn));
            return possibleScriptNames;
        }

        private void CreatePackageLists()
        {
            // Asks the admin API for the package dependency map of the thread's install id.
            var packageDependencies = CallableFactory.Call<IAdminApi>()
                                          .GetExecutionDependencies(SecurityToken.InstallIdFromThread());
            _packageDependencyDict = packageDependencies;
            // For keys {0, 5, 1, 7} the result is [1, 5, 7, 0]: 0 is moved or added to the end,
            // then 1 to the front.
            var packageIdList = packageDependencies.Select(n => n.Key).ToList();
            packageIdList.Remove(0);
            // Package 0 is always appended last, even when the dependency map has no such key.
            packageIdList.Add(0);

            if (packageIdList.Contains(1))
                packageIdList.Remove(1);
            // Package 1 is always placed first, even when the map lacks it.
            packageIdList.Insert(0, 1); // Master should be loaded first ;)

            _packageContainerList = packageIdList;
        }

        public static int PackageIdFromRuleId(string id)
        {
            // "System.X" gives 0 and "7.X" gives 7; any other non-numeric first part makes
            // int.Parse throw FormatException.
            var packageId = id.Split('.')[0];
            if (packageId == "System")
                return 0;
            return int.Parse(packageId);
        }

        private static string MapRuleName(string id)
        {
            // Splits into at most three parts, so the third part keeps the rest of the name with
            // its dots.
            var ary = id.Split(new[] { '.' }, 3);
            if (ary.Length < 2)
                return id;

            var securityToken = SecurityToken.FromThread();

            // With no security token the ?. yields null, so the non-WebCompact branch is taken.
            if (securityToken?.TokenSource == TokenSource.WebCompact)
            {
                if (ary[1] == "Mobile" && !ary[2].StartsWith("Compact."))
                {
                    // "7.Mobile.Orders.Save" becomes "7.Mobile.Compact.Orders.Save". A name that
                    // already has "Compact." is left as is, so mapping twice changes nothing.
                    return ary[0] + ".Mobile.Compact." + ary[2];
                }
            }
            else
            {
                if (ary[1] == "Mobile" && !ary[2].StartsWith("Custom."))
                {
                    // "7.Mobile.Orders.Save" becomes "7.Mobile.Custom.Orders.Save" for every token
                    // source other than WebCompact.
                    return ary[0] + ".Mobile.Custom." + ary[2];
                }
            }

            return id;
        }

        public void ProfilerEnterBrick(SecurityToken securityToken, string installId, string scriptId, Guid adapterId, string functionIdentifier, string displayName = null)
        {
        }
        public void ProfilerLeaveBrick(SecurityToken securityToken, string installId, string scriptId, Guid adapterId, string functionIdentifier, string displayName = null)
        {
        }

        public List<object> ExecuteAndReturnListOfResults(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, List<object> ifEmpty, params object[] arguments)
        {
            // The walk normally returns a List, even an empty one, which is passed on. ifEmpty is
            // used only when the result is not a List, such as the Tuple returned when package 1
            // stops package progression.
            return (ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, false, false, true, arguments) as List<object>) ?? ifEmpty;
        }

        public bool UserEnabledProfiler => false;
    }
}
