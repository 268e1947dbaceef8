/*
 * Runs the rule sets that surround saving a change range. Prepare fires prepare rules on new
 * records until none are left, and Validate checks records and runs the saving, deleting and
 * unlinking checks. Committing then runs the unlink and commit rules in recursive session mode,
 * updates the catalog and commits the SQL transaction, and Saved fires the saved, deleted and
 * unlinked rules for the records that Committing placed in session.ToSaved. Validate hands link
 * deletions to the session through ToUnlink and CommittingMark, and Committing drains the session
 * queues with UnlinkNext and CommittingNext. The changeRange.IsInCommitting flag, set by
 * Committing, changes whether Prepare updates series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.DBLayer.Traditional.Serie;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using CyroTix.Server.DbLayer.Lib.Db;
using CyroTix.Server.DbLayer.Lib.Db.Helper;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using ZalneVio.Rights.Lib.RightHandling;
using ZalneVio.Common.RightContext;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Server.DbLayer.Lib.Util
{
    /// <summary>
    /// provides means to check ruleset for different actions
    /// </summary>
    internal static class NewRuleHelper
    {
        /// <summary>
        /// Pairs each record that is not yet in prepared with the prepare rule it needs: records
        /// first, then deletions. Except also drops duplicates within each list, so Records {A,B},
        /// Deletions {C} and prepared {B} give [(PrepareSave,A),(PrepareDelete,C)].
        /// </summary>
        private static List<Tuple<string, StateTableReader>> BuildPrepare(ChangeRangeAdapter changeRange, List<StateTableReader> prepared)
        {
            var result = new List<Tuple<string, StateTableReader>>();

            foreach (var record in changeRange.Records.Except(prepared))
            {
                result.Add(new Tuple<string, StateTableReader>("0.Data.PrepareSave", record));
            }

            foreach (var key in changeRange.Deletions.Except(prepared))
            {
                result.Add(new Tuple<string, StateTableReader>("0.Data.PrepareDelete", key));
            }

            return result;
        }

        public static void Prepare(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions)
        {
            // A single change collects every edit the rules make; it is committed into the change
            // range after the series update and again after each prepare pass.
            ReversibleChange change = new ReversibleChange();
            SecurityToken token = SecurityToken.FromThread();
            // Series are validated only when series updates are allowed and the range is either
            // not committing or is in a save context. Each series element is updated through the
            // shared change, which is committed only if ValidateSerie returns true.
            if (!changeRange.PreventSeriesUpdate && (!changeRange.IsInCommitting || changeRange.IsInSaveContext) && Series.ValidateSerie(token, changeRange, token.UserId, (r, tmpl) => RuleHelper.UpdateSeriesElement(changeRange, r, tmpl, change, session, restrictionOptions), session, restrictionOptions))
            {
                change.Commit(changeRange, session, restrictionOptions);
            }

            // Excluded records are seeded as already prepared, so they never get a prepare rule;
            // the list grows as records are handled.
            List<StateTableReader> prepared = changeRange.GetExcludedRecords();
            List<Tuple<string, StateTableReader>> toPrepare = BuildPrepare(changeRange, prepared);
            // Committing a pass can add new records or deletions to the change range, so the
            // prepare list is rebuilt until a pass finds nothing unseen. The loop ends only once
            // the rules stop adding new records.
            while (toPrepare.Count > 0)
            {
                foreach (var r in toPrepare)
                {
                    // The record is marked before its rule runs, so the next BuildPrepare call
                    // skips it even if the rule adds more data.
                    prepared.Add(r.Item2);
                    IAppContext context = RuleHelper.BuildCheckContext(r.Item2.Key, changeRange, r.Item2, change, session, false, restrictionOptions);
                    // The redirect factory builds its contexts with the same change and session,
                    // so rules that are redirected to related records write into the same
                    // ReversibleChange.
                    var options = RuleHelper.RuleRedirector(session, changeRange, r.Item2, (cr, key, RecordState) => RuleHelper.BuildCheckContext(key, cr, RecordState, change, session, false, restrictionOptions), null, r.Item2.Type != StateTableType.Link, null, true);

                    Logging.Rule(r.Item1, context, null, options);
                }

                // Rule edits from the whole pass are applied together, before the list is
                // recomputed against the updated range.
                change.Commit(changeRange, session, restrictionOptions);
                toPrepare = BuildPrepare(changeRange, prepared);
            }
        }

        /// <summary>
        /// Check the datarecord saving ruleset 
        /// </summary>
        /// <returns>true if ok, false if not</returns>
        public static bool Validate(IApiSession session, ChangeRangeAdapter changeRange, out string errRulename, Dictionary<GlobalKey, Dictionary<string, object>> options, RestrictionSet restrictionOptions)
        {
            ReversibleChange change = new ReversibleChange(false, true);
            // Records to save are the range's records without the excluded ones. Deletions are
            // taken in full, and sav also supplies the keys for the record check.
            List<StateTableReader> exc = changeRange.GetExcludedRecords();
            List<StateTableReader> sav = changeRange.Records.Except(exc).ToList();
            List<StateTableReader> save = new List<StateTableReader>(sav);
            List<StateTableReader> delete = new List<StateTableReader>(changeRange.Deletions);

            errRulename = string.Empty;
            // Messages are cleared first so that GetHasError reflects only the CheckRecords call
            // below.
            changeRange.ClearMessages();
            // Record-level checks run before any rule. Any error returns false with the rule name
            // set to the check step, and no saving rule runs.
            CallableFactory.Call<IChangeRangeApi>().CheckRecords(changeRange.InstanceId, change, session, sav.Select(r => r.Key).ToList(), restrictionOptions);
            if (changeRange.GetHasError())
            {
                errRulename = "0.Data.CheckRecord";
                return false;
            }

            try
            {
                // Order is all saves, then non-link deletions, then link deletions. Save {A} with
                // deletions {L (link), D} yields Saving A, Deleting D, Unlinking L.
                List<Tuple<string, StateTableReader>> toValidateRule = new List<Tuple<string, StateTableReader>>();
                toValidateRule.AddRange(save.Select(r => new Tuple<string, StateTableReader>("0.Data.Saving", r)));
                toValidateRule.AddRange(delete.Where(r => r.Type != StateTableType.Link).Select(r => new Tuple<string, StateTableReader>("0.Data.Deleting", r)));
                toValidateRule.AddRange(delete.Where(r => r.Type == StateTableType.Link).Select(r => new Tuple<string, StateTableReader>("0.Data.Unlinking", r)));


                foreach (var r in toValidateRule)
                {
                    if (r.Item2 != null)
                    {
                        errRulename = r.Item1;
                        // Unlinks are not validated here; each one is queued on the session and
                        // marked for committing as a one-element list, for Committing to process.
                        if (r.Item1 == "0.Data.Unlinking" )
                        {
                            session.ToUnlink(r);
                            session.CommittingMark(new List<StateTableReader> { r.Item2 });
                        }
                        else
                        {
                            // Deleting a staff record whose user name, lowercased, equals
                            // "supervisor" is refused before any rule runs, under the system-data
                            // rule name.
                            if (r.Item1 == "0.Data.Deleting" && r.Item2.Key.DefDbTableNo == NamedTables.ObjStaff)
                            {
                                string userName = r.Item2.Value<string>(changeRange, r.Item2.Key.DefDb().FieldsFId(FKenns.UserName), session);
                                if (userName != null && userName.ToLower() == "supervisor")
                                {
                                    errRulename = "RuleNames.SystemDataDeleting";
                                    throw new CheckErrorException("Fehler: " + r.Item2.Key.DefDbTableNo + " / " + r.Item2.Key.UniqueId + " in " + errRulename, new SysError(null, -1, "Supervisor deletion"));
                                }
                            }

                            var context = RuleHelper.BuildCheckContext(r.Item2.Key, changeRange, r.Item2, change, session, false, null);
                            // The final flag is true only for deletions; for saves, the redirect
                            // runs with false.
                            var options2 = RuleHelper.RuleRedirector(session, changeRange, r.Item2, (cr, key, RecordState) => RuleHelper.BuildCheckContext(key, cr, RecordState, change, session, false, null), null, r.Item2.Type != StateTableType.Link, null, r.Item1 == "0.Data.Deleting");

                            // RuleWithStop reports success and writes the name of the rule that
                            // stopped into errRulename.
                            bool success = Logging.RuleWithStop("Validate", r.Item1, context, null, out errRulename, options2);

                            changeRange.SetOptions(options);
                            List<SysError> errors = new List<SysError>();
                            // Only field messages flagged IsError become SysErrors; field tooltips
                            // serve as their text. Warnings collected in change.Messages never
                            // stop the save.
                            foreach (KeyValuePair<StateTableReader, Dictionary<int, FieldCheckMessage>> dataRecordMessages in change.Messages)
                            {
                                errors.AddRange(dataRecordMessages.Value.Values.Where(error => error.IsError).Select(error => new SysError(null, error.MessageId, error.FieldToolTip)));
                            }
                            if (errors.Count > 0)
                            {
                                // If the rule left no name, the errors are reported under the
                                // saving rule name.
                                if (string.IsNullOrEmpty(errRulename))
                                {
                                    errRulename = "0.Data.Saving";
                                }
                                throw new CheckErrorException("Fehler: " + r.Item2.Key.DefDbTableNo + " / " + r.Item2.Key.UniqueId + " in " + errRulename, errors.ToArray());
                            }


                            // Errors raised by rules abort the run with one message made of each
                            // ErrorString followed by CRLF; m starts null and string concatenation
                            // treats it as empty.
                            if (change.Errors != null && change.Errors.Count > 0)
                            {
                                string m = null;
                                foreach (var err in change.Errors)
                                {
                                    m += string.Format("{0}\r\n", err.ErrorString);
                                }
                                throw new AbortDataRuleException(ApiCallResult.Success, m, (int)RuleExceptionMessageCode.RuleAborted);
                            }

                            // A failed rule that produced no errors returns false, and errRulename
                            // keeps the stopping rule's name.
                            if (!success)
                            {
                                return false;
                            }
                        }

                    }
                }
            }
            catch (AbortDataRuleException e)
            {
                // Abort errors are stored on the change as a single SysError tagged with the
                // current rule name, then rethrown unchanged.
                change.Errors = new List<SysError>{new SysError(e, e.MessageId, e.Message, errRulename)};
                throw;
            }
            catch (RuleException e)
            {
                // Rule errors take the exception's rule name, which is stamped onto each copied
                // error before rethrowing.
                errRulename = e.RuleName;
                change.Errors = new List<SysError>(e.Errors);
                foreach (var error in change.Errors)
                {
                    error.RuleName = errRulename;
                }
                 throw;
            }

            // Success clears the rule name so callers see no failing rule.
            errRulename = string.Empty;
            return true;
        }



        public static bool Committing(ChangeRangeAdapter changeRange, ApiSession session, out string ruleName, RestrictionSet restrictionOptions)
        {
            // Recursive mode is what this method sets while committing, so a nested call is
            // refused outright.
            if (session.Mode == SessionMode.Recursive)
            {
                throw new InvalidOperationException("Rekursive Committing Regeln gibts nicht");
            }

            bool rulesPassed = false;
            try
            {
                StateTableReader record;
                // Prepare reads this flag; the finally block below clears it on every exit path,
                // including early returns and exceptions.
                changeRange.IsInCommitting = true;
                session.Mode = SessionMode.Recursive;
                // All records and deletions are registered for revert before any rule runs, so a
                // failure can undo every one of them.
                session.RevertOnFail(changeRange.Records.Concat(changeRange.Deletions).ToArray());
                // First pass handles unlinks. Each record is registered as a modification and run
                // through the unlinking rule; a failed rule or an aborted session rolls back SQL
                // and returns false, and otherwise the record is queued for Saved.
                while (session.UnlinkNext(out record))
                {
                    session.AddModification(changeRange, record);
                    session.RevertOnFail(record);
                    var context = RuleHelper.BuildRecordContext(record.Key, changeRange, record, session, restrictionOptions);
                    // Unlike the committing pass below, this redirect gets restrictionOptions and
                    // false. Both passes get the list of records pending commit.
                    var options = RuleHelper.RuleRedirector(session, changeRange, record, (cr, key, RecordState) => RuleHelper.BuildRecordContext(key, cr, RecordState, session, restrictionOptions), restrictionOptions, false, session.ToCommit.Values.Select(v => v.Item1).ToList(), true);
                    if (!Logging.RuleWithStop("Commit", "0.Data.Unlinking", context, null, out ruleName, options) || session.IsAborted)
                    {
                        session.SqlExecutionHandle.Rollback();
                        return false;
                    }
                    session.ToSaved.Add(record);
                }
                while (session.CommittingNext(out record))
                {
                    // If the session already holds a modification for the same table number and
                    // unique id, the rule runs on that instance so that earlier edits are visible;
                    // otherwise the record is registered.
                    StateTableReader bla = session.Modifications.FirstOrDefault(rr => rr.Key.DefDbTableNo == record.Key.DefDbTableNo && rr.Key.UniqueId == record.Key.UniqueId);
                    if (bla != null)
                    {
                        record = bla;
                    }
                    else
                    {
                        session.AddModification(changeRange, record);
                    }
                    session.RevertOnFail(record);
                    IAppContext context = RuleHelper.BuildRecordContext(record.Key, changeRange, record, session, restrictionOptions);
                    IApiSession recordSession = context.Find<IApiSession>(RuleArgNames.Session);

                    // Deleted staff and DMS records trigger their rights and folder cleanup calls
                    // before the committing rule runs.
                    if (record.Key.DefDbTableNo == NamedTables.ObjStaff && changeRange.IsRecordDeleted(record, null))
                    {
                        CallableFactory.Call<IRightsApiExtended>().RunAfterDeleteUser(recordSession, record.Key.UniqueId);
                    }

                    if (record.Key.DefDbTableNo == NamedTables.ObjDms && changeRange.IsRecordDeleted(record, null))
                    {
                        CallableFactory.Call<Dms.Lib.Api.IDmsVersionControlApi>().DeleteDocumentFolder(record.Key.UniqueId);
                    }

                    var options = RuleHelper.RuleRedirector(session, changeRange, record, (cr, key, RecordState) => RuleHelper.BuildRecordContext(key, cr, RecordState, session, restrictionOptions), null, true, session.ToCommit.Values.Select(v => v.Item1).ToList(), true);
                    if (!Logging.RuleWithStop("Commit", "0.Data.Committing", context, null, out ruleName, options) || session.IsAborted)
                    {
                        session.SqlExecutionHandle.Rollback();
                        return false;
                    }
                }
                // Reached only after both loops pass. On a false return or an exception, the
                // finally block drops the session back to Root mode.
                rulesPassed = true;

            }
            finally
            {
                changeRange.IsInCommitting = false;
                if (!rulesPassed)
                {
                    session.Mode = SessionMode.Root;
                }
            }

            bool catalogUpdated = false;
            try
            {
                // The catalog update still runs in Recursive mode; if it fails or throws, the
                // finally block restores Root mode.
                catalogUpdated = CatalogHelper.CatalogUpdate(changeRange, session, session.SqlExecutionHandle, restrictionOptions);
            }
            finally
            {
                if (!catalogUpdated)
                {
                    session.Mode = SessionMode.Root;
                }
            }
            if (!catalogUpdated)
            {
                // A failed catalog update is reported as an abort under the CatalogUpdate rule
                // name.
                ruleName = "CatalogUpdate";
                throw new AbortDataRuleException(ApiCallResult.Success, LangHelper.T("1845#Unerwarteter Fehler im Katalogupdate."), (int)RuleExceptionMessageCode.CatalogUpdate);
            }

            // Root mode is restored before the speedup columns and the SQL commit, so work after
            // this point is no longer treated as recursive.
            session.Mode = SessionMode.Root;
            // Speedup columns are committed inside this transaction only when the admin setting
            // asks for it and the session holds some.
            if (CallableFactory.Call<Server.CoreApi.Lib.IAdminApi>().GetTransactionForScUpdate() && session.SpeedupColumns != null)
            {
                SpeedupColumnManager.Commit(session);
            }
            try
            {
                // A commit failure is logged under the SQL category and turned into an abort
                // carrying the exception message.
                session.SqlExecutionHandle.Commit();
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "error executing commit", LogCategories.Sql);
                throw new AbortDataRuleException(ApiCallResult.Success, LangHelper.T("5340#Beim Ausführen der Speichern-Regel '{0}' ist leider ein Fehler aufgetreten: {1}", "Data.Committing", e.Message), (int)RuleExceptionMessageCode.CatalogUpdate);
            }
            ruleName = string.Empty;
            return true;
        }

        public static void Saved(ChangeRangeAdapter changeRange, ApiSession session, bool success, SysError[] errors, RestrictionSet restrictionOptions)
        {
            // A separate session on the same data context collects the edits made by saved rules;
            // they are merged back into the original session after each record.
            using (var savedSession = new ApiSession(session.DataContext))
            {
                // Each iteration takes the first entry, so the loop advances only when the calls
                // below shrink ToSaved.
                while (session.ToSaved.Count > 0)
                {
                    var data = session.ToSaved[0];
                    // The created state is copied so that rules running in savedSession treat the
                    // record as new.
                    if (session.IsCreated(data.Key))
                    {
                        savedSession.Created(data);
                    }

                    var context = RuleHelper.BuildRecordContext(data.Key, changeRange, data, savedSession, restrictionOptions);

                    // A deleted trans-link record first gets the unlinked rule, but only if
                    // AsTrans resolves. Its modifications are merged before the general handling
                    // below.
                    if (data is StateTableUTransReader ur && changeRange.IsRecordDeleted(ur, null))
                    {
                        var optionsTrans = RuleHelper.RuleRedirector(session, changeRange, ur, (cr, key, RecordState) => RuleHelper.BuildRecordContext(key, cr, RecordState, savedSession, restrictionOptions), null, false,
                            session.ToSaved, false);
                        session.Saved(ur);

                        if (ur.AsTrans(changeRange, session, restrictionOptions) != null)
                        {
                            Logging.Rule("0.Data.Unlinked", context, new object[] { "success", success, "syserrors", errors }, optionsTrans);
                            foreach (var mod in savedSession.Modifications)
                            {
                                session.AddModification(changeRange, mod);
                            }
                        }
                    }
                    // The context is rebuilt because session.Saved may have changed the record's
                    // state since the first build.
                    context = RuleHelper.BuildRecordContext(data.Key, changeRange, data, savedSession, restrictionOptions);
                    var options = RuleHelper.RuleRedirector(session, changeRange, data, (cr, key, RecordState) => RuleHelper.BuildRecordContext(key, cr, RecordState, savedSession, restrictionOptions), restrictionOptions, data.Type != StateTableType.Link, session.ToSaved, false);
                    session.Saved(data);
                    // Links that are not deleted get the saved rule only if AsTrans resolves;
                    // deleted links get nothing further here; non-links get the deleted or saved
                    // rule.
                    if (data.Type == StateTableType.Link && !changeRange.IsRecordDeleted(data, null))
                    {
                        if (null != ((StateTableUTransReader)data).AsTrans(changeRange, session, restrictionOptions))
                        {
                            Logging.Rule("0.Data.Saved", context, new object[] { "success", success, "syserrors", errors }, options);
                        }
                    }
                    else
                    {
                        if (data.Type != StateTableType.Link)
                        {
                            // A record that the session deleted but the change range did not is
                            // marked deleted in savedSession before its rule runs.
                            if (!changeRange.IsRecordDeleted(data, null) && session.IsDeleted(data.Key))
                            {
                                savedSession.Deleted(data);
                            }

                            // This deletion check passes the session, unlike the checks above that
                            // pass null. Deleted records are dropped from the state table manager
                            // after their rule runs.
                            bool deleted = changeRange.IsRecordDeleted(data, session);
                            Logging.Rule(deleted ? "0.Data.Deleted" : "0.Data.Saved", context, new object[] { "success", success, "syserrors", errors }, options);
                            if (deleted)
                            {
                                StateTableManager.Instance(null).RemoveDeleted(data.Key);
                            }
                        }
                    }

                    if (data.Type != StateTableType.Link)
                    {
                        // Non-link records have their stored database values refreshed once their
                        // rules have run.
                        data.UpdateDbValues(changeRange, (IDictionary<int, object>) null, false);
                    }
                    // Whatever savedSession gathered so far is added back to the original
                    // session's modifications.
                    foreach (var mod in savedSession.Modifications)
                    {
                        session.AddModification(changeRange, mod);
                    }

                }
            }
        }
    }
}
