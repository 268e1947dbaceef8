/*
 * Scripting helpers for state-table records. TransferOTransRecordStartToUTrans handles a change to
 * field 138 or 148 on a parent record for each of its UTrans child records. Depending on the
 * transfer type it copies the new value or shifts each child's start and finish by a duration,
 * which CalculateDuration derives from the parent's old and new start. ValidityRecordCache keeps
 * the results of a caller-supplied delegate in the shared ValidityCache, nested by install id,
 * mandant id, defNo and lower-cased value, with a validity range and a creation time on each
 * entry. SetRecordChanged, SetRecordChanged2 and SetCardChanged write the server's current time
 * into the TimeStamp field, flag the record as changed on the change range, or both; the last two
 * share SetTimeStamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Session;
using NodaTime;
using NodaTime.TimeZones;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Class of CustomScriptHelpers
    /// </summary>
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        /// <summary>
        /// Trägt die Startzeit des OTransRecords in den UTrans-Satz ein
        /// </summary>
        /// <param name="env">Environment of the script</param>
        /// <param name="oTransRecord">Auftrag, zu dem der UTrans gehört</param>
        /// <param name="fIdChanged">FId des Feldes, das geändert wurde</param>
        /// <param name="defNoUtrans">DefNo des UTransatzes</param>
        /// <param name="transferType">Externer Tyo</param>
        /// <param name="useOffset">Use Offset</param>
        /// <returns>Funktionserfolg</returns>
        public bool TransferOTransRecordStartToUTrans(IAppContext env, IRecord oTransRecord, int fIdChanged, int defNoUtrans, int transferType, bool useOffset)
        {
            ChangeRangeAdapter changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            // Writes are only accepted while a change range exists. If that range is already
            // committing, it must also be in a save context. Otherwise the method throws instead
            // of returning false, unlike the other failure paths below.
            if (changeRange == null || (changeRange.IsInCommitting && !changeRange.IsInSaveContext))
            {
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // This check comes before the null check, so transfer type 0 reports success even for
            // a null record.
            if (transferType == 0)// nothing to do
            {
                return true;
            }

            if (oTransRecord == null)
            {
                DebugLog.Log(env, LogCategories.Error, nameof(TransferOTransRecordStartToUTrans), LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }

            // The source must not itself be a UTrans record, because its children are read below
            // through the cast to StateTableTransReader.
            if (oTransRecord.Type == StateTableType.UTrans)
            {
                DebugLog.Log(env, LogCategories.Error, nameof(TransferOTransRecordStartToUTrans), LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return false;
            }

            // Only changes to FId 138 or 148 are transferred. Any other FId skips the block and
            // returns true without writing anything.
            switch (fIdChanged)
            {
                case 138:
                case 148:
                    DefDb defDb = oTransRecord.Key.DefDb();
                    // The "as" cast gives null both for an unknown defNo and for a definition that
                    // is not a DefDbUTrans. Both cases are logged and return false.
                    DefDbUTrans defDbUtrans = DefUtils.DefDb(defNoUtrans) as DefDbUTrans;
                    if (defDbUtrans == null)
                    {
                        DebugLog.Log(env, LogCategories.Error, nameof(TransferOTransRecordStartToUTrans),
                            "Error getting DefDB for " + defNoUtrans);
                        return false;
                    }
                    Field fieldOTrans = defDb.FieldsFId(fIdChanged);
                    Field fieldUTrans = defDbUtrans.FieldsFId(fIdChanged);
                    // If either definition lacks the changed field, there is nothing to copy, and
                    // this counts as success.
                    if (fieldOTrans == null || fieldUTrans == null)
                    {
                        return true;
                    }
                    object value = StateTableAccess.GetFieldValue<Object>(env, fIdChanged, oTransRecord);
                    // The old value is only used by transfer type 2, to find the children that
                    // still hold the parent's previous value.
                    object valueOld = StateTableAccess.GetFieldOldValue<Object>(env, fIdChanged, (StateTableReader)oTransRecord);

                    Field field148 = defDbUtrans.FieldsFId(148);
                    Field field140 = defDbUtrans.FieldsFId(140);
                    // The shift stays zero unless transfer type is 3, so only revision mode moves
                    // any dates.
                    Intervall revstdura = new Intervall(0d);

                    Field field138U = defDbUtrans.FieldsFId(138);
                    Field field139U = defDbUtrans.FieldsFId(139);

                    // Revision mode measures how far the parent's start moved, taking date 138
                    // together with time 148. Example: old start day D at 08:00 and new start day
                    // D+2 at 08:00 give a shift of 48 hours.
                    if (transferType == 3)
                    {
                        if ((defDb.FieldsFId(138) == null) || (field138U == null))
                        {
                            return true;
                        }
                        Field fieldExtEind = defDbUtrans.FieldsFId(148);
                        DateTime? sollAnfang = StateTableAccess.GetFieldValueType<DateTime>(env, 138, oTransRecord);
                        // The old date is only read when 138 itself changed. Otherwise old and new
                        // date are equal, and only the 148 time part can move.
                        DateTime? sollAnfangAlt = fIdChanged == 138 ? (DateTime?)StateTableAccess.GetFieldOldValue<object>(env, 138, (StateTableReader)oTransRecord) : sollAnfang;
                        if (!sollAnfang.HasValue || !sollAnfangAlt.HasValue) { return true; }
                        Intervall? vorgabeIstEind = fieldExtEind != null ? StateTableAccess.GetFieldValueType<Intervall>(env, 148, oTransRecord) : null;
                        Intervall? vorgabeIstEindAlt = fieldExtEind != null ? (Intervall?)StateTableAccess.GetFieldOldValue<object>(env, 148, (StateTableReader)oTransRecord) : null;
                        // CalculateDuration returns the absolute gap between old and new start, so
                        // the shift is never negative.
                        revstdura = CalculateDuration(null, sollAnfangAlt, sollAnfang, vorgabeIstEindAlt, vorgabeIstEind);
                    }

                    ChangeRangeAdapter cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                    IApiSession session = env.Find<IApiSession>(RuleArgNames.Session);

                    RestrictionSet optionen = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

                    // Fetches the child records of definition defNoUtrans. The change range and
                    // session come from the env, and the restriction options from the current
                    // thread's security token.
                    IEnumerable<StateTableUTransReader> utrans = ((StateTableTransReader)oTransRecord).UTrans(cr, defNoUtrans, session, optionen, false, false, false);
                    // Failed writes set ret to false but do not stop the loop, so every child is
                    // still processed.
                    bool ret = true;

                    foreach (StateTableUTransReader utran in utrans)
                    {
                        // cont1 decides whether the plain copy of the new value after the switch
                        // runs for this child.
                        bool cont1 = false;
                        switch (transferType)
                        {
                            //StartWhole
                            case 2:

                                // Only children whose current value equals the parent's old value
                                // receive the new one. object.Equals also treats two nulls as
                                // equal, so children that were changed separately are left alone.
                                if (object.Equals(StateTableAccess.GetFieldValue<object>(env, fIdChanged, utran), valueOld))
                                {
                                    cont1 = true;
                                }
                                break;
                            //Revision
                            case 3:

                                const int fIdStartDate = 138;
                                const int fIdFinishDate = 139;
                                const int fIdStartTime = 148;
                                const int fIdFinishTime = 140;

                                // If a child has no start date, the current local time is used
                                // instead, converted with NodaTime into the time zone of the
                                // thread's security token.
                                DateTime? dtsolla = StateTableAccess.GetFieldValueType<DateTime>(env, fIdStartDate, utran);
                                if (!dtsolla.HasValue)
                                {
                                    var tzdb = TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
                                    dtsolla = SystemClock.Instance.GetCurrentInstant().InZone(tzdb).LocalDateTime.ToDateTimeUnspecified();
                                }

                                // The child's start is built from its date, plus hours and minutes
                                // of field 148 (seconds dropped), plus the shift. Example: day D
                                // at 22:30 with a 3-hour shift becomes day D+1 at 01:30.
                                DateTime dtsoll = dtsolla.Value;
                                TimeSpan tssolla = new TimeSpan(0, 0, 0);
                                if (field148 != null)
                                {
                                    Intervall? isola = StateTableAccess.GetFieldValueType<Intervall>(env, fIdStartTime, utran);
                                    if (isola != null)
                                    {
                                        tssolla = new TimeSpan(isola.Value.Hours, isola.Value.Minutes, 0);
                                    }
                                    dtsoll = dtsoll.Add(tssolla);
                                }
                                dtsoll = dtsoll.Add(new TimeSpan(revstdura.Hours, revstdura.Minutes, 0));

                                // The finish is only moved when the child definition has field 139
                                // and the child has a finish date. Otherwise dtend stays null and
                                // the finish fields are not written.
                                DateTime? dtend = null;
                                if (field139U != null)
                                {
                                    DateTime? enda = StateTableAccess.GetFieldValueType<DateTime>(env, fIdFinishDate, utran);
                                    if (enda != null)
                                    {
                                        dtend = enda;
                                        TimeSpan tsenda = new TimeSpan(0, 0, 0);
                                        if (field140 != null)
                                        {
                                            Intervall? isola = StateTableAccess.GetFieldValueType<Intervall>(env, fIdFinishTime, utran);
                                            if (isola != null)
                                            {
                                                tsenda = new TimeSpan(isola.Value.Hours, isola.Value.Minutes, 0);
                                            }
                                            dtend = dtend.Value.Add(tsenda);
                                        }
                                        dtend = dtend.Value.Add(new TimeSpan(revstdura.Hours, revstdura.Minutes, 0));
                                    }
                                }
                                // The shifted start is split again into a date for 138 and an
                                // hour/minute interval for 148, so a move past midnight also
                                // changes the date.
                                if (!StateTableAccess.SetValue(env, utran, new FieldValue(field138U, dtsoll.Date)))
                                {
                                    ret = false;
                                }
                                if (field148 != null)
                                {
                                    if (!StateTableAccess.SetValue(env, utran, new FieldValue(field148, new Intervall(dtsoll.Hour, dtsoll.Minute))))
                                    {
                                        ret = false;
                                    }
                                }
                                if (dtend != null)
                                {
                                    if (!StateTableAccess.SetValue(env, utran, new FieldValue(field139U, dtend.Value.Date)))
                                    {
                                        ret = false;
                                    }
                                    if (field140 != null)
                                    {
                                        if (!StateTableAccess.SetValue(env, utran, new FieldValue(field140, new Intervall(dtend.Value.Hour, dtend.Value.Minute))))
                                        {
                                            ret = false;
                                        }
                                    }
                                }
                                // Revision mode leaves cont1 false, because it has already written
                                // its own values and the plain copy must not overwrite 138 or 148
                                // with the parent's value.
                                break;
                            // Any other transfer type, including 1, copies the new value to every
                            // child without comparing.
                            default:
                                cont1 = true;
                                break;
                        }
                        //transfer
                        if (cont1)
                        {
                            // Writes the parent's new value into the child's field with the same
                            // FId. A failure is logged and makes the result false.
                            if (!StateTableAccess.SetValue(env, utran, new FieldValue(fieldUTrans, value)))
                            {
                                ret = false;
                                DebugLog.Log(env, LogCategories.Error, nameof(TransferOTransRecordStartToUTrans),
                                    LangHelper.T("3690#Der Wert konnte nicht gesetzt werden"));
                            }
                        }
                    }
                    // Returns false only if at least one child write failed.
                    return ret;
            }
            return true;
        }

        /// <summary>
        /// returns from a cached value on Composite (Level, DefNo, Value, Searchdate)
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="value">Value</param>
        /// <param name="defNo">The card with the Value</param>
        /// <param name="searchDate">The searchdate</param>
        /// <param name="maxageseconds">How long the values are valid, default is 10.</param>
        /// <param name="recordExpression">function for getting the value from the database</param>
        /// <returns>Result</returns>
        public object ValidityRecordCache(IAppContext env, string value, int defNo, DateTime? searchDate, int? maxageseconds, object recordExpression)
        {
            // Any exception, including one from the delegate, is logged and turns into null, so
            // callers cannot tell a failure from a cached null result.
            try
            {
                int mandantId = SecurityToken.FromThread().MandantId;
                var tzdb = TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
                DateTime now = SystemClock.Instance.GetCurrentInstant().InZone(tzdb).LocalDateTime.ToDateTimeUnspecified();

                // The search date is cut to a whole day and defaults to today in the user's time
                // zone. maxageseconds defaults to 10.
                searchDate = searchDate == null ? now.Date : searchDate.Value.Date;
                maxageseconds = maxageseconds == null ? 10 : maxageseconds.Value;

                // Each dictionary level is created on first use. The key path is install id, then
                // mandant id, then defNo, then value.
                if (!ValidityCache.ContainsKey(SecurityToken.FromThread().InstallId))
                {
                    ValidityCache.Add(SecurityToken.FromThread().InstallId, new Dictionary<int, Dictionary<int, Dictionary<string, List<Tuple<DateTime, DateTime, Object, DateTime>>>>>());
                }

                var levelDic = ValidityCache[SecurityToken.FromThread().InstallId];
                if (!levelDic.ContainsKey(mandantId))
                {
                    levelDic.Add(mandantId, new Dictionary<int, Dictionary<string, List<Tuple<DateTime, DateTime, object, DateTime>>>>());
                }
                Dictionary<int, Dictionary<string, List<Tuple<DateTime, DateTime, object, DateTime>>>> defNoDic = levelDic[mandantId];

                if (!defNoDic.ContainsKey(defNo))
                {
                    defNoDic.Add(defNo, new Dictionary<string, List<Tuple<DateTime, DateTime, object, DateTime>>>());
                }
                Dictionary<string, List<Tuple<DateTime, DateTime, object, DateTime>>> valueDic = defNoDic[defNo];

                // Lower-casing makes lookups by value case-insensitive. A null value throws here
                // and ends in the catch.
                value = value.ToLower();
                if (!valueDic.ContainsKey(value))
                {
                    valueDic.Add(value, new List<Tuple<DateTime, DateTime, object, DateTime>>());
                }

                List<Tuple<DateTime, DateTime, object, DateTime>> temporalValueList = valueDic[value];

                // Picks the first entry whose inclusive from/to range contains the search day.
                var tempCached = (from tuple in temporalValueList where (tuple.Item1 <= searchDate.Value) && (tuple.Item2 >= searchDate.Value) select tuple).FirstOrDefault();
                if (tempCached != null)
                {
                    // An entry expires once its creation time plus maxageseconds lies before now.
                    // Example: created at 12:00:00 with a maximum age of 10 seconds, it has
                    // expired at 12:00:11. The expired entry is removed so that a fresh result
                    // replaces it.
                    var expired = tempCached.Item4.AddSeconds(maxageseconds.Value) < now;
                    if (expired)
                    {
                        temporalValueList.Remove(tempCached);
                        tempCached = null;
                    }
                }

                if (tempCached != null) return tempCached.Item3;

                // Only a Func<IRecord, object> is called. Anything else results in a null record,
                // which is still cached for the search day.
                var recordcall = recordExpression as Func<IRecord, Object>;

                object record = null;

                DateTime? validityFrom = searchDate;
                DateTime? validityTo = searchDate;

                if (recordcall != null)
                {
                    // The delegate is always called with null as its argument.
                    record = recordcall(null);

                    // If the result is an IRecord, its fields 138 and 139 set the entry's validity
                    // range, so later searches on any day in that range are answered from the
                    // cache. Any other result is valid only for the search day.
                    if (record is IRecord)
                    {
                        validityFrom = StateTableAccess.GetFieldValueType<DateTime>(env, 138, record as IRecord);
                        validityTo = StateTableAccess.GetFieldValueType<DateTime>(env, 139, record as IRecord);
                    }
                }
                // If the record lacks field 138 or 139, .Value throws here and nothing is cached.
                // The stored creation time is what the expiry check above compares against.
                tempCached = new Tuple<DateTime, DateTime, object, DateTime>(validityFrom.Value, validityTo.Value, record, now);
                temporalValueList.Add(tempCached);

                return tempCached.Item3;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, nameof(ValidityRecordCache), LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                return null;
            }

        }

        /// <summary>
        /// Änderungszeitpunkt setzen
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="record">Datensatz</param>
        /// <returns>Erfolg</returns>
        public bool SetRecordChanged(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, nameof(SetRecordChanged), LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            if (!(record is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Error, nameof(SetRecordChanged), LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return false;
            }
            var rec = (StateTableReader)record;
            // The time comes from the server's IAdminApi, not from the local clock.
            DateTime currentDateTime = CallableFactory.Call<IAdminApi>().GetCurrentDateTime();
            // Writes that time into the field the record's definition marks as TimeStamp.
            var fieldsetFId = StateTableAccess.SetValue(env, rec, new FieldValue(rec.Key.DefDb().FieldsFId(FKenns.TimeStamp), currentDateTime));
            ChangeRangeAdapter rangeadapter = env.Find(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            // The changed flag is set only when the env carries a change range. The return value
            // reflects only the timestamp write.
            if (rangeadapter != null)
            {
                rangeadapter.SetIsCardChanged(rec, true);
            }
            return fieldsetFId;
        }

        /// <summary>
        /// Set modification time for a record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="record">Record</param>
        /// <returns>True on success</returns>
        public bool SetRecordChanged2(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, nameof(SetRecordChanged), LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            if (!(record is StateTableReader rec))
            {
                DebugLog.Log(env, LogCategories.Error, nameof(SetRecordChanged), LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return false;
            }

            // Unlike SetRecordChanged, this writes only the timestamp and does not flag the record
            // as changed on the change range.
            return SetTimeStamp(env, rec);
        }
        /// <summary>
        /// Sets the timestamp of an record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="rec">Record</param>
        /// <returns>True on success</returns>
        private static bool SetTimeStamp(IAppContext env, StateTableReader rec)
        {
            // Shared by SetRecordChanged2 and SetCardChanged. It writes the server's current time
            // into the TimeStamp field and returns the result of the write.
            DateTime currentDateTime = CallableFactory.Call<IAdminApi>().GetCurrentDateTime();
            return StateTableAccess.SetValue(env, rec, new FieldValue(rec.Key.DefDb().FieldsFId(FKenns.TimeStamp), currentDateTime));
        }

        /// <summary>
        /// Set Changed only not Time stamp
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="record">Record</param>
        /// <returns>True on success</returns>
        public bool SetCardChanged(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, nameof(SetRecordChanged), LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            if (!(record is StateTableReader rec))
            {
                DebugLog.Log(env, LogCategories.Error, nameof(SetRecordChanged), LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return false;
            }
            ChangeRangeAdapter rangeadapter = env.Find(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            // Without a change range, this returns false before writing anything, so the timestamp
            // is not set either.
            if (rangeadapter == null)
            {
                return false;
            }
            // The changed flag is set before the timestamp write, so it stays set even if that
            // write fails.
            rangeadapter.SetIsCardChanged(rec, true);

            return SetTimeStamp(env, rec);
        }

        /// <summary>
        /// Berechnet den Intervall zweier gegebener Zeit- und Datumsangaben.
        /// </summary>
        /// <param name="env">Die Umgebung eines SAUs.</param>
        /// <param name="startDate">Startdatum</param>
        /// <param name="endDate">Endedatum</param>
        /// <param name="startTime">Startzeit im Format hh:mm</param>
        /// <param name="endTime">Endzeit im Format hh:mm</param>
        /// <returns>Ergebnis des Intervalls</returns>
        public Intervall CalculateDuration(IAppContext env, DateTime? startDate, DateTime? endDate, Intervall? startTime, Intervall? endTime)
        {
            // Without a start date, the duration is zero, whatever the other arguments are.
            if (!startDate.HasValue)
            {
                return new Intervall(0d);
            }

            if (!endDate.HasValue)
            {
                // A missing end date means the same day, a missing start time means 00:00, and a
                // missing end time means 24:00.
                endDate = startDate;
            }

            if (!startTime.HasValue)
            {
                startTime = new Intervall(0, 0);
            }

            if (!endTime.HasValue)
            {
                endTime = new Intervall(24, 0);
            }

            // 24:00 cannot be built into a DateTime, so it becomes 00:00 of the next day. Example:
            // start day D at 22:00 with no end date or time gives day D+1 at 00:00, which is 2
            // hours.
            if (endTime.Value.TotalMinutes == 1440) //24h
            {
                endTime = new Intervall(0d);
                endDate = endDate.Value.Date.AddDays(1);
            }

            // Only the date part of each DateTime and the hours and minutes of each Intervall are
            // used. Seconds and any time of day carried by the dates are ignored.
            var fromDateTime = new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day, startTime.Value.Hours, startTime.Value.Minutes, 0);
            var toDateTime = new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day, endTime.Value.Hours, endTime.Value.Minutes, 0);

            // Returns the absolute difference, so swapping start and end gives the same interval.
            return new Intervall(fromDateTime < toDateTime ? (toDateTime - fromDateTime) : (fromDateTime - toDateTime));
        }
    }
}
