using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ZalroNor.Context;
using ZalroNor.Parameter;
using ZalroNor.Util;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Restricts.Extension;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        #region valid time sensitive methods

        /// <summary>
        /// liefert den gültigen und erste Datensatz aus dem gewünschten Objekt anhand seiner Datumsfelder aus einem OB oder Kat
        /// </summary>
        /// <param name="objCatRecord">Ein StateTableReader von einem OB oder einem Katalog</param>
        /// <param name="defNoTrans">defno einer Bewegung</param>
        /// <param name="transName">der name der bewegung die aufgerufen werden soll sofern mehrere vorhanden sind</param>
        /// <returns>ein StateTableReader</returns>
        public IRecord GetFirstValidityRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, string transName)
        {
            // && binds tighter than ||, so this rejects a null record, a record whose type is
            // neither Database nor Catalogue, and also any record that is not a StateTableReader
            // whatever its type. The cast in the call below relies on this check.
            if (null == objCatRecord || (objCatRecord.Type != StateTableType.Object) && (objCatRecord.Type != StateTableType.Catalog) || !(objCatRecord is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Error, "GetFirstValidityTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            // The definition must be an object or catalogue definition, because only that type can
            // answer which movements are its physical children.
            var objCatDeflib = objCatRecord.Key.DefDb() as DefDbObjCat;
            if (null == objCatDeflib)
            {
                DebugLog.Log(env, LogCategories.Error, "GetFirstValidityTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            // defNoTrans must be a physical child movement of this object or catalogue. Otherwise
            // null is returned before any lookup is made.
            if (!objCatDeflib.IsTransPhysicalChild(defNoTrans))
            {
                DebugLog.Log(env, LogCategories.Error, "GetFirstValidityTransRecord",
                    LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defNoTrans, objCatDeflib.TableNo));
                return null;
            }

            // Restrictions come from the security token of the current thread, so the result
            // depends on the user the calling thread runs as.
            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // If the change range in the context is missing or is not a ChangeRangeAdapter, null
            // is passed on.
            var crRaw = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            var result = CallableFactory.Call<IValidityTransApi>()
                .GetFirstValidityTrans(crRaw, defNoTrans, null, (StateTableReader)objCatRecord, transName, env, restrictions);

            return result;
        }


        /// <summary>
        /// liefert den gültigen Datensatz aus dem gewünschten Objekt anhand des Datums
        /// </summary>
        /// <param name="objCatRecord">Ein StateTableReader von einem OB oder einem Katalog</param>
        /// <param name="defNoTrans">defno einer Bewegung</param>
        /// <param name="transName">der name der bewegung die aufgerufen werden soll sofern mehrere vorhanden sind</param>
        /// <returns>ein StateTableReader</returns>
        public IRecord GetActiveValidityTransRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, string transName)
        {
            if (null == objCatRecord || (objCatRecord.Type != StateTableType.Object) && (objCatRecord.Type != StateTableType.Catalog) || !(objCatRecord is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Error, "GetActiveValidityTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            var objCatDeflib = objCatRecord.Key.DefDb() as DefDbObjCat;
            if (null == objCatDeflib)
            {
                DebugLog.Log(env, LogCategories.Error, "GetActiveValidityTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            if (!objCatDeflib.IsTransPhysicalChild(defNoTrans))
            {
                DebugLog.Log(env, LogCategories.Error, "GetActiveValidityTransRecord",
                    LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defNoTrans, objCatDeflib.TableNo));
                return null;
            }

            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            var crRaw = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            var result = CallableFactory.Call<IValidityTransApi>()
                .GetActiveValidityTrans(crRaw, defNoTrans, (StateTableReader)objCatRecord, transName, env, restrictions);

            return result;
        }

        /// <summary>
        /// liefert den gültigen und neusten Datensatz aus dem gewünschten Objekt anhand seiner Datumsfelder aus einem OB oder Kat
        /// </summary>
        /// <param name="env"></param>
        /// <param name="objCatRecord">Ein StateTableReader von einem OB oder einem Katalog</param>
        /// <param name="defNoTrans">defno einer Bewegung</param>
        /// <param name="startDate">das aktuelle Startdatum</param>
        /// <param name="transName">der name der bewegung die aufgerufen werden soll sofern mehrere vorhanden sind</param>
        /// <returns>ein StateTableReader</returns>
        public IRecord GetNextValidityTransRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName)
        {
            // A null ignoreGuid means no record is excluded from the successor search.
            return GetNextValidityTransRecordEx(env, objCatRecord, defNoTrans, startDate, transName, null);
        }

        /// <summary>
        /// liefert den gültigen und neusten Datensatz aus dem gewünschten Objekt anhand seiner Datumsfelder aus einem OB oder Kat
        /// mit erweiterten BIAC ignore Möglichkeiten (GUID)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="objCatRecord">Ein StateTableReader von einem OB oder einem Katalog</param>
        /// <param name="defNoTrans">defno einer Bewegung</param>
        /// <param name="startDate">das aktuelle Startdatum</param>
        /// <param name="transName">der name der bewegung die aufgerufen werden soll sofern mehrere vorhanden sind</param>
        /// <param name="ignoreGuid">Guid des Datensatzes welcher der lokalen Datenbasis bekannt ist, aber noch nicht in dieser liegt</param>
        /// <returns>ein StateTableReader</returns>
        public IRecord GetNextValidityTransRecordEx(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName, Guid? ignoreGuid)
        {
            if (null == objCatRecord || (objCatRecord.Type != StateTableType.Object) && (objCatRecord.Type != StateTableType.Catalog) || !(objCatRecord is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Error, "GetPreviousValidityRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            var objCatDeflib = objCatRecord.Key.DefDb() as DefDbObjCat;
            if (null == objCatDeflib)
            {
                DebugLog.Log(env, LogCategories.Error, "GetNextValidityTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            if (!objCatDeflib.IsTransPhysicalChild(defNoTrans))
            {
                DebugLog.Log(env, LogCategories.Error, "GetNextValidityTransRecord",
                    LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defNoTrans, objCatDeflib.TableNo));
                return null;
            }

            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            var crRaw = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            // The successor is searched relative to startDate.
            var result = CallableFactory.Call<IValidityTransApi>()
                .GetSuccessorValidityTrans(crRaw, defNoTrans, startDate, ignoreGuid, (StateTableReader)objCatRecord, transName, env, restrictions);

            return result;
        }

        /// <summary>
        /// liefert den davor gültigen und neusten Datensatz mit der geforderten defno (BEW oder OB)
        /// </summary>
        /// <param name="objCatRecord">Ein StateTableReader von einem OB oder einem Katalog</param>
        /// <param name="defNoTrans">defno einer Bewegung</param>
        /// <param name="startDate">das aktuelle Startdatum</param>
        /// <param name="transName">der name der bewegung die aufgerufen werden soll sofern mehrere vorhanden sind</param>
        /// <returns>ein StateTableReader</returns>
        public IRecord GetPreviousValidityRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName)
        {
            // A null ignoreGuid means no record is excluded from the predecessor search.
            return GetPreviousValidityRecordEx(env, objCatRecord, defNoTrans, startDate, transName, null);
        }

        /// <summary>
        /// This works like GetPreviousValidityRecord, but the record with ignoreGuid is left out of
        /// the predecessor search. It runs the same checks as the other validity methods and
        /// returns null when any of them fails.
        /// </summary>
        public IRecord GetPreviousValidityRecordEx(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName, Guid? ignoreGuid)
        {
            if (null == objCatRecord || (objCatRecord.Type != StateTableType.Object) && (objCatRecord.Type != StateTableType.Catalog) || !(objCatRecord is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Error, "GetPreviousValidityRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            var objCatDeflib = objCatRecord.Key.DefDb() as DefDbObjCat;
            if (null == objCatDeflib)
            {
                DebugLog.Log(env, LogCategories.Error, "GetPreviousValidityTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            if (!objCatDeflib.IsTransPhysicalChild(defNoTrans))
            {
                DebugLog.Log(env, LogCategories.Error, "GetPreviousValidityTransRecord",
                    LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defNoTrans, objCatDeflib.TableNo));
                return null;
            }

            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            var crRaw = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            // The predecessor is searched relative to startDate.
            var result = CallableFactory.Call<IValidityTransApi>()
                .GetPredecessorValidityTrans(crRaw, defNoTrans, startDate, ignoreGuid, (StateTableReader)objCatRecord, transName, env, restrictions);
            return result;
        }

        #endregion

        #region personal function get groups

        /// <summary>
        /// ruft die Gruppen an Einträgen einer Personalfunktionzuordnungsbewegung ab, anhand eines Namens (Eintrag mit Name an 1. Stelle wird für Filterung (Abstrahiert von weiteren Filterparameter) genutzt)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="id">name der PF um die definitionen zu bekommen</param>
        /// <param name="clientId">mandant auf welches gefilter werden soll, wenn null wird der im Security Token genommen</param>
        /// <param name="useRestrictions"> optional, true = BIAC Einschränkungen des Benutzers werden bei der Filterung verwendet; Standard = true</param>
        /// <param name="useStoreRestrictions"> derzeit nicht weiter verwendet</param>
        /// <returns></returns>
        public IList<IRecord> GetPersonalFunctionGroupsRecordset(IAppContext env, string id, int? clientId, bool? useRestrictions, bool? useStoreRestrictions)
        {
            // A clientId of -1 stands for the mandant of the current security token. It is
            // replaced before the null/empty check below, so -1 never counts as "no client".
            if (clientId.HasValue && clientId.Value == -1)
            {
                clientId = SecurityToken.FromThread().MandantId;
            }

            // Null is returned only when there is no client and no id. Either one alone is enough
            // to continue.
            if (!clientId.HasValue && string.IsNullOrEmpty(id))
            {
                return null;
            }

            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
            // The mandator restriction follows clientId only when one is given. Otherwise the
            // token's restrictions stay as they are.
            if (clientId.HasValue)
            {
                restrictions = restrictions.CloneAndChangeMandatorRestriction(clientId.Value);
            }

            // Only an explicit false drops the user restrictions. Null behaves like true, matching
            // the documented default.
            if (useRestrictions.HasValue && useRestrictions.Value == false)
            {
                restrictions = restrictions.CloneAndRemoveUserRestrictions();
            }

            List<PersonnelFunction> pfList;
            // Failures while building the function list are logged and return null, just like an
            // empty list.
            try
            {
                pfList = new List<PersonnelFunction>();
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "GetPersonalFunctionGroupsRecordset", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));

                return null;
            }

            // An empty list gives null rather than an empty result, so callers must check for
            // null.
            if (pfList.Count <= 0)
            {
                return null;
            }

            // The API session is taken from the context and passed on to the retrieval below.
            var api = env.Find<IApiSession>(RuleArgNames.Session);

            var firstname = pfList[0].Name;
            // The first entry's name is always the leading condition. Every further condition is
            // appended to it with OR, so an entry with any of the names is found.
            string filterExpressions = string.Format("#ColumnName({0}, {1})# = #ColumnValue({0}, {1}, '{2}')#", 126, 5, firstname);
            if (pfList.Count > 1)
            {
                // Entries with an empty name, or with the same name as the first entry, are
                // skipped so the first condition is not repeated. For names A, B, A the filter has
                // two conditions, one for A and one for B, joined by OR.
                foreach (var pf in pfList.Where(p => (!string.IsNullOrEmpty(p.Name) && firstname != p.Name)))
                {
                    filterExpressions += " OR ";
                    filterExpressions += string.Format("#ColumnName({0}, {1})# = #ColumnValue({0}, {1}, '{2}')#", 126, 5, pf.Name);
                }
            }

            var stateTableReaders = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(126,
               -1, filterExpressions, null, null, api, restrictions);

            // A null result from the retrieval is passed on as null.
            if (stateTableReaders == null)
            {
                return null;
            }

            // The readers are copied into a new list typed as IRecord.
            return stateTableReaders.Select(r => (IRecord)r).ToList();
        }

        #endregion

        #region record sorting / filtering
        #region sorting
        /// <summary>
        /// This only wraps the constructor. A null sortOrder is passed through unchanged.
        /// </summary>
        public FieldOrder FieldOrder(IAppContext env, int fId, bool? sortOrder)
        {
            return new FieldOrder(fId, sortOrder);
        }

        public IList<IRecord> OrderRecordSet(IAppContext env, IList<IRecord> records, params FieldOrder[] fieldOrderList)
        {
            // A null list is logged as an implementation error and returns null. An empty list
            // passes through and yields an empty list.
            if (records == null)
            {
                DebugLog.Log(env, LogCategories.Error, "OrderRecordSet", LangHelper.T("3631#Die reingereichte Liste ist leer"));
                return null;
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            var resultOrderList = new List<IRecord>();
            // OrderBy is a stable sort, so records that FieldOrderComparer rates as equal keep
            // their input order. The result is a new list, and the input list is left unchanged.
            resultOrderList.AddRange(records.OrderBy(key => key, new FieldOrderComparer(env, fieldOrderList)));
            sw.Stop();

            return resultOrderList;
        }


        #endregion

        #region filtering
        public IList<IRecord> FilterRecordSet(IAppContext env, IList<IRecord> recordSet, object filterExpression)
        {
            if (recordSet == null)
            {
                DebugLog.Log(env, LogCategories.Error, "FilterRecordSet", LangHelper.T("3631#Die reingereichte Liste ist leer"));
                return null;
            }

            // An empty list returns null, the same as a null list, but without logging.
            if (!recordSet.Any())
            {
                return null;
            }

            try
            {
                var resultOrderList = new List<IRecord>();
                // Only a Func<IRecord, object> is applied. Any other kind of expression, including
                // null, falls through to the null return after the finally block.
                var lbExpr = filterExpression as Func<IRecord, object>;

                // A loop context is pushed here. The finally block pops it on every path,
                // including exceptions and the early return.
                var ctx = LoopControlContext.CreateLoopContext();

                if (lbExpr != null)
                {
                    // The count is read once before the loop.
                    var length = recordSet.Count();
                    for (int i = 0; i < length; i++)
                    {
                        if (lbExpr(recordSet[i]).ReturnToBool())
                        {
                            resultOrderList.Add(recordSet[i]);
                        }

                        // The break flag is checked only after the current record has been tested
                        // and possibly added. So the record during which the flag was set is still
                        // in the result.
                        if (ctx.BreakFlag)
                        {
                            break;
                        }
                    }

                    return resultOrderList;
                }



            }
            catch (Exception ex)
            {
                // The error is written both to the debug log and to the general log. The method
                // then returns null instead of rethrowing.
                DebugLog.Log(env, ex, "FilterRecordSet", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.Write("FilterRecordSet failed: " + ex.Message, LogCategories.Error);

            }
            finally
            {
                LoopControlContext.PopLoopContext();
            }


            return null;
        }
        #endregion
        #endregion
        #region Nachfolger Funktionen für Vorgänger/Nachfolger Schnittstelle

        /// <summary>
        /// This returns the predecessor of a movement record, optionally limited to defno. Null and
        /// template records are rejected with a log entry and a null result.
        /// </summary>
        public IRecord TransRecordPredecessor(IAppContext env, IRecord record, int? defno)
        {
            // returns the predecessor of a given transaction record

            if (null == record || record is StateTableTemplate)
            {
                DebugLog.Log(env, LogCategories.Error, "GetTransRecordPredecessor", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            var crRaw = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            // The lookup goes by the record's unique id and table number. It uses the context's
            // change range, the client flag, the API session and the thread's restrictions.
            return CallableFactory.Call<IRecordApi>()
                .GetPredecessor(record.Key.UniqueId, record.Key.DefDbTableNo, crRaw, defno, CallableFactory.IsClient, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
        }

        /// <summary>
        /// This returns the successors of a movement record, optionally limited to defno. Null and
        /// template records are rejected with a log entry and a null result.
        /// </summary>
        public IList<IRecord> TransRecordSuccessors(IAppContext env, IRecord record, int? defno)
        {
            // returns the successors of a given transaction record 

            if (null == record || record is StateTableTemplate)
            {
                DebugLog.Log(env, LogCategories.Error, "GetTransRecordSuccessors", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            // The change range here comes from StateTableAccess.ChangeRangeFromEnv rather than
            // from a direct lookup in the context. The followers are copied into a new list.
            return CallableFactory.Call<IRecordApi>().GetFollowers(record.Key.UniqueId, record.Key.DefDbTableNo, StateTableAccess.ChangeRangeFromEnv(env),
                defno, CallableFactory.IsClient, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), null).ToList<IRecord>();
        }


        #endregion
    }
}
