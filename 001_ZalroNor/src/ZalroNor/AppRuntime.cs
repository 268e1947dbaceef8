/*
 * Runs named rules for one install id by searching a cascade of packages for the most specific
 * existing rule variants and executing them, each with a freshly built context. Both public
 * Execute overloads and the ExecuteWithStop, ExecuteAndReturnListOfResults and
 * ExecuteWithStringConcat methods go through ExecuteInternal. ExecuteInternal builds candidate
 * names per package from SortedPackageIdList, narrows them with FilterScriptList, and hands the
 * first match and the remaining candidates to the private Execute. The private Execute fetches the
 * callable, layers a new context over the caller's, enforces the nesting limit, runs the rule and
 * turns unexpected errors into CriticalRuleException. The package order, the dependency map and
 * the set of existing script names are loaded lazily and dropped together by ClearCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using ZalroNor;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using ZalroNor.Debugger;
using ZalroNor.Error;
using ZalroNor.Factory;
using ZalroNor.ServerAPI;
using ZalroNor.Util;

using CyroTix.AppStack;
using CyroTix.AppStack.Util;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Threading;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Vfm.Common.Profiler;

namespace ZalroNor
{
    /// <summary>
    /// AppRuntimeFactory keeps one instance per install id, so every rule run through it shares the
    /// nesting counter, the profiler and the caches below.
    /// </summary>
    public sealed class AppRuntime : IAppRuntime
    {
        /// <summary>
        /// Maximum stack depth for rule executions
        /// </summary>
        public const int MaxStackDepth = 96;

        /// <summary>
        /// Guards _scriptExistsList: FilterScriptList reads it and builds it lazily under this
        /// lock, and ClearCache nulls it under the write side.
        /// </summary>
        private readonly ReaderWriterLockSlim _scriptExistsDictionaryLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Receives enter and leave calls for each rule run by the private Execute, and for bricks
        /// through the public profiler methods.
        /// </summary>
        private readonly AppRuntimeProfiler _profiler = new AppRuntimeProfiler();

        /// <summary>
        /// Package ids in search order, built by CreatePackageLists; null means not loaded yet or
        /// cleared, and the SortedPackageIdList getter then reloads it.
        /// </summary>
        private volatile IReadOnlyList<int> _packageContainerList;

        /// <summary>
        /// Maps a package id to the ids it depends on, from the same load as _packageContainerList;
        /// ExecuteInternal uses an entry when a rule asks to stop package progression.
        /// </summary>
        private volatile IReadOnlyDictionary<int, IReadOnlyList<int>> _packageDependencyDict;

        /// <summary>
        /// Set of existing script names, used only for its keys (the values are null);
        /// FilterScriptList looks candidates up by their lower-case form.
        /// </summary>
        private Dictionary<string, object> _scriptExistsList;

        /// <summary>
        /// Set once in the constructor; it receives the stack trace entries and the exception
        /// warnings.
        /// </summary>
        private AppRuntimeDebugger _debugger;

        // ReSharper disable once NotAccessedField.Local
        private int _stackDepth;

        public AppRuntime(string installId)
        {
            // A null or empty id is rejected before any cache work.
            if (string.IsNullOrEmpty(installId)) throw new ArgumentException("installid on securitytoken cannot be null");

            InstallId = installId;

            // Starts from empty caches and also clears the app stack cache for this install;
            // resetOnAllClients stays false, so no remote call is made.
            ClearCache();

            // Created last, so the debugger gets a runtime whose InstallId is already set.
            _debugger = new AppRuntimeDebugger(installId, this);
        }

        /// <summary>
        /// The installation id this <see cref="IAppRuntime"/> is bound to
        /// </summary>
        public string InstallId { get; private set; }

        /// <summary>
        /// Fixed values: rule logging is off and its path is empty.
        /// </summary>
        public bool LogRules => false;

        public string LogRulePath => string.Empty;

        public IReadOnlyDictionary<int, IReadOnlyList<int>> PackageDependencyDict
        {
            get
            {
                // Lazy load; callers that arrive together may each run CreatePackageLists, and
                // each run overwrites both fields with a fresh result.
                if (_packageDependencyDict == null) CreatePackageLists();

                // If the field is null again when it is read, for example because ClearCache ran
                // in between, an empty map is returned instead of null.
                return _packageDependencyDict ?? new Dictionary<int, IReadOnlyList<int>>();
            }
        }

        public IReadOnlyList<int> SortedPackageIdList
        {
            get
            {
                if (_packageContainerList == null) CreatePackageLists();

                // Uses the same null fallback; an empty search order makes ExecuteInternal run no
                // rule.
                return _packageContainerList ?? new List<int>();
            }
        }

        public void ClearCache(bool resetOnAllClients = false)
        {
            LogWrapper.Write($"{nameof(AppRuntime)} empfängt Befehl {nameof(ClearCache)}", LogCategories.Debug);

            // Only a non-client process forwards the reset to the remote cache API, and only when
            // asked to.
            if (!CallableFactory.IsClient & resetOnAllClients)
            {
                AppCommunicationClientWrapper.GetCaller<IAppStackCacheApi>().ClearCache(InstallId);
            }

            // Nulled under the write lock, so the set does not change while FilterScriptList holds
            // the lock; the next filter call rebuilds it.
            using (new WriteLock(_scriptExistsDictionaryLock))
            {
                _scriptExistsList = null;
            }

            // The package fields are volatile and are simply nulled; the getters reload them on
            // the next access.
            _packageContainerList = null;

            _packageDependencyDict = null;

            // Also clears the app stack's own cache for this install.
            AppStackFactory.Instance(InstallId).ClearCache();
        }

        /// <summary>
        /// Holt die Namesliste aller Packages, auf denen das zentrale Package im System basiert.
        /// </summary>
        private void CreatePackageLists()
        {
            // Dependencies are requested for the install id on the calling thread's security
            // token, and the map's keys become the package search order.
            var depsList = CallableFactory.Call<IAdminApi>().GetExecutionDependencies(SecurityToken.InstallIdFromThread());
            _packageDependencyDict = depsList;
            var packageIdList = depsList.Select(n => n.Key).ToList();
            // entfernen der System (0)
            packageIdList.Remove(0);
            // verschieben der System (0) nach ganz Hinten in der Liste
            packageIdList.Add(0);
            // entfernen der work-Package (1), falls vorhanden
            if (packageIdList.Contains(1)) packageIdList.Remove(1);
            // work-Package (1) an den Anfang der Liste setzen
            packageIdList.Insert(0, 1);
            // Example: keys 0, 3, 1, 7 give 3, 1, 7 after removing 0, then 3, 1, 7, 0, then 3, 7,
            // 0, and finally 1, 3, 7, 0; package 1 is always first and 0 always last, even when
            // the map lacks them.
            _packageContainerList = packageIdList;
        }

        /// <summary>
        /// Runs exactly one resolved rule name. context is the caller's, baseRules are the
        /// remaining lower-priority candidates, ruleAllocation carries the object table, the
        /// transaction table and the UTrans flag, and arguments are alternating name/value pairs.
        /// </summary>
        private object Execute(string ruleId, IAppContext context, List<string> baseRules, Tuple<int, int?, bool> ruleAllocation, params object[] arguments)
        {
            // ReSharper disable once UseObjectOrCollectionInitializer
            using (new AppWatch(AppCounter.ScriptExecuteTime, AppCounter.ScriptExecuteCounter))
            {
                using (new MainCultureSwitch()) // make sure the main is set
                {
                    // Only a DictionaryAppContext carries the id of the thread that stamped it;
                    // other context types skip the check.
                    var mti = (context as DictionaryAppContext)?.ManagedThreadId;

                    // A context stamped on a different thread is rejected, so a rule's context
                    // cannot be carried into another thread and run there.
                    if (mti != null && mti.Value != Thread.CurrentThread.ManagedThreadId)
                    {
                        throw new ThreadStateException("no multithreading within rules allowed");
                    }

                    try
                    {
                        long performance = 0;

                        // parameterloses call, nur für zeitmessung
                        // hält zum cachen die module im memory
                        var sc = AppStackFactory.Instance(InstallId);
                        // This first GetCallable is only timed: its ticks go into the compilation
                        // counters and into performance, which is handed to the profiler below.
                        using (var aw = new AppWatch(AppCounter.CompilationTime, AppCounter.CompilationCounter))
                        {
                            sc.GetCallable(ruleId);
                            performance += aw.ElapsedTicks;
                        }

                        // Call site identifier read from the caller's context for the profiler; it
                        // is null when context is null.
                        var funcIdentifier = context?.Find<string>(RuleArgNames.LibBrickCallSite);

                        // Second lookup, which supplies the callable that is actually run.
                        var rule = sc.GetCallable(ruleId);

                        // Each run gets its own context that includes the caller's; this rule's
                        // name, package id, base rules, allocation and parameters are then added
                        // to it.
                        var newContext = new DictionaryAppContext();
                        newContext.Include(context);
                        newContext.Add(ruleId, RuleArgNames.RuleName, Context.Side.Server);
                        int packageId;
                        // The text before the first dot is the package id: "12.checkin.x" adds 12,
                        // while a non-numeric prefix adds no package id.
                        if (int.TryParse(ruleId.Split(new[] { '.' }, 2)[0], out packageId))
                        {
                            newContext.Add(packageId, RuleArgNames.PackageId, Context.Side.Server);
                        }

                        // Wrapped only when ExecuteInternal passed an allocation, which happens
                        // when an object table was given; otherwise null is stored under
                        // RuleAllocation.
                        var realRuleAllocationInstance = ruleAllocation != null ? new Util.IChangedHelper.RuleAllocationWrapper(ruleAllocation) : null;

                        if (baseRules != null)
                        {
                            // Only ExecuteInternal passes base rules; ExecuteBaseOrSubRule passes
                            // null, and then nothing is added here.
                            newContext.Add(new Util.IChangedHelper.BaseRuleNameCollection(baseRules), RuleArgNames.RuleBaseName, Context.Side.ServerAndClient);
                        }

                        newContext.Add(realRuleAllocationInstance, RuleArgNames.RuleAllocation, Context.Side.ServerAndClient);

                        // If Find returns an existing ParameterContext, for example one included
                        // from the caller, the arguments are added to that one; otherwise a new
                        // one is registered for this run.
                        var b = newContext.Find(RuleArgNames.RuleParameters) as ParameterContext;
                        if (b == null)
                        {
                            b = new ParameterContext();
                            newContext.Add(b, RuleArgNames.RuleParameters, Context.Side.Server);
                        }

                        if (arguments != null && arguments.Length > 0)
                        {
                            // arguments must hold an even number of items, with index i the name
                            // and i + 1 the value: ["qty", 5, "doc", d] adds 5 under qty and d
                            // under doc. An odd count makes arguments[i + 1] throw, and a
                            // non-string name is added with a null key.
                            for (var i = 0; i < arguments.Length; i += 2)
                            {
                                var key = arguments[i] as string;
                                var value = arguments[i + 1];
                                b.Add(value, key);
                            }
                        }

                        // Stamps the current thread, so a nested Execute on another thread fails
                        // the check above.
                        newContext.ManagedThreadId = Thread.CurrentThread.ManagedThreadId;

                        // Incremented before the check and undone in the finally block, so the
                        // count stays balanced even when the limit throws. With the limit of 96
                        // the 97th nested rule fails, and the outer catch wraps that error in a
                        // CriticalRuleException.
                        _stackDepth++;
                        // The previous current-rule name is saved, so the finally block restores
                        // it whether this rule returns or throws.
                        var lastRule = AppStatistics.CurrentRule;
                        AppStatistics.CurrentRule = ruleId;
                        try
                        {
                            if (_stackDepth > MaxStackDepth)
                            {
                                throw new Exception($"maximum stack depth of: {MaxStackDepth} reached");
                            }

                            // Receives the compilation ticks and the call site found above.
                            _profiler.ProfilerEnterRule(ruleId, performance, funcIdentifier);

                            using (new RuleWatch(ruleId))
                            {
                                // The rule's return value passes through both finally blocks
                                // unchanged.
                                return rule.Run(newContext);
                            }
                        }
                        finally
                        {
                            _profiler.ProfilerLeaveRule(ruleId);

                            _stackDepth--;
                            AppStatistics.CurrentRule = lastRule;
                        }
                    }
                    catch (CriticalRuleException critical)
                    {
                        // Adds this rule's name to the exception's call stack and drops duplicates
                        // while keeping first-seen order, so the list grows as the error passes
                        // each outer Execute; for example ["5.a.x"] becomes ["5.a.x", "5.a.y"].
                        critical.Callstack = new List<string>(critical.Callstack) { ruleId }.Distinct().ToArray();
                        throw;
                    }
                    catch (RuleException)
                    {
                        // Rule, unit test, missing-rule and locking exceptions pass through
                        // unchanged, without logging or wrapping.
                        throw;
                    }
                    catch (UnitTestMarkAsNonExecutableException)
                    {
                        throw;
                    }
                    catch (UnitTestAssertException)
                    {
                        throw;
                    }
                    catch (RuleNotFoundException)
                    {
                        throw;
                    }
                    catch (LockingException)
                    {
                        throw;
                    }
                    catch (Exception exc)
                    {
                        // Any other exception counts as an unexpected failure: it is unwrapped,
                        // logged, recorded on the context and rethrown as a CriticalRuleException.
                        Exception real = exc;
                        string functionIdentifier = "";
                        int brickId = -1;
                        var be = exc as BrickExecutionException;
                        // A brick failure carries an inner exception. Pass-through types are
                        // rethrown as themselves, a nested CriticalRuleException gets this rule
                        // added to its call stack, and any other inner error is reported with the
                        // brick's function identifier and id.
                        if (be != null && be.BrickException != null)
                        {
                            if (be.BrickException is RuleException || be.BrickException is UnitTestMarkAsNonExecutableException || be.BrickException is UnitTestAssertException || be.BrickException is LockingException)
                            {
                                throw be.BrickException;
                            }

                            var ce = be.BrickException as CriticalRuleException;
                            if (ce != null)
                            {
                                ce.Callstack = new List<string>(ce.Callstack) { ruleId }.Distinct().ToArray();
                                throw ce;
                            }
                            functionIdentifier = be.FunctionIdentifier;
                            real = be.BrickException;
                            brickId = be.BrickId;
                        }

                        // Logged twice: once to this install's runtime error manager and once to
                        // the general log.
                        AppRuntimeErrorManager.Instance(InstallId).LogException(new AppRuntimeException(real, 0, ruleId, !CallableFactory.IsClient));
                        LogWrapper.LogException(real, "error occured while running script: " + ruleId, LogCategories.Error);
                        // The rule call stack list lives on the caller's context; it is created on
                        // the first failure, and this rule's name is appended to it.
                        var stackCalls = context.Find<List<string>>(RuleArgNames.ExceptionRuleCallStack);
                        if (stackCalls == null)
                        {
                            stackCalls = new List<string>();
                            context.Add(stackCalls, RuleArgNames.ExceptionRuleCallStack, Context.Side.Server);
                        }

                        stackCalls.Add(ruleId);

                        if (this.Debugger != null)
                        {
                            // Sends the warning with the current thread's security token, the rule
                            // and the brick details; the identifier is empty and the id is -1 when
                            // no brick was involved.
                            _debugger.SendExceptionWarning(SecurityToken.FromThread(), ruleId, functionIdentifier, brickId, real);
                        }

                        // The new exception wraps the original one and carries the call stack list
                        // read back from the caller's context.
                        throw new CriticalRuleException(real.Message, real, context.Find<List<string>>(RuleArgNames.ExceptionRuleCallStack));
                    }
                }
            }
        }

        public object ExecuteBaseOrSubRule(string id, IAppContext context, KeyValuePair<string, object>[] arguments)
        {
            // Flattens the pairs into the alternating array that the params overload expects: 3
            // pairs give 6 slots, with pair i going to 2i (name) and 2i + 1 (value).
            var args = new object[arguments.Length << 1];
            for (var i = 0; i < arguments.Length; i++)
            {
                args[i << 1] = arguments[i].Key;
                args[(i << 1) + 1] = arguments[i].Value;
            }
            return ExecuteBaseOrSubRule(id, context, args);
        }

        public object ExecuteBaseOrSubRule(string id, IAppContext context, params object[] arguments)
        {
            if (id.StartsWith("System"))
            {
                // A leading System prefix is replaced by package id 0, so "System.checkin.x"
                // becomes "0.checkin.x" and the private Execute can parse a numeric package id.
                id = "0" + id.Substring("System".Length);
            }

            // Unlike ExecuteInternal, this runs only the given id, with no package search, no base
            // rules and no allocation.
            _debugger.DebugStackAddStart(id, context);

            _debugger.DebugStackAdd(id, context);

            // method 'Execute' handles the stack depth, reset of context, correct method on subscripts, performance watches, etc.
            // therefore do not call 'Execute' directly but use 'ExecuteBaseOrSubRule' as wrapper
            var value = Execute(id, context, null, null, arguments);

            // Reached only when the rule returns; an exception skips this stop entry.
            _debugger.DebugStackAddStop(id, context);

            return value;
        }

        public bool ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool continueOnFalse, params object[] arguments)
        {
            string breaker;
            // Runs the same chain as the overload below and discards the name of the rule that
            // stopped it.
            return ExecuteWithStop(objTblNo, transTblNo, id, context, isUTrans, continueOnFalse, out breaker, arguments);
        }

        public bool ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool continueOnFalse, out string breakingRuleName, params object[] arguments)
        {
            // Runs the package chain in stopping mode; a Tuple result means a rule stopped the
            // chain and names that rule.
            var result = ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, true, continueOnFalse, false, arguments);
            if (result is Tuple<object, string>)
            {
                var tuple = result as Tuple<object, string>;
                breakingRuleName = tuple.Item2;
                return tuple.Item1.ReturnToBool();
            }

            // No stop happened, so the first rule's result is converted and no rule name is
            // reported.
            breakingRuleName = null;
            return result.ReturnToBool();
        }

        /// <summary>
        /// Diese Execute Methode führt das Script aus (je nachdem obs ein subscript gibt auch diese) und beendet die Ausführungskette, sobald die Methode 0x0, -1 oder false
        /// </summary>
        /// <returns>eine 0x0,-1,false oder das standarderebnis</returns>
        public object ExecuteWithStop(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, params object[] arguments)
        {
            // continueOnFalse is true here, so the chain stops as soon as a rule's result converts
            // to true through ReturnToBool; the Tuple is then unwrapped to its value.
            var result = this.ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, true, true, false, arguments);
            var castresult = result as Tuple<object, string>;
            if (castresult == null)
            {
                return result;
            }
            return castresult.Item1;
        }

        public List<object> ExecuteAndReturnListOfResults(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, List<object> ifEmpty, params object[] arguments)
        {
            // Collects one result per executed rule. A Tuple from the package-progression stop for
            // package 1 is not a List, so ifEmpty is returned in that case; an empty list, when no
            // rule existed, is returned as it is.
            var returnList = ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, false, false, true, arguments);
            return returnList as List<object> ?? ifEmpty;
        }

        public string ExecuteWithStringConcat(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, string prefix, string suffix, string mid, string ifEmpty, params object[] arguments)
        {
            var returnList = ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, false, false, true, arguments) as List<object>;
            // As in ExecuteAndReturnListOfResults, null here comes only from a Tuple returned by
            // the package-progression stop.
            if (returnList == null) return ifEmpty;

            var filteredResults = new List<string>();
            foreach (var item in returnList)
            {
                if (item == null) continue;

                string itemString;
                // Items whose type full name contains the SqlString name shown are converted with
                // ToString; other non-string items become null and are dropped.
                if (item.GetType().FullName.Contains("CyroTix.DBLayer.Traditional.Utils.SqlString")) itemString = item.ToString();
                else itemString = item as string;

                if (!string.IsNullOrEmpty(itemString)) filteredResults.Add(itemString);
            }

            // Unlike the list variant, ifEmpty is also returned when every result was null, not a
            // string, or empty.
            if (filteredResults.Count <= 0) return ifEmpty;

            // Example: results "a", null, "", "b" with prefix "(", mid "," and suffix ")" give
            // "(a,b)"; mid goes only between items.
            string returnString = prefix;
            for (int i = 0; i < filteredResults.Count; i++)
            {
                returnString += filteredResults[i];
                if (i < filteredResults.Count - 1) returnString += mid;
            }
            returnString += suffix;
            return returnString;
        }

        /// <summary>
        /// Diese Methode führt das Script aus (je nachdem obs ein subscript gibt auch diese)
        /// </summary>
        /// <returns>Return Value</returns>
        public object Execute(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, params object[] arguments)
        {
            // Plain mode runs every matching rule in the package chain and returns the first one's
            // result, unless the package-progression stop for package 1 returns a Tuple instead.
            return this.ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, false, false, false, arguments);
        }

        public object Execute(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool stoppingRule, bool continueOnFalse, bool getAllResults, params object[] arguments)
        {
            // Passes all mode flags through; getAllResults selects the list result.
            return this.ExecuteInternal(objTblNo, transTblNo, id, context, isUTrans, stoppingRule, continueOnFalse, getAllResults, arguments);
        }

        private object ExecuteInternal(int? objTblNo, int? transTblNo, string id, IAppContext context, bool isUTrans, bool stoppingRule, bool continueOnFalse, bool returnAllResults, params object[] arguments)
        {
            // Walks SortedPackageIdList and, for each package not skipped, runs the most specific
            // existing rule variant with the less specific existing variants as its base rules;
            // the mode flags decide whether it stops early and what it returns.
            using (new AppWatch(AppCounter.ExecuteInternalTime, AppCounter.ExecuteInternalCounter))
            {
                // Every exit from this method except an exception records a matching stop entry.
                _debugger.DebugStackAddStart(id, context);

                // ReSharper disable once ConvertToConstant.Local
                List<object> returnList = returnAllResults ? new List<object>() : null;

                List<string> packageScripts = new List<string>();

                // hier werden die Skriptnamen geteilt, damit man den Paketnamen alleine hat.
                var ruleSplit = SplitRulename(id);
                // Example: "5.checkin.authorize" gives package id "5.checkin", script "authorize"
                // and base rule ".checkin"; only the base rule and the script are combined with
                // each package id from the cascade.
                string packageId = ruleSplit.Item1;
                string scriptId = ruleSplit.Item2;
                string baseRule = ruleSplit.Item3;

                bool firstScriptDone = false;
                object result = null;

                // relevante strings für die spezialisierte Suche von Objektregeln erstellen
                string objectRule = ""; // flache Struktur
                string shortObjectRule = ""; // flache Struktur
                string transRule = ""; // flache Struktur
                string shortTransRule = ""; // flache Struktur
                string uTransRule = ""; // flache Struktur
                string shortUTransRule = ""; // flache Struktur
                // With only an object table there are two candidate forms before the plain rule;
                // for table 12 they are ".#ObjCat#.#ObjCat12#.authorize" and
                // ".#ObjCat#.authorize".
                if (objTblNo.HasValue && !transTblNo.HasValue)
                {
                    // flache Suche nach ".checkin.#ObjCat12#.belegsperren" bzw ".#ObjCat#.#ObjCat12#.authorize" oder 
                    // flache Suche nach ".#ObjCat#.#ObjCat12#.belegsperren" bzw ".#ObjCat#.#ObjCat12#.authorize"
                    objectRule = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#." + scriptId;
                    shortObjectRule = ".#ObjCat#." + scriptId;
                }
                else if (!objTblNo.HasValue && transTblNo.HasValue)
                {
                    // A transaction table without an object table is rejected before any rule
                    // runs.
                    throw new ArgumentException("objTblNo has to be supplied if transTblNo is used");
                }
                else if (objTblNo.HasValue)
                {
                    // flache Suche nach ".#ObjCat#.#ObjCat12#.#Trans#.#Trans45#.belegsperren" bzw ".#ObjCat#.#Trans#.#Trans45#.availablequantity"
                    if (!isUTrans)
                    {
                        // With both tables there are four forms, and the order in which they are
                        // added below is their priority; isUTrans switches #Trans# to #UTrans# in
                        // all four.
                        transRule = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#Trans#.#Trans" + transTblNo.Value + "#." + scriptId;
                        shortTransRule = ".#ObjCat#.#Trans#.#Trans" + transTblNo.Value + "#." + scriptId;
                        // flache Suche nach ".#ObjCat#.#ObjCat12#.#Trans#.belegsperren" bzw ".#ObjCat#.#Trans#.availablequantity"
                        uTransRule = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#Trans#." + scriptId;
                        shortUTransRule = ".#ObjCat#.#Trans#." + scriptId;
                    }
                    else
                    {
                        // flache Suche nach ".#ObjCat#.#ObjCat12#.#UTrans#.#UTrans45#.belegsperren" bzw ".#ObjCat#.#UTrans#.#UTrans45#.availablequantity"
                        transRule = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#UTrans#.#UTrans" + transTblNo.Value + "#." + scriptId;
                        shortTransRule = ".#ObjCat#.#UTrans#.#UTrans" + transTblNo.Value + "#." + scriptId;
                        // flache Suche nach ".#ObjCat#.#ObjCat12#.#UTrans#.belegsperren" bzw ".#ObjCat#.#UTrans#.availablequantity"
                        uTransRule = ".#ObjCat#.#ObjCat" + objTblNo.Value + "#.#UTrans#." + scriptId;
                        shortUTransRule = ".#ObjCat#.#UTrans#." + scriptId;
                    }
                }

                // Packages to skip after a progression stop; it stays null until the first stop.
                List<int> completedPackageIdList = null;

                // durchsuche die ggf sortierte PackageKaskade
                foreach (int curPackageId in SortedPackageIdList)
                {
                    // Packages are skipped when they are listed as dependencies of a package whose
                    // rule asked for a stop, and package 0 is skipped from that first stop on.
                    if (completedPackageIdList == null || !completedPackageIdList.Contains(curPackageId))
                    {
                        // Gives, for example, "1.checkin" for package 1 and base rule ".checkin".
                        string curPackageIdString = curPackageId + baseRule;

                        // erstmal Objektregeln aufbauen, da diese am spezifischsten sind
                        // suche wird von links nach rechts abgearbeitet und spezialisiert sich je weiter nach rechts gearbeitet wird
                        // "(Package).checkin.#ObjCat12#.#Trans#.#Trans45#.authorize" ist also spezieller als "(Package).checkin.#ObjCat12#.authorize"
                        // Suche nach  ".checkin.#ObjCat12#.#Trans#.#Trans45#.authorize"
                        if (objTblNo.HasValue)
                        {
                            if (transTblNo.HasValue)
                            {
                                packageScripts.Add(curPackageIdString + transRule);
                                // Suche nach  ".#ObjCat#.#ObjCat12#.#Trans#.#Trans45#.authorize"
                                packageScripts.Add(curPackageIdString + shortTransRule);
                                // Suche nach ".checkin.#ObjCat12#.#Trans#.authorize" Ist ein Subscript des obrigen
                                packageScripts.Add(curPackageIdString + uTransRule);
                                // Suche nach  ".#ObjCat#.#ObjCat12#.#Trans#.authorize"  Ist ein Subscript des obrigen
                                packageScripts.Add(curPackageIdString + shortUTransRule);
                            }
                            else
                            {
                                packageScripts.Add(curPackageIdString + objectRule);
                                // Suche nach  ".#ObjCat#.#ObjCat12#.authorize"
                                packageScripts.Add(curPackageIdString + shortObjectRule);
                            }
                        }

                        // dann normale regeln hinzufügen  (Package).authorize
                        // Suche nach  ".authorize"
                        packageScripts.Add(curPackageIdString + "." + scriptId);
                        // Keeps only the names that exist, in the same priority order; the list is
                        // filtered in place and the same instance comes back.
                        packageScripts = FilterScriptList(packageScripts);
                        if (packageScripts.Count > 0)
                        {
                            // suchlauf für die aktuelle Package Id starten
                            string ruleName = packageScripts[0];
                            // The most specific existing rule runs, and the rest, still in
                            // priority order, become its base rules.
                            packageScripts.RemoveAt(0);
                            Tuple<int, int?, bool> ruleAllocation = null;
                            if (objTblNo.HasValue)
                            {
                                // Built from the table numbers only when an object table was
                                // given.
                                ruleAllocation = new Tuple<int, int?, bool>(objTblNo.Value, transTblNo, isUTrans);
                            }

                            _debugger.DebugStackAdd(ruleName, context);

                            // The same arguments go to each package's rule.
                            var resultTmp = Execute(ruleName, context, packageScripts, ruleAllocation, arguments);
                            if (returnAllResults)
                            {
                                returnList.Add(resultTmp);
                            }

                            // Wert der ersten Execution als Rückgabewert retten
                            // Wenn es keine weiteren Regeln gibt, dann wird dieser Wert zurückgegeben
                            if (!firstScriptDone)
                            {
                                // rückgabewert setzen
                                result = resultTmp;
                                // Only the first executed rule's result is kept for the non-list
                                // return; later results serve only the stop checks and the list.
                                firstScriptDone = true;
                            }

                            // A rule may put a PackageProgressionStopper into the context. It is
                            // not reset here, so once set it is checked after every later package
                            // as well.
                            var psm = context.Find(RuleArgNames.PackageProgressionStop) as PackageProgressionStopper;
                            if (psm != null && psm.StopPackageProgression)
                            {
                                // If the requested id belongs to package 1, the chain ends at once
                                // with this result and rule name, whatever stoppingRule says.
                                if (packageId.Split('.')[0] == "1")
                                {
                                    _debugger.DebugStackAddStop(id, context);
                                    return new Tuple<object, string>(resultTmp, ruleName);
                                }

                                if (completedPackageIdList == null)
                                {
                                    // Example: a stop in package 3, whose dependencies are 7 and
                                    // 9, leaves [0, 7, 9], so only packages outside that list
                                    // still run.
                                    completedPackageIdList = new List<int> { 0 };
                                }

                                // Throws if the current package has no entry in the dependency
                                // map.
                                var dependencies = this.PackageDependencyDict[curPackageId];
                                completedPackageIdList = completedPackageIdList.Concat(dependencies).ToList();
                            }

                            // Cleared so that the next package starts with an empty candidate
                            // list.
                            packageScripts.Clear();

                            // je nach Modus Break
                            if (stoppingRule && resultTmp.ReturnToBool() == continueOnFalse)
                            {
                                _debugger.DebugStackAddStop(id, context);
                                return new Tuple<object, string>(resultTmp, ruleName);
                            }
                        }
                    }
                }

                // No stop happened: the list holds one result per package that had an existing
                // rule, or else the first such result is returned; with no matching rule the
                // result is an empty list or null.
                _debugger.DebugStackAddStop(id, context);

                // Es hat kein Skript im Package-Verbund einen Stop verursacht
                return returnAllResults ? returnList : result;
            }
        }

        /// <summary>
        /// Liest die Regelnamen eines BaseRule Verband als Liste vollständig aus.
        /// Das Hash-Array wird für die schnelle interne Suche genutzt
        /// </summary>
        /// <returns>BaseRulesPath List</returns>
        public List<string> FilterScriptList(List<string> possibleScriptNames)
        {
            // Returns the list it was given, reduced to the names that exist, with their order
            // kept.
            List<string> result = new List<string>();
            using (new ReadLockUpgradeable(_scriptExistsDictionaryLock))
            {
                // Checked under the lock; a missing set is built under the write side of the same
                // lock.
                if (_scriptExistsList == null)
                {
                    using (new WriteLock(_scriptExistsDictionaryLock))
                    {
                        string[] existingScriptList = AppStackFactory.Instance(InstallId).ExistingScriptList();
                        Dictionary<string, object> existingScriptDict = new Dictionary<string, object>();
                        for (int i = 0; i < existingScriptList.Length; i++)
                        {
                            // Dictionary.Add throws if the script list holds the same name twice.
                            existingScriptDict.Add(existingScriptList[i], null);
                        }

                        _scriptExistsList = existingScriptDict;
                    }
                }

                foreach (var item in possibleScriptNames)
                {
                    // The lookup uses the candidate's lower-case form, so "1.Checkin.X" matches a
                    // stored "1.checkin.x", while a stored mixed-case name never matches.
                    if (_scriptExistsList.ContainsKey(item.ToLowerInvariant()))
                    {
                        result.Add(item);
                    }
                }
            }

            // Filters the caller's list in place; a candidate that appears twice and exists keeps
            // both copies.
            possibleScriptNames.RemoveAll(sn => !result.Contains(sn));

            return possibleScriptNames;
        }

        /// <summary>
        /// Teilt einen regel Pfad in Modulnamen und regelnamen auf
        /// </summary>
        /// <param name="id">rule path to split</param>
        /// <returns>Modname, Regelname, BaseruleName</returns>
        public static Tuple<string, string, string> SplitRulename(string id)
        {
            // id needs at least two dots: "5.checkin.authorize" gives ("5.checkin", "authorize",
            // ".checkin"), everything after the second dot stays in the script name, and with
            // fewer dots Substring throws.
            int start = id.IndexOf('.');
            string packageId = id.Substring(0, id.IndexOf('.', start + 1));
            string scriptId = id.Substring(packageId.Length + 1);
            // The last segment of the package id, which is the text between the first and second
            // dot.
            string baseRule = "." + packageId.Split('.').Last();
            return new Tuple<string, string, string>(packageId, scriptId, baseRule);
        }

        /// <summary>
        /// Extrahiert aus einem Scriptidentifier den anteil der Packageid
        /// </summary>
        /// <param name="id">script-name with a packageId-prefex and !only! a single dot</param>
        /// <returns>packageId</returns>
        public static int PackageIdFromRuleId(string id)
        {
            // Only the text before the first dot counts: "System.x" gives 0, "12.x" gives 12, and
            // a non-numeric prefix makes int.Parse throw.
            string packageId = id.Split(new char[] { '.' })[0];
            if (packageId == "System")
            {
                return 0;
            }
            else
            {
                return int.Parse(packageId);
            }
        }

        /// <summary>
        /// diese utility methode scheitert wenn die typen nicht der strikteste typenname ist.
        /// </summary>
        public static object GetContextDefault(IAppContext env, string type, RuleArgNames id, object defaultValue)
        {
            // The type name is resolved through the reflection cache only to decide between value
            // and reference handling.
            var returnValue = ReflectionCache.GetType(type);
            bool isTypeOf;
            var value = env.Find(id, out isTypeOf);
            // A reference type gets whatever Find returned, including null.
            if (!returnValue.IsValueType) return value;
            // A value type falls back to defaultValue when nothing of the matching type was found
            // or the value is null, so a missing int parameter yields defaultValue instead of
            // null.
            if (!isTypeOf || value == null) return defaultValue;
            return value;
        }

        /// <summary>
        /// This property is used from within rules to run some very basic debugging features.
        /// E.g. the ability for developers to get a nicely organized stackdump on exceptions for better debugability of complicated rule chains
        /// </summary>
        public AppRuntimeDebugger Debugger => _debugger;

        /// <summary>
        /// Reads the running flag from the client profiler API on each access.
        /// </summary>
        public bool UserEnabledProfiler => ProfilerClientApi.ProfilerRunning;

        public void ProfilerEnterBrick(SecurityToken securityToken, string installId, string scriptId, Guid adapterId, string functionIdentifier, string displayName = null)
        {
            // Both brick methods forward unchanged to the same profiler that records rule enter
            // and leave.
            _profiler.ProfilerEnterBrick(securityToken, installId, scriptId, adapterId, functionIdentifier, displayName);
        }

        public void ProfilerLeaveBrick(SecurityToken securityToken, string installId, string scriptId, Guid adapterId, string functionIdentifier, string displayName = null)
        {
            _profiler.ProfilerLeaveBrick(securityToken, installId, scriptId, adapterId, functionIdentifier, displayName);
        }
    }
}
