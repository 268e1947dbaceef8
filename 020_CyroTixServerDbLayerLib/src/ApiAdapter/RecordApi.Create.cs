/*
 * Creates records inside a change range, links them to a predecessor record and runs the rules,
 * and also checks records against those rules. Both create methods throw when the install is in
 * maintenance mode or when the change range is committing outside a save context. When no session
 * is passed they open their own from the data context. If a predecessor is given and both sides
 * resolve to trans readers, a link reader is added to the change range before the rules run.
 * Results come back as a ReaderState holding the change range and the record on success. On
 * failure its errors are taken from the change range's save errors or from the caught exception.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Definition;
using CyroTix.DefLib.Core.Domain;
using CyroTix.DefLib.Core.StateManagement;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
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
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Communication;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using Logging = CyroTix.Server.DbLayer.Lib.Util.Logging;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public partial class RecordApi : IRecordApi
    {
        /// <summary>
        /// Builds a new record through StateTable.Create, adds the optional predecessor link and
        /// then the record to changeRange, and runs RuleHelper.Create last. The returned tuple
        /// carries the same changeRange that was passed in, now holding the new modifications.
        /// </summary>
        public IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>> InternalCreate(int defDbTableNo, ParentDefinition parentIfAny, StateTableReader predecessor, Guid? newRecordId,
            RestrictionSet restrictionOptions, IDataContext dataContext, ChangeRangeAdapter changeRange, StateTableObjCatReader ifUTransObjCatParent,
            IApiSession session, Guid? utransUniqueId = null, Guid? ifUtransChildTransGuid = null, int? clientId = null)
        {
            // This guard sits outside the try block, so the maintenance-mode exception reaches the
            // caller instead of being turned into an error result.
            if (!CheckInstallId())
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }

            // A change range that is committing may only be changed while it is also in a save
            // context; any other combination lets the call go on.
            if (changeRange.IsInCommitting && !changeRange.IsInSaveContext)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }
            // When the caller passes no session, one is made from dataContext and disposed at the
            // end of this block. A passed session gives a null disposer, so the using does nothing
            // and the caller keeps ownership.
            using (var apiSessionDisposer = session == null ? new ApiSession(dataContext) : null)
            {
                session = session ?? apiSessionDisposer;

                StateTableReader result;

                try
                {
                    // When the object limit for this install and table is reached, an error result
                    // with code 100416 is returned and nothing is created.
                    if (!OppObjectCounter.AllowCreation(SecurityToken.FromThread().InstallId, session, defDbTableNo))
                    {
                        return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Error, null)
                        {
                            Errors = new List<SysError>
                        {
                            {
                                new SysError(new OppException("", false), 100416,
                                    LangHelper.T("6709#Die maximale Anzahl von Objekten wurde erreicht."), "", default(Guid?),
                                    default(int?), default(int?))
                            }
                        }
                        };
                    }

                    result = StateTable.Create(defDbTableNo, newRecordId, parentIfAny, "", "", SecurityToken.FromThread().UserId, restrictionOptions, session, changeRange, ifUTransObjCatParent, utransUniqueId: utransUniqueId, ifUtransChildTransGuid: ifUtransChildTransGuid, clientId: clientId);

                    // A null record means creation failed; the reasons are expected in
                    // changeRange.SaveErrors, which are copied into the result.
                    if (result == null)
                    {
                        return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Error, null) { Errors = changeRange.SaveErrors.ToList() };
                    }

                    if (predecessor != null)
                    {
                        // The as-cast gives null for readers that are not trans readers. UTrans
                        // readers are converted with AsTrans, so both trans and UTrans
                        // predecessors can be linked.
                        var predecessorTransReader = predecessor as StateTableTransReader;
                        if (predecessor.Type == StateTableType.UTrans)
                        {
                            predecessorTransReader = ((StateTableUTransReader)predecessor).AsTrans(changeRange, session, restrictionOptions);
                        }

                        var resultTransReader = result as StateTableTransReader;
                        if (result.Type == StateTableType.UTrans)
                        {
                            resultTransReader = ((StateTableUTransReader)result).AsTrans(changeRange, session, restrictionOptions);
                        }

                        // If either side does not resolve to a trans reader, no link is made and
                        // creation goes on without error.
                        if (predecessorTransReader != null && resultTransReader != null)
                        {
                            var predecessorParent = predecessorTransReader.Parent(changeRange, session);
                            var resultParent = resultTransReader.Parent(changeRange, session);

                            // The link gets a fresh Guid and stores the key of each record and of
                            // its parent. Each side's type value is read with FKenns.AllType and
                            // falls back to 0 when it is null.
                            var link = new StateTableLinkReader(Guid.NewGuid(),
                                    predecessorTransReader.Key.UniqueId,
                                    predecessorTransReader.Key.DefDbTableNo,
                                    predecessorParent.Key.UniqueId,
                                    predecessorParent.Key.DefDbTableNo,
                                    predecessorTransReader.ValueType<int>(null, FKenns.AllType, session) ?? 0,
                                    resultTransReader.Key.UniqueId,
                                    resultTransReader.Key.DefDbTableNo,
                                    resultParent.Key.UniqueId,
                                    resultParent.Key.DefDbTableNo,
                                    resultParent.ValueType<int>(null, FKenns.AllType, session) ?? 0,
                                    restrictionOptions, session, DateTime.Now, DateTime.Now);
                            // The link is a new record, so its before-value map is empty.
                            changeRange.AddModification(session, link, new Dictionary<int, FieldValueWithBeforeValue>());
                        }
                    }



                    // The record is added as created, with an empty before-value map, as it has no
                    // earlier state.
                    changeRange.AddModification(session, result, new Dictionary<int, FieldValueWithBeforeValue>(), true);

                    // The rules run only after the record and any link are in the change range, so
                    // they see both. A false result is reported through changeRange.SaveErrors.
                    if (RuleHelper.Create(changeRange, session, restrictionOptions, result, predecessor))
                    {
                        return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Success, 
                            new Tuple<ChangeRangeAdapter, StateTableReader>(changeRange, result));
                    }
                    else
                    {
                        return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Error, null) { Errors = changeRange.SaveErrors.ToList() };
                    }
                }
                catch (UnitTestAssertException)
                {
                    // Test assertion exceptions are rethrown so that test failures are not
                    // swallowed by the general handler below.
                    throw;
                }
                catch (Exception e)
                {
                    // Any other exception is logged and becomes an error result with code 9002.
                    // The modifications already added to changeRange are left in place.
                    Logging.Exception(e, "RecordApiAdapter.Create");

                    return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Error, null) { Errors = new List<SysError> { { new SysError(e, 9002, "", "") } } };
                }
            }
        }

        /// <summary>
        /// Links an existing successor record to a predecessor and runs the successor rules. Unlike
        /// InternalCreate, nothing is created here and the object limit is not checked.
        /// </summary>
        public IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>> InternalCreateTransLinkRecord(int defDbTableNo, IRecord successor,
            StateTableReader predecessor, RestrictionSet restrictionOptions, IDataContext dataContext, ChangeRangeAdapter changeRange,
            IApiSession session, int? clientId = null)
        {
            // This is the same maintenance-mode guard as in InternalCreate. It sits outside the
            // try block, so it throws to the caller.
            if (!CheckInstallId())
            {
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }

            if (changeRange.IsInCommitting && !changeRange.IsInSaveContext)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }
            using (var apiSessionDisposer = session == null ? new ApiSession(dataContext) : null)
            {
                session = session ?? apiSessionDisposer;

                // The successor must be a StateTableReader. Any other IRecord, or null, gives an
                // error result with no Errors list, since this check comes before the try block.
                var result = successor as StateTableReader;

                if (result == null)
                {
                    return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Error, null);
                }

                try
                {
                    // This is the same predecessor-linking step as in InternalCreate, with the
                    // passed successor standing in for the newly created record.
                    if (predecessor != null)
                    {
                        var predecessorTransReader = predecessor as StateTableTransReader;
                        if (predecessor.Type == StateTableType.UTrans)
                        {
                            predecessorTransReader = ((StateTableUTransReader)predecessor).AsTrans(changeRange, session, restrictionOptions);
                        }

                        var resultTransReader = result as StateTableTransReader;
                        if (result.Type == StateTableType.UTrans)
                        {
                            resultTransReader = ((StateTableUTransReader)result).AsTrans(changeRange, session, restrictionOptions);
                        }

                        if (predecessorTransReader != null && resultTransReader != null)
                        {
                            var predecessorParent = predecessorTransReader.Parent(changeRange, session);
                            var resultParent = resultTransReader.Parent(changeRange, session);

                            var link = new StateTableLinkReader(Guid.NewGuid(),
                                    predecessorTransReader.Key.UniqueId,
                                    predecessorTransReader.Key.DefDbTableNo,
                                    predecessorParent.Key.UniqueId,
                                    predecessorParent.Key.DefDbTableNo,
                                    predecessorTransReader.ValueType<int>(null, FKenns.AllType, session) ?? 0,
                                    resultTransReader.Key.UniqueId,
                                    resultTransReader.Key.DefDbTableNo,
                                    resultParent.Key.UniqueId,
                                    resultParent.Key.DefDbTableNo,
                                    resultParent.ValueType<int>(null, FKenns.AllType, session) ?? 0,
                                    restrictionOptions, session, DateTime.Now, DateTime.Now);
                            changeRange.AddModification(session, link, new Dictionary<int, FieldValueWithBeforeValue>());
                        }
                    }

                    // RuleHelper.CreatedSuccessor runs after the link is added, so the rules can
                    // see it. When it returns false, the save errors of the change range become
                    // the result's errors.
                    if (RuleHelper.CreatedSuccessor(changeRange, session, successor as StateTableReader, predecessor, restrictionOptions))
                    {
                        return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Success,
                       new Tuple<ChangeRangeAdapter, StateTableReader>(changeRange, result));
                    }
                    else
                    {
                        return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Error, null) { Errors = changeRange.SaveErrors.ToList() };
                    }
                }
                catch (UnitTestAssertException)
                {
                    // Test assertion exceptions pass through unchanged.
                    throw;
                }
                catch (Exception e)
                {
                    // This logs under the same label as InternalCreate, so log entries from the
                    // two methods look alike.
                    Logging.Exception(e, "RecordApiAdapter.Create");

                    return new ReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>(ApiCallResult.Error, null) { Errors = new List<SysError> { { new SysError(e, 9002, "", "") } } };
                }
            }
        }

        /// <summary>
        /// Asks RuleHelper.CheckRecord for messages per record key and field number, for the given
        /// record or the whole change range. Exceptions are logged and not thrown.
        /// </summary>
        public Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> CheckRecord(IApiSession session, ChangeRangeAdapter changeRange, RestrictionSet restrictionOptions = null, StateTableReader currentRecord = null)
        {
            try
            {
                // changeRange.DataContext is read only when no session is passed. If changeRange
                // is null at that point, the exception is caught below and null is returned.
                using (var apiSessionDisposer = session == null ? new ApiSession(changeRange.DataContext) : null)
                {
                    session = session ?? apiSessionDisposer;

                    return RuleHelper.CheckRecord(changeRange, session, restrictionOptions, currentRecord);
                }
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "error during CheckRecord");
            }

            // This is reached only after an exception has been logged, so callers must handle a
            // null result.
            return null;
        }
    }
}
