/*
 * Exposes rule-scripting helpers over state table records. Callers can read movement records of an
 * object or catalog record, generate sequence numbers, count collections, post error and info
 * messages, read the save errors of the current change range, and query record sets. The methods
 * share no fields. Context comes from the IAppContext, looked up under RuleArgNames keys such as
 * Session, CurrentRecord and ChangeRange, and restrictions come from the thread's security token.
 * Queries build SQL text plus an argument set and run it through IFilterApi.InternalRetrieveAll
 * obtained from CallableFactory. Invalid input is logged and answered with null, an empty string,
 * an empty list or 0 rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Restricts.Extension;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import;
using CyroTix.Process.Lib.Util;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Session;
using static CyroTix.MultiLang.LangHelper;

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        /// <summary>
        /// Returns the records of movement table defno that belong to the given object or catalog
        /// record, preferring records held in the current change range over a database query. A
        /// record of the wrong type, or a defno that is not a physical movement child of the
        /// record's table, gives null after logging.
        /// </summary>
        public IList<IRecord> TransRecords(IAppContext env, IRecord record, int defno, IList<int> sortFids)
        {
            // The cast yields null both for a null record and for any record that is not a
            // StateTableObjCatReader, so one check covers both cases.
            var stStateTransTable = record as StateTableObjCatReader;
            if (stStateTransTable == null)
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllTransRecords",
                    "3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt");
                return null;
            }
            var defDb = (DefDbObjCat)stStateTransTable.Key.DefDb();
            if (defDb.IsTransPhysicalChild(defno) == false)
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllTransRecords",
                    "5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defno, defDb.TableNo);
                return null;
            }
            // The soft cast yields null when the context has no change range or holds another
            // IChangeRange implementation, and in that case only the database path runs.
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var apiSession = env.Find<IApiSession>(RuleArgNames.Session);
            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // If the change range holds at least one matching record, only those are returned and
            // stored records of the same movement are not merged in. An empty local result falls
            // through to the query.
            if(changeRange != null)
            {
                var localRelatedChangeRecords = stStateTransTable.Trans(changeRange, apiSession, restrictions, defno).Cast<IRecord>().ToList();
                if (localRelatedChangeRecords.Count > 0)
                    return localRelatedChangeRecords;
            }

            // Item1 is the SQL text tying rows to the parent record and Item2 its arguments. The
            // extra clause is joined with AND, so a row must satisfy both conditions.
            var whereClauseInfos = FilterApiHelper.BuildParentClause(defno, record, changeRange, apiSession);
            var whereClause = whereClauseInfos.Item1;
            whereClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defno);

            // With null sortFids no ordering is passed on. Otherwise each field sorts ascending in
            // list order, so [3, 7] orders by field 3 and then by field 7.
            FIdOrderSet foSet = null;
            if (sortFids != null)
                foSet = new FIdOrderSet(sortFids.Select(fid => new FIdOrder(DbOrder.Asc, fid)));

            return CallableFactory.Call<IFilterApi>()
                .InternalRetrieveAll(defno, -1, whereClause, whereClauseInfos.Item2, foSet, apiSession, restrictions)
                .Select(r => (IRecord)r)
                .ToList();
        }

        /// <summary>
        /// Generates a sequence number for field fId, falling back to the context's current record
        /// when none is passed. Every failure path returns an empty string: no record, a template
        /// record, a movement record without a main side, or an exception from GenerateSequenceNo.
        /// </summary>
        public string GetSequenceNumber(IAppContext env, int fId, string seqNoDef, IRecord record)
        {
            record = record ?? env.Find<IRecord>(RuleArgNames.CurrentRecord);

            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "GetNextFreeRecordID",
                    T("3621#Der reingereichte Datensatz ist null"));
                return string.Empty;
            }
            if (record is StateTableTemplate)
            {
                DebugLog.Log(env, LogCategories.Error, "GetNextFreeRecordID",
                    T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return string.Empty;
            }
        
            // For a movement record the number is generated on its main-side record. MainSide can
            // be null, which is why the null check below repeats.
            var tstTrans = record as StateTableTransReader;
            if (tstTrans != null)
                record = tstTrans.MainSide;
        
            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
        
            if (record == null)
                return string.Empty;

            // A record that is not a StateTableReader makes this cast throw. Because the cast sits
            // before the try block, that exception reaches the caller instead of being turned into
            // an empty string.
            var str = ((StateTableReader)record);
            var session = env.Find<IApiSession>(RuleArgNames.Session);
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            try
            {
                return CallableFactory.Call<IRecordApi>().GenerateSequenceNo(str, fId, seqNoDef, restrictions, changeRange, session);
            }
            catch (Exception nf)
            {
                // Errors are only recorded when the context carries an import result. The SysError
                // gets the rule name and the record's unique id so the failure can be traced to
                // its rule and row. Without an import result the exception is swallowed.
                var lExceptions = env.Find<IStateTableImportResult>(RuleArgNames.StateTableImportResult);
                if (lExceptions != null)
                {
                    var vRuleName = env.Find<string>(RuleArgNames.RuleName);
                    var vSysErrorItem = new SysError(nf, -1, nf.Message, vRuleName, record.Key.UniqueId);
                    lExceptions.AddErrors(new List<SysError> {vSysErrorItem});
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The checks run from cheapest to most general: an IList&lt;IRecord&gt; or any ICollection
        /// answers from its Count, while another IEnumerable is enumerated in full. Null and
        /// non-enumerable objects give 0.
        /// </summary>
        public int Count(IAppContext env, object obj)
        {
            if(obj is IList<IRecord> recordCollection)
                return recordCollection.Count;
            if (obj is ICollection collection)
                return collection.Count;
            if (obj is IEnumerable enumerable)
                return enumerable.Count();
            return 0;
            
        }

        /// <summary>
        /// Passes -1 as the error number, the value ShowErrorMessageEx lets the caller choose.
        /// </summary>
        public bool ShowErrorMessage(IAppContext env, int fId, string message)
        {
            return StateTableAccess.AddErrorMessage(env, fId, -1, message, DebugLog.Log);
            
        }

        public bool ShowErrorMessageEx(IAppContext env, int fId, int errorNumber, string message)
        {
            return StateTableAccess.AddErrorMessage(env, fId, errorNumber, message, DebugLog.Log);

        }

        /// <summary>
        /// Passes -1 as the warning number, the value ShowInfoMessageEx lets the caller choose.
        /// </summary>
        public bool ShowInfoMessage(IAppContext env, int fId, string message)
        {
            return StateTableAccess.AddInfoMessage(env, fId, -1, message, DebugLog.Log);
        }

        public bool ShowInfoMessageEx(IAppContext env, int fId, int warningNumber, string message)
        {
            return StateTableAccess.AddInfoMessage(env, fId, warningNumber, message, DebugLog.Log);
        }

        /// <summary>
        /// A missing current record is logged but still returned as null, so callers must check the
        /// result.
        /// </summary>
        public IRecord GetCurrentRecord(IAppContext env)
        {
            var result = env.Find<IRecord>(RuleArgNames.CurrentRecord);

            if (result == null)
            {
                DebugLog.Log(env, LogCategories.Error, "GetCurrentRecord", T("3630#Der aktuelle Datensatz ist null"));
            }

            return result;
        }

        /// <summary>
        /// Builds one text block per save error of the context's change range. Each block starts
        /// with a line break, then the error number line and the message line, so two errors give
        /// two such blocks. The record is only type-checked; the errors come from the change range,
        /// not from the record itself.
        /// </summary>
        public string ErrorMessage(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "ErrorMessage",
                    T("3621#Der reingereichte Datensatz ist null"));
                return string.Empty;
            }

            if (record is StateTableReader != true)
            {
                DebugLog.Log(env, LogCategories.Error, "ErrorMessage",
                    T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return string.Empty;
            }

            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            if (changeRange == null)
                return string.Empty;

            if (changeRange.SaveErrors == null)
                return string.Empty;

            string errMsg = string.Empty;
            foreach (var err in changeRange.SaveErrors)
            {
                errMsg += "\r\n" + T("1212#Fehlernummer") + ": " + err.ErrorNumber + "\r\n";
                errMsg += T("5182#Fehlermeldung") + ": " + err.ErrorString + "\r\n";
                var innerEx = err.GetInnerException();
                // The inner exception line is added only when it is non-empty and differs from the
                // main message, so the same text is not printed twice.
                if (innerEx != err.ErrorString && string.IsNullOrEmpty(innerEx) == false)
                    errMsg += T("5787#Interne Fehlermeldung") + ": " + err.GetInnerException() + "\r\n";
            } 

            return errMsg;
        }
        
        /// <summary>
        /// Returns the first non-zero error number among the change range's save errors, or 0 if
        /// there is none. For numbers [0, 17, 4] the result is 17.
        /// </summary>
        public int ErrorNumber(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "ErrorNumber",
                    T("3621#Der reingereichte Datensatz ist null"));
                return 0;
            }

            if (record is StateTableReader != true)
            {
                DebugLog.Log(env, LogCategories.Error, "ErrorNumber",
                    T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return 0;
            }

            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            if (changeRange == null)
                return 0;

            if (changeRange.SaveErrors == null)
                return 0;

            if (changeRange.SaveErrors.Any() == false)
                return 0;

            // Liefert die erste Fehlernummer, die nicht 'null' ist
            return changeRange.SaveErrors.FirstOrDefault(se => se.ErrorNumber != 0)?.ErrorNumber ?? 0;
        }

        /// <summary>
        /// ToList returns a new list, so callers can change it without altering the change range's
        /// errors. A missing change range gives null after logging.
        /// </summary>
        public IList<SysError> GetSysErrorsFromRecord(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "GetSysErrorsFromRecord",
                    T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }

            if (record is StateTableReader != true)
            {
                DebugLog.Log(env, LogCategories.Error, "GetSysErrorsFromRecord",
                    T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return null;
            }

            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            if (changeRange != null)
                return changeRange.SaveErrors.ToList();

            DebugLog.Log(env, LogCategories.Error, "GetSysErrorsFromRecord",
                T("3679#Der ChangeRange für diesen Datensatz ist null"));
            return null;
        }

        /// <summary>
        /// Wraps the plain where clause in a SqlString and forwards to GetRecordSetNew.
        /// </summary>
        public IList<IRecord> GetRecordSet(IAppContext env, int defNo, string whereClause, int? clientId, bool useRestrictions,
            bool useStoreRestrictions, int? ifTransObjCatTableNo)
        {
            return GetRecordSetNew(
                env, defNo, new SqlString(whereClause), clientId, useRestrictions, useStoreRestrictions, ifTransObjCatTableNo);
        }

        /// <summary>
        /// Forwards to GetRecordSetNew2, which reads the restriction set from the thread's security
        /// token itself.
        /// </summary>
        public IList<IRecord> GetRecordSetNew(
            IAppContext env,
            int defNo,
            SqlString whereClause,
            int? clientId,
            bool useRestrictions,
            bool useStoreRestrictions,
            int? ifTransObjCatTableNo)
        {
            return GetRecordSetNew2(
                env, defNo, whereClause, clientId, ifTransObjCatTableNo);
        }
        
        /// <summary>
        /// Runs a filtered query on table defNo. An unknown table gives an empty list. A movement
        /// table needs ifTransObjCatTableNo, otherwise an empty list is returned as well.
        /// Exceptions are logged and answered with an empty list, while a null query result is
        /// passed through as null.
        /// </summary>
        public IList<IRecord> GetRecordSetNew2(
            IAppContext env,
            int defNo,
            SqlString whereClause,
            int? clientId,
            int? ifTransObjCatTableNo)
        {
            var defDb = DefUtils.DefDb(defNo);

            if (defDb == null)
            {
                LogWrapper.Write("Rule " + env.Find<string>(RuleArgNames.RuleName) +
                                 " uses " + defNo + ", which does not exist (not licensed, not valid, not existing)");
                return new List<IRecord>();
            }

            // Movement rows of different object tables share one movement table, so a movement
            // query must name its object table.
            if (defDb is DefDbTrans && ifTransObjCatTableNo == null)
            {
                DebugLog.Log(env, LogCategories.Error, "GetRecordSet",
                    T("3581#Wenn eine Bewegungstabellennummer angegeben wird muss immer eine Objekttabellennummer mit übergeben werden"));
                
                LogWrapper.Write("Rule " + env.Find<string>(RuleArgNames.RuleName) +
                                 " uses " + defNo + ", but does not supply an object def no");
                return new List<IRecord>();
            }

            try
            {
                var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());;
                // The restrictions are cloned for another client only when the caller supplies
                // clientId and restrictions exist. With null restrictions, the clientId has no
                // effect on the query.
                var targetClientId = clientId == null ? SecurityToken.FromThread().MandantId : clientId.Value;
                if (restrictions != null && clientId != null)
                    restrictions = restrictions.CloneAndChangeMandatorRestriction(targetClientId);
            
                // uplink filtering. Must always be done manually
                var whereClauseImpl = whereClause == null
                    ? new Tuple<string, SqlArgSet>(null, new SqlArgSet())
                    : whereClause.GetStatementArgSet();
                // Item2 can be null, and a fresh set is created so the Add calls below always have
                // a target.
                var newArgs = whereClauseImpl.Item2 ?? new SqlArgSet();
                // With no SQL text, the object table number is passed as a parent-table argument instead of
                // being appended as a clause.
                if (ifTransObjCatTableNo != null && string.IsNullOrEmpty(whereClauseImpl.Item1))
                    newArgs.Add(new FIdArg(FKenns.ParentTableNo, ifTransObjCatTableNo.Value));
            
                var apiSession = env.Find<IApiSession>(RuleArgNames.Session);
                IList<IRecord> result = null;
                StateTableReader[] statementIncrementalData;

                if (string.IsNullOrEmpty(whereClauseImpl.Item1))
                {
                    // This path passes the restriction set as well, so restrictions and the client
                    // change above take effect with or without a where clause.
                    statementIncrementalData = CallableFactory
                        .Call<IFilterApi>()
                        .InternalRetrieveAll(defNo, -1, null, newArgs, null, apiSession, restrictions);
                }
                else
                {
                    var vSqlStatement = whereClauseImpl.Item1;

                    // Add new statement to the where clause in case of trans clause
                    if (ifTransObjCatTableNo != null)
                    {
                        vSqlStatement = vSqlStatement +
                                        " AND " + FilterApiHelper.BuildCompare(defNo, FKenns.ParentTableNo, "ifTransObjCatTableNo", "=", false);
                        // The argument name must match the placeholder name given to BuildCompare,
                        // or the comparison would have no value bound.
                        newArgs.Add(new SqlArg("ifTransObjCatTableNo", ifTransObjCatTableNo.Value));
                    }
                
                    statementIncrementalData = CallableFactory
                        .Call<IFilterApi>()
                        .InternalRetrieveAll(defNo, -1, vSqlStatement, newArgs, null, apiSession, restrictions);
                }

                // A null retrieval result leaves result null, so this path can return null, unlike
                // the error paths, which return an empty list.
                if (statementIncrementalData != null)
                    result = statementIncrementalData.Select(r => (IRecord)r).ToList();
                return result;

            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "GetRecordSet", "unable to get recordset");
                LogWrapper.LogException(e, "Rule " + env.Find<string>(RuleArgNames.RuleName) +
                                           " crashed in Brick LhStateTableApi_GetRecordSetNew2");
            }
            return new List<IRecord>();
        }

        /// <summary>
        /// Wraps the plain where clause in a SqlString and forwards to GetTransRecordSeNew.
        /// </summary>
        public IList<IRecord> GetTransRecordSet(
            IAppContext env,
            int defNo,
            IRecord objCatRecord,
            string whereClause,
            int? clientId,
            bool useRestrictions,
            bool useStoreRestrictions)
        {
            return GetTransRecordSeNew(
                env, defNo, objCatRecord, new SqlString(whereClause), clientId, useRestrictions, useStoreRestrictions);
        }
        
        /// <summary>
        /// Forwards to GetTransRecordSeNew2 with the context, table number, object or catalog
        /// record, where clause and client id.
        /// </summary>
        public IList<IRecord> GetTransRecordSeNew(
            IAppContext env,
            int defNo,
            IRecord objCatRecord,
            SqlString whereClause,
            int? clientId,
            bool useRestrictions,
            bool useStoreRestrictions)
        {
            return GetTransRecordSeNew2(env, defNo, objCatRecord, whereClause, clientId);
            
        }
    }
}
