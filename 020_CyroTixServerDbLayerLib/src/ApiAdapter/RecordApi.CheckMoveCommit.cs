/*
 * Exposes record operations behind an install-id gate: each public entry point calls
 * CheckInstallId first and throws InvalidOperationException when it fails. Check runs the
 * field-change rules on a pending ReversibleChange, and InternalCommit commits a change range in a
 * fresh ApiSession. InternalMoveTrans wraps MoveTransInternal, which re-parents a trans and
 * records every dependent field update on a ReversibleChange that is committed only after the move
 * succeeds. Where a caller passes no session, the method creates one and disposes it when the call
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Db;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.MultiLang;
using Logging = CyroTix.Server.DbLayer.Lib.Util.Logging;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public partial class RecordApi : IRecordApi
    {
        public IReaderState<ReversibleChange> Check(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, ReversibleChange change,
                                                    IDataContext dataContext, RestrictionSet restrictionOptions, params FieldValue[] checkValues)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }
            // newSession is non-null only when the caller supplied no session, so the using block
            // disposes just a session created here and leaves a caller's session open.
            using (var newSession = session == null ? new ApiSession(dataContext) : null)
            {
                session = session ?? newSession;
                // Starts as an Error result so the failure paths below only need to add errors
                // before returning it.
                var result = new ReaderState<ReversibleChange>(ApiCallResult.Error, null);
                try
                {
                    // RuleHelper.Changing applies checkValues to the change under the rules for
                    // this record; a null result is reported as a rule error rather than an
                    // exception.
                    var newChange = RuleHelper.Changing(changeRange, session, change, record, checkValues, restrictionOptions);
                    if (newChange == null)
                    {
                        result.Errors.Add(new SysError(null, -1, LangHelper.T("5811#In der FieldChanged-Regel ist ein Fehler aufgetreten"), "", null, null, null));
                        return result;
                    }
                    var returnValue = new ReaderState<ReversibleChange>(ApiCallResult.Success, newChange);
                    // The success state carries the record itself, so the caller gets its reader
                    // back along with the updated change.
                    returnValue.Add(changeRange, session, false, new List<StateTableReader> { record }, new StateTableKey[] { });
                    return returnValue;
                }
                catch (RuleException ex)
                {
                    // Rule violations become ordinary errors in the result instead of propagating.
                    result.Errors.AddRange(ex.Errors);
                    return result;
                }
                catch (LockingException)
                {
                    // Locking failures are rethrown unchanged; without this catch the general
                    // handler below would swallow them into an error result.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and returned as a SysError wrapping the
                    // exception, with an empty message text.
                    Logging.Exception(ex, "RecordApiAdapter.Check");
                    result.Errors.Add(new SysError(ex, -1, "", "", null, null, null));
                    return result;
                }
            }
        }

        public IReaderState<ChangeRangeAdapter> InternalMoveTrans(ChangeRangeAdapter changeRange, StateTableTransReader trans, StateTableObjCatReader newParent,
                                                                  IApiSession session, RestrictionSet restrictionOptions)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }
            // A session created here gets a null data context.
            using (var newSession = session == null ? new ApiSession((IDataContext)null) : null)
            {
                session = session ?? newSession;
                try
                {
                    // The move's edits are collected on this new change and reach storage only
                    // through the Commit below.
                    var change = new ReversibleChange();
                    var result = MoveTransInternal(changeRange, trans, newParent, session, change, false, restrictionOptions);

                    if (result.Result == ApiCallResult.Success)
                    {
                        // Commit runs only on Success, so a move vetoed by the rules or refused by
                        // the table check leaves no stored changes.
                        change.Commit(changeRange, session, restrictionOptions);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    Logging.Exception(ex, "RecordApi.MoveTrans");
                    // Exceptions from the move or from the commit are logged and reported as
                    // Error; nothing is rethrown.
                    return new ReaderState<ChangeRangeAdapter>(ApiCallResult.Error, changeRange);
                }
            }
        }

        internal static IReaderState<ChangeRangeAdapter> MoveTransInternal(ChangeRangeAdapter changeRange, StateTableTransReader child, StateTableReader newParent,
                                                                           IApiSession session, ReversibleChange change, bool calledInFieldChanged = false,
                                                                           RestrictionSet restrictionOptions = null)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }
            var trans = child;
            // The old parent is read before any field is changed, because afterwards the trans
            // would already point at the new parent.
            var oldParent = trans.Parent(changeRange, session);
            if (!RuleHelper.Moving(changeRange, session, trans, oldParent, newParent, restrictionOptions))
            {
                // Error with the change range when the Moving rules veto the move.
                return new ReaderState<ChangeRangeAdapter>(ApiCallResult.Error, changeRange);
            }

            //Ist der TargetEntity des Nachfolgers zugewiesen?
            if (((DefDbObjCat)(object)newParent.Key.DefDb()).Transes.Select(t => t.Trans).FirstOrDefault(t => t.TableNo == trans.Key.DefDbTableNo) == null)
            {
                // The new parent's definition lists the trans tables it accepts; if the trans's
                // table number is not among them, the move fails with a null result instead of the
                // change range.
                return new ReaderState<ChangeRangeAdapter>(ApiCallResult.Error, null);
            }

            // The trans takes on the new parent's mandator, so moving across mandators also moves
            // it into the new one.
            var newMandant = newParent.GetMandantId(changeRange, session);
            var tbl = trans.Key.DefDb();
            var newParentPk = newParent.Key.DefDb().PkField;

            // Sets the four parent fields on the trans: ParentId from the new parent's primary-key
            // value, plus its unique id, table number and mandator id.
            change.SetValueImplicit(trans, changeRange, session, restrictionOptions,
                                    new FieldValue(tbl.FieldsFId(FKenns.ParentId), newParent.Value<object>(changeRange, newParentPk, session, null)),
                                    new FieldValue(tbl.FieldsFId(FKenns.ParentUniqueId), newParent.Key.UniqueId),
                                    new FieldValue(tbl.FieldsFId(FKenns.ParentTableNo), newParent.Key.DefDbTableNo),
                                    new FieldValue(tbl.FieldsFId(FKenns.MandatorId), newMandant));

            // Predecessor links refer to the trans through their Otrans fields; each is redirected
            // to the new parent's unique id and table number.
            foreach (var link in child.GetLinkReaderForPredecessor(changeRange, session))
            {
                change.SetValueImplicit(link, changeRange, session, restrictionOptions,
                                        new FieldValue(link.Key.DefDb().FieldsFId(FKenns.OtransGuid), newParent.Key.UniqueId),
                                        new FieldValue(link.Key.DefDb().FieldsFId(FKenns.OtransTableNo), newParent.Key.DefDbTableNo));
            }

            // Successor links use the ChildTrans fields instead, which get the same new-parent
            // values.
            foreach (var link in child.GetLinkReaderForSuccessor(changeRange, session))
            {
                change.SetValueImplicit(link, changeRange, session, restrictionOptions,
                                        new FieldValue(link.Key.DefDb().FieldsFId(FKenns.ChildTransGuid), newParent.Key.UniqueId),
                                        new FieldValue(link.Key.DefDb().FieldsFId(FKenns.ChildTransTableNo), newParent.Key.DefDbTableNo));
            }

            // Assigned UTrans records are updated through ChildTrans fields, while the UTrans
            // records in the next loop use Otrans fields.
            foreach (var uTrans in trans.AssignedUTrans(changeRange, session, restrictionOptions))
            {
                change.SetValueImplicit(uTrans, changeRange, session, restrictionOptions,
                                        new FieldValue(uTrans.Key.DefDb().FieldsFId(FKenns.ChildTransGuid), newParent.Key.UniqueId),
                                        new FieldValue(uTrans.Key.DefDb().FieldsFId(FKenns.ChildTransTableNo), newParent.Key.DefDbTableNo));
            }

            foreach (var uTrans in trans.UTrans(changeRange, session, restrictionOptions, false))
            {
                change.SetValueImplicit(uTrans, changeRange, session, restrictionOptions,
                                        new FieldValue(uTrans.Key.DefDb().FieldsFId(FKenns.OtransGuid), newParent.Key.UniqueId),
                                        new FieldValue(uTrans.Key.DefDb().FieldsFId(FKenns.OtransTableNo), newParent.Key.DefDbTableNo));
            }

            // The trans and both parents are registered as modified in the session.
            session.AddModification(changeRange, trans);
            session.AddModification(changeRange, oldParent);
            session.AddModification(changeRange, newParent);
            // The Moved rules run after all field updates and get the same change, so edits they
            // make are committed together with the move.
            RuleHelper.Moved(changeRange, session, trans, oldParent, newParent, change, restrictionOptions);

            return new ReaderState<ChangeRangeAdapter>(ApiCallResult.Success, changeRange);
        }

        public IReaderState<ApiCallResult> InternalCommit(ChangeRangeAdapter changeRange, RestrictionSet restrictionOptions, IDataContext dataContext, string pcName,
                                                          string pcUserName, bool callOriginatedFromClient, Dictionary<GlobalKey, Dictionary<string, object>> options)
        {
            if (!CheckInstallId(null))
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }

            // A new session is always created from dataContext, even when one exists elsewhere,
            // and is disposed as soon as the commit returns.
            using (var newSession = new ApiSession(dataContext))
            {
                return InternalInnerCommit(newSession, changeRange, callOriginatedFromClient, options, restrictionOptions);
            }
        }
    }
}
