/*
 * Commits a change range and runs server rules. InternalInnerCommit prepares and validates the
 * rules, moves the session onto a transaction handle, saves every record, deletes the queued
 * records, marks and commits each record in the session, and then either hands the result back
 * through a recursive session or finalizes it: committing SQL, handling speedup columns, running
 * the Saved rules and building the result. Any failure becomes an Abort result, apart from unit
 * test assertions, which are rethrown. The remaining methods run rules in different ways: through
 * Logging.Rule with a record context, as a server library rule with a package permission check and
 * an optional change range, on a separate thread as the SYSTEMHEARTBEAT user, with a pushed change
 * range, or as a direct query against the install's connection pool. Every method except
 * InternalInnerCommit refuses to run when CheckInstallId fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Diagnostics;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Package;
using CyroTix.Package.Server;
using CyroTix.Process.Lib.Server;
using CyroTix.Restricts.Extension;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Db;
using CyroTix.Server.DbLayer.Lib.Db.Helper;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.LifetimeCache;
using CyroTix.Toolkit.PersonnelFunction;
using ZalroNor.Context.Impl;
using ZalneVio.Common.Factory;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;


using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Toolkit.Consts;
using ZalroNor;
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using Logging = CyroTix.Server.DbLayer.Lib.Util.Logging;


namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    /// <summary>
    /// API to manipulate Server Records or execute rules.
    /// </summary>
    public partial class RecordApi : IRecordApi
    {
        /// <summary>
        /// Read Only after constructor.
        /// </summary>
        /// <param name="options">The key of the first Dictionary is the customcat and the dictionary are the options for the customcat. </param>
        public IReaderState<ApiCallResult> InternalInnerCommit(IApiSession outerSession, ChangeRangeAdapter changeRange, bool callOriginatedFromClient, Dictionary<GlobalKey, Dictionary<string, object>> options, RestrictionSet restrictionOptions)
        {
            // Later steps need the concrete ApiSession for its mode, SQL handle and speedup
            // columns, so any other session type throws before anything is touched.
            ApiSession session = outerSession as ApiSession ?? throw new InvalidOperationException("Falsche Session, darf nicht passieren");

            // success stays Error until every step, including the Committing rules, has passed.
            // The Abort calls and the finally block read it to decide the outcome passed to the
            // Saved rules.
            ApiCallResult success = ApiCallResult.Error;
            // commitResult is set only by Abort in a catch. A null value in the finally block is
            // what makes the root session call session.Commit.
            IReaderState<ApiCallResult> commitResult = null;
            // failedRecord follows the record being processed, so an exception's abort result can
            // carry that record's unique id.
            StateTableReader failedRecord = null;

            try
            {
                // Prepare runs before Validate, so the validation rules see the prepared change
                // range.
                NewRuleHelper.Prepare(changeRange, session, restrictionOptions);

                if (!NewRuleHelper.Validate(session, changeRange, out string errRulename, options, restrictionOptions))

                {
                    // When the change range holds error messages, they become a
                    // CheckErrorException, aborted with message id 9002. Otherwise the failing
                    // rule's name is reported.
                    if (changeRange.GetHasError())
                    {
                        var errors = changeRange.ConvertMessagesToSysErrors();               

                        throw new CheckErrorException(LangHelper.T("9913#Validierungsfehler"), errors);
                    }
                    // The readable namespace of the failing rule is preferred. The raw rule name
                    // is used only when no namespace is found.
                    var niceNamespace = RuleNamespaceManager.GetNiceNamespace(errRulename);
                    throw new AbortDataRuleException(ApiCallResult.Error, string.IsNullOrEmpty(niceNamespace) ? errRulename : niceNamespace, 0);
                }

                //ifTrans Optimization 
                if (!(session.SqlExecutionHandle is TransactionHandle))
                {
                    // Statements collected so far are carried into a new TransactionHandle, so
                    // they and later statements run together. An existing TransactionHandle is
                    // reused as it is.
                    session.SqlExecutionHandle = new TransactionHandle(session.SqlExecutionHandle.SqlStatements);
                }

                // Deletions are gathered before the statements execute. Mirror transes, containers
                // flagged Created and records created in this change range are skipped, because
                // they have nothing stored to delete.
                var deletionReader = new List<StateTableReader>();
                foreach (DeletionContainer item in changeRange.DeletionContainers.Values)
                {
                    if(!item.Record.IsMirrorTrans && !item.Created)
                    {
                        failedRecord = item.Record as StateTableReader;
                        if (!changeRange.IsRecordCreated(failedRecord))
                        {
                            deletionReader.Add(failedRecord);
                        }
                    }
                }

                // execute statements with ifTrans
                ((TransactionHandle)session.SqlExecutionHandle).ExecuteStatements();

                // Every record of the change range is saved. failedRecord is updated first, so a
                // failing save is reported against that record.
                foreach (StateTableReader item in changeRange.Records)
                {
                    failedRecord = item;

                    // Only transes whose deleted flag is held in the change range are checked. The
                    // flag's Value and ValueBefore are compared, and a missing value counts as
                    // false.
                    if (item.Type == StateTableType.Trans && changeRange.TryGetValue(item, FKenns.FlagDeleted, out var value))
                    {
                        var transReader = (StateTableTransReader)item;
                        object before = value?.Value ?? false; // if it not has a value return false -> already deleted
                        object after = value?.ValueBefore ?? false; // if it has no value return false -> was not deleted
                        // Example: a flag going from false to true differs, so each assigned
                        // UTrans is saved here as well, unless it has its own modification
                        // container.
                        if (!Equals(before, after))
                        {                                                     
                            foreach (StateTableUTransReader uTransReader in transReader.AssignedUTrans(changeRange, session, null))
                            {
                                var key = new GlobalKey(uTransReader.Key);
                                // if it has a modification container then he is modified and will be saved in outer "Save()"
                                if (!changeRange.ModifiedRecordsCollection.ModificationContainers.ContainsKey(key))
                                {
                                    DbHelper.Save(changeRange, session, uTransReader, restrictionOptions);
                                }
                            }
                        }
                    }

                    // The record itself is saved whether or not its deleted flag changed.
                    DbHelper.Save(changeRange, session, item, restrictionOptions);
                }             

                // Deletions run only after all saves have finished.
                foreach (StateTableReader item in deletionReader)
                {  
                    failedRecord = item;
                    DbHelper.Delete(changeRange, session, item, restrictionOptions);
                }

                // delete new created modifications (it is possible that new modifications are created after they should be accessed)
                changeRange.CommitUnmodified(session, restrictionOptions);

                // The list to commit holds the change range records minus the excluded ones, plus
                // the deletions. Generic records whose unique id occurs more than once in that
                // list are dropped from it.
                var newCommitts = new List<StateTableReader>(changeRange.Records.Except(changeRange.GetExcludedRecords()));
                newCommitts.AddRange(changeRange.Deletions);
                newCommitts.RemoveAll(r => r.Type == StateTableType.Generic && newCommitts.Count(rr => rr.Key.UniqueId == r.Key.UniqueId) > 1);
                // Deleted records are removed from the session's modifications before the commit
                // marking.
                session.RemoveModification(changeRange.Deletions);

                // All records to commit are marked together before each one is handled.
                session.CommittingMark(newCommitts);
                foreach (StateTableReader item in newCommitts)
                {
                    failedRecord = item;
                    // A record created in this change range is reported to the session, and its
                    // modification container, if it has one, gets its Created flag reset to false.
                    if (changeRange.IsRecordCreated(failedRecord))
                    {
                        session.Created(failedRecord);
                        if (changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(failedRecord.Key), out var cnt))
                        {
                            cnt.Created = false;
                        }
                    }

                    if (changeRange.IsRecordDeleted(failedRecord))
                    {
                        session.Deleted(failedRecord);
                    }

                    // Commit takes the record by ref, and the record it leaves in failedRecord is
                    // the one registered as a modification.
                    changeRange.Commit(ref failedRecord, session, false, restrictionOptions);
                    session.AddModification(changeRange, failedRecord);
                }

                // RootSession is reponsible to Commit
                if (session.Mode == SessionMode.Recursive)
                {
                    // A recursive session returns through RecursiveCommit here. Its mode is not
                    // Root, so the finally block skips SQL commit, speedup columns and Saved rules
                    // for it.
                    return session.RecursiveCommit(ApiCallResult.Success, changeRange);
                }

                // Locks are cleared only on the root path, before the Committing rules run.
                changeRange.ClearLocks();

                // A false result from the Committing rules aborts with the namespace the rule
                // reported.
                if (!NewRuleHelper.Committing(changeRange, session, out var namespaceInRule, restrictionOptions))
                {
                    throw new AbortDataRuleException(ApiCallResult.Error, namespaceInRule, 0);
                }

                // Success is recorded only after the Committing rules pass, and the mode is set to
                // Root so the finally block finalizes.
                success = ApiCallResult.Success;

                session.Mode = SessionMode.Root;
            }
            catch (CheckErrorException checkEx)
            {
                // A CheckErrorException passes its collected errors with id 9002. An
                // AbortDataRuleException passes its own message id and no errors.
                commitResult = session.Abort(success, changeRange, checkEx.Message, 9002, checkEx.Errors);
            }
            catch (AbortDataRuleException dra)
            {
                commitResult = session.Abort(success, changeRange, dra.Message, dra.MessageId, Array.Empty<SysError>());
            }
            catch (RuleException rx)
            {
                // Rule and other exceptions pass the thread token's mandant id and the failing
                // record's unique id, which is null when no record had been reached.
                commitResult = session.Abort(success, changeRange, rx, SecurityToken.FromThread().MandantId, failedRecord?.Key.UniqueId);
            }
            catch (UnitTestAssertException)
            {
                // Unit test assertion failures pass through unchanged instead of becoming an abort
                // result.
                throw;
            }
            catch (Exception mx)
            {
                commitResult = session.Abort(success, changeRange, mx, SecurityToken.FromThread().MandantId, failedRecord?.Key.UniqueId);
            }
            finally
            {
                session.IsAborted = false; // aborting in finalizing should not abort the finalize

                // if success the root takes care of finalizing the session otherwise its a sub and only decrease the recursive counter
                if (session.Mode == SessionMode.Root)
                {
                    // before save / commit the rule so the rule could throw user errors or execute rules
                    // and cause another save of the same session
                    session.SqlExecutionHandle.Commit();

                    // affectedKeys holds the keys of the speedup columns committed on success.
                    // After session.Commit, keys of columns added later are appended.
                    var affectedKeys = new List<StateTableKey>();
                    if (success == ApiCallResult.Success)
                    {
                        if (session.SpeedupColumns != null)
                        {
                            // Only when the admin API reports no transaction for speedup updates
                            // are the columns committed separately here.
                            if (!CallableFactory.Call<IAdminApi>().GetTransactionForScUpdate())
                            {
                                SpeedupColumnManager.CommitNoTransaction(session.SpeedupColumns);
                            }

                            affectedKeys = session.SpeedupColumns.ConvertAll(sc => sc.Key);
                            // The list is cleared once its keys are taken, so the check after
                            // session.Commit sees only columns added afterwards.
                            session.SpeedupColumns.Clear();
                        }
                    }

                    // A fresh SqlExecutionHandle replaces the committed transaction handle before
                    // the Saved rules run.
                    session.SqlExecutionHandle = new SqlExecutionHandle();
                    session.Mode = SessionMode.Root; // just to be sure

                    // The Saved rules run for both outcomes. They get the abort errors, or an
                    // empty array when no abort happened.
                    NewRuleHelper.Saved(changeRange, session, success == ApiCallResult.Success, commitResult == null ? new SysError[] { } : commitResult.Errors.ToArray(), restrictionOptions);

                    if (commitResult == null)
                    {
                        // Only a successful root commit reaches this point, because any abort has
                        // already set commitResult.
                        commitResult = session.Commit(ApiCallResult.Success, changeRange, false, callOriginatedFromClient);

                        if (session.SpeedupColumns != null)
                        {
                            affectedKeys.AddRange(session.SpeedupColumns.ConvertAll(sc => sc.Key));
                            // Example: keys A and B taken before the commit, plus B and C
                            // afterwards, give A, B and C.
                            commitResult.ScAffectedKeys = affectedKeys.Distinct().ToList();
                        }
                    }
                }
            }

            // The result is the abort result after a failure, the RecursiveCommit result in a sub
            // session, or the session commit result on root success.
            return commitResult;
        }


        /// <summary>
        /// Read only on RecordApi.
        /// </summary>
        public IReaderState<ApiCallResult> InternalExecuteRule(ChangeRangeAdapter changeRange, StateTableReader record, string ruleName, RestrictionSet restrictionOptions, IApiSession session, IEnumerable<KeyValuePair<string, object>> preresult)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }

            // A temporary session is created and disposed only when the caller passed none.
            using (ApiSession innerSession = session == null ? new ApiSession() : null)
            {
                session = session ?? innerSession;

                // The returned state is Success whenever Logging.Rule returns. Nothing from the
                // rule changes it.
                var readerState = new ReaderState<ApiCallResult>(ApiCallResult.Success, ApiCallResult.Success);

                // Logging.Rule gets the record's context, the record and preresult as name and
                // value pairs, and a redirector that builds contexts for other records with the
                // same session and restrictions.
                Logging.Rule(ruleName, RuleHelper.BuildRecordContext(record.Key, changeRange, record, session, restrictionOptions), new object[] { "record", record, "preresult", preresult }, RuleHelper.RuleRedirector(session, changeRange, record, (cr, k, r) => RuleHelper.BuildRecordContext(k, cr, r, session, restrictionOptions), restrictionOptions, false), record);
                return readerState;
            }
        }

        /// <summary>
        /// Führt eine Server-Regel aus. Prüft die Berechtigung des aktuellen Pakets und stellt bei Angabe einer ChangeRange-Id den Änderungsbereich bereit.
        /// </summary>
        public object ExecuteServerLibRule(string ruleName, IAppContext env, object[] args)
        {
            RecordApiGuard.SecureServerRuleId(ruleName);

            var installId = SecurityToken.InstallIdFromThread();
            var packageName = env.Find<string>(RuleArgNames.PackageId);

            // A call without a package id skips the package check. With one,
            // IPackageApi.CanExecute must approve the install, package and rule.
            if (!(packageName == null || CallableFactory.Call<IPackageApi>().CanExecute(installId, packageName, ruleName)))
            {
                throw new Exception(LangHelper.T("3568#Dieses Paket ist nicht dazu berechtigt diese Regel auszuführen"));
            }


            // Here the maintenance check comes after the permission check.
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }
                       
            
            // Without a change range id the rule runs with the context as given. With one, the
            // server change range is added to the context first.
            var crId = env.Find<Nullable<Guid>>(RuleArgNames.ChangeRangeId);
            if (!crId.HasValue)
            {
                return AppRuntimeFactory.Instance().ExecuteBaseOrSubRule( ruleName, env, args);
            }

            ServerChangeRange cr = ChangeRangeManager.GetChangeRange(crId.Value);
            env.Add(cr, RuleArgNames.ChangeRange, Side.Server);


            return AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(ruleName, env, args);
        }

        /// <summary>
        /// Startet die Regel in einem eigenen Thread.
        /// </summary>
        public bool InternalExecuteSimpleRuleAsync(string ruleName, List<KeyValuePair<string, object>> arguments)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }

            // The existence check runs before the thread starts, so a missing rule throws to the
            // caller.
            if (!CallableFactory.Call<IProcessApi>().ScriptExists(null, ruleName))
            {
                throw new Exception(LangHelper.T("6375#Regel {0} existiert nicht und kann nicht ausgeführt werden.", ruleName ?? ""));
            }

            Thread thread = new Thread(RuleExecuterThread);

            List<object> parms = new List<object>();

            // Arguments are flattened into alternating keys and values, and a null list gives
            // none. Example: ("a",1),("b",2) becomes "a",1,"b",2.
            foreach (KeyValuePair<string, object> pair in arguments ?? new List<KeyValuePair<string, object>>())
            {
                parms.Add(pair.Key);
                parms.Add(pair.Value);
            }

            // The current thread's token string goes to the new thread with the rule name and
            // arguments, and the thread rebuilds its identity from it.
            var parameter = new Tuple<string, string, List<object>>(SecurityToken.FromThread().Token, ruleName, parms);
            thread.Start(parameter);

            // True means only that the thread has started. The rule's result and failures are only
            // logged by the thread.
            return true;

        }

        /// <summary>
        /// Führt die Regel als SYSTEMHEARTBEAT-Benutzer aus.
        /// </summary>
        private void RuleExecuterThread(object parameter)
        {
            // A parameter of any other type ends the thread without logging.
            Tuple<string, string, List<object>> parm = parameter as Tuple<string, string, List<object>>;
            if (parm == null)
            {
                return;
            }

            try
            {
                var tmpSecToken = SecurityToken.FromString(parm.Item1);

                var cachedVfm = VfmFactoryPool.Instance.Get(tmpSecToken.InstallId);

                // The rule runs as the SYSTEMHEARTBEAT schedule user for the caller's install and
                // mandant, not as the caller.
                var resultTuple = cachedVfm.AuthenticateScheduleUser("SYSTEMHEARTBEAT", (short)tmpSecToken.MandantId, null, null, null);

                // A null tuple or a missing token is logged, and the thread ends without running
                // the rule.
                if (resultTuple == null || resultTuple.Item2 == null)
                {
                    LogWrapper.Write($"RuleExecuterThread: SYSTEMHEARTBEAT could not be authenticated for install id {tmpSecToken.InstallId} on mandantor {tmpSecToken.MandantId}", LogCategories.Error);
                    return;
                }

                SecurityToken securityToken = resultTuple.Item2;

                // The token is checked with the rights API before it is bound. An invalid token is
                // only logged.
                if (CallableFactory.Call<IRightsApi>().ValidateToken(securityToken.Token))
                {
                    // The token is bound only for the using block, which covers the rule's
                    // execution and its logging.
                    using (securityToken.Bind())
                    {
                        var timer = new Stopwatch();
                        timer.Start();

                        var env = new DictionaryAppContext();
                        //Needed for Environment.UserEnv().Gid 
                        env.Add(PersonnelFunctionFactory.GetOrCreatePersonnelFunction(null), RuleArgNames.PersonnelFunction, Side.ServerAndClient);
                        // The flattened argument list is passed to the rule as an array.
                        AppRuntimeFactory.Instance(securityToken).ExecuteBaseOrSubRule(parm.Item2, env, parm.Item3.ToArray());
                        timer.Stop();

                        // The duration is written both to the general log and to the process debug
                        // log of the rule's context.
                        LogWrapper.Write($"RuleExecuterThread: Rule {parm.Item2} was executed on Install Id {securityToken.InstallId} in {timer.ElapsedMilliseconds} ms", LogCategories.Debug);
                        CyroTix.Process.Lib.Util.DebugLog.Log(env, LogCategories.Info, "ExecuteRuleOnServerAsync", $"Rule {parm.Item2} was executed on Install Id {securityToken.InstallId} in {timer.ElapsedMilliseconds} ms");
                    }
                }
                else
                {
                    LogWrapper.Write($"RuleExecuterThread: SYSTEMHEARTBEAT could not be validated for install id {tmpSecToken.InstallId} on mandantor {tmpSecToken.MandantId}", LogCategories.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the rule name and goes no further, because an
                // unhandled exception on a thread would end the process.
                LogWrapper.LogException(ex, "RuleExecuterThread: Error executing rule " + parm.Item2);
            }
        }

        /// <summary>
        /// Führt eine Regel mit dem aktuellen Datensatz und dem Änderungsbereich aus und gibt das Ergebnis zusammen mit dem Änderungsbereich zurück.
        /// </summary>
        public Tuple<object, ChangeRangeAdapter> InternalExecuteSimpleRulePassSaveContext(string ruleName, Guid crId, StateTableReader currentRecord, object[] args)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }

            // The change range is looked up by id and offered to both sides, together with the
            // current record.
            var changeRange = ChangeRangeManager.GetChangeRange(crId);
            var env = new DictionaryAppContext();
            env.Add(currentRecord, RuleArgNames.CurrentRecord, Side.ServerAndClient);
            env.Add(changeRange, RuleArgNames.ChangeRange, Side.ServerAndClient);

            // The change range is pushed before the rule executes.
            ChangeRangeAdapter.PushChangeRange(changeRange);
            object resultRecord = AppRuntimeFactory.Instance().Execute(null, null, ruleName, env, false, args);

            // Null, value types, strings and records are returned as they are. Any other result is
            // logged and replaced by null, for example a list. The change range is returned in
            // both cases.
            if (resultRecord == null || resultRecord.GetType().IsValueType || resultRecord is string || resultRecord is StateTableReader)
            {
                return new Tuple<object, ChangeRangeAdapter>(resultRecord, changeRange);
            }

            LogWrapper.Write("only value types and records can be used as a result", LogCategories.Debug);
            return new Tuple<object, ChangeRangeAdapter>(null, changeRange);
        }

        /// <summary>
        /// Read only on RecordApi.
        /// API-Sicherheitslücke: SQL auf dem Server
        /// </summary>
        public DataSetRecordSet InternalExecuteQuery(Statement sqlStatement, RestrictionSet restrictionOptions, int ifTransDefDbObjCat, int ifTransTableNo, bool useCache)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }
            try
            {
                // The connection pool is chosen by the install id of the thread's token.
                var pool = DbConnectionPool.Pool(SecurityToken.FromThread().InstallId);

                // A zero ifTransDefDbObjCat leaves the statement's restriction options as they
                // are. Otherwise they are replaced by a copy with the parent option changed.
                if (ifTransDefDbObjCat != 0)
                {
                    sqlStatement.RestrictionOptions = sqlStatement.RestrictionOptions.CloneAndChangeParentOption(ifTransDefDbObjCat, ifTransTableNo);
                }

                return pool.ExecuteQuery<DataSetRecordSet>(sqlStatement);
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the statement, and the method then returns null
                // instead of throwing.
                Logging.Exception(ex, "RecordAPI.ExecuteSql", SecurityToken.FromThread().InstallId, sqlStatement);
            }

            return null;
        }

    }

}
