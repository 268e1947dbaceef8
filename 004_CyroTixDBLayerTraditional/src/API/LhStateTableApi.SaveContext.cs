/*
 * Scripting operations on state-table records. They write field values produced by a callback,
 * build field values, save and revert records, copy fields between records and return random
 * numbers. They also run a save context and flag series so their dates are left unchanged. Most
 * operations read shared state from the IAppContext: the change range, the rule name, the session
 * and an optional import result. SaveContext2 runs its callback between SaveContextBegin and
 * SaveContextEnd, then disposes the context it opened. SetFieldValuesByList opens a loop context
 * so the value callback can skip or stop the iteration.
 */
using ZalroNor.Context;
using ZalroNor.Parameter;
using ZalroNor.Util;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CyroTix.DBLayer.Traditional.API {
    public partial class LhStateTableApi : ILhStateTableApiScripting {

        /// <summary>
        /// Builds one FieldValue per FId from the delegate in expr and writes them all to the
        /// record in one SetValue call. The result is false if any value could not be converted or
        /// SetValue failed.
        /// </summary>
        public bool SetFieldValuesByList(IAppContext env, IRecord record, IList<int> fieldFids, string locale, object expr) {
            var result = true;
            // A null record, key or table definition is logged and the call returns true without
            // writing anything.
            if (record == null || null == record.Key || null == record.Key.DefDb()) {
                DebugLog.Log(env, LogCategories.Error, "SetFieldValuesByList", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return true;
            }
            List<FieldValue> values = new List<FieldValue>();
            DefDb defDbTable = record.Key.DefDb();
            bool addFids = false;
            // With no FId list given, every field of the record's table is used. When a locale is
            // set, a multi-language field is replaced by its language-specific FId.
            if (fieldFids == null) {
                fieldFids = new List<int>();
                addFids = true;
            }
            foreach (Field field in defDbTable.Fields) {
                if (addFids && !fieldFids.Contains(field.FId)) {
                    if (!String.IsNullOrEmpty(locale) && field.IsMultiLang) {
                        String langNo = LHLang.GetLangNo(locale);
                        int fId = field.GetLangFId(langNo);
                        fieldFids.Add(fId);
                    } else {
                        fieldFids.Add(field.FId);
                    }
                }
            }
            // Any expr that is not a Func<int, object> ends the call with true and nothing
            // written, after the FId list was already built.
            var valueDelegate = expr as Func<int, object>;
            if (valueDelegate == null) {
                return true;
            }
            // The loop context lets the delegate set ContinueFlag or BreakFlag while it runs. The
            // matching PopLoopContext in the finally block keeps create and pop calls paired even
            // when an exception leaves the loop.
            var continueAndBreak = LoopControlContext.CreateLoopContext();
            try {
                foreach (var fId in fieldFids) {
                    var value = valueDelegate(fId);
                    // ContinueFlag drops the value just computed and is reset, so it affects only
                    // that one FId.
                    if (continueAndBreak.ContinueFlag) {
                        continueAndBreak.ContinueFlag = false;
                        continue;
                    }

                    FieldValue fieldValue;
                    if (FieldValue.TryGetFieldValue(defDbTable.TableNo, fId, value, out fieldValue)) {
                        values.Add(fieldValue);
                    } else {
                        result = false;
                    }
                    // BreakFlag is checked after the value was added, so the value computed for
                    // the breaking FId is still written.
                    if (continueAndBreak.BreakFlag) {
                        break;
                    }
                }
                // SetValue is placed before && result so it runs even when an earlier conversion
                // already failed.
                result = StateTableAccess.SetValue(env, record, values.ToArray()) && result;
            } catch (ChangeRangeException rangeEx) {
                DebugLog.Log(env, rangeEx, "SetFieldValuesByList", LangHelper.T("5874#Für DefDb {0}, können die Werte nicht gesetzt werden.", record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture)) + rangeEx.Lang);
                // A ChangeRangeException is logged and turned into a RuleException that carries
                // the current rule name from env. Any other exception is logged and turns into
                // false.
                throw new RuleException(env.Find<String>(RuleArgNames.RuleName), 0, LangHelper.T(rangeEx.Lang));
            } catch (Exception ex) {
                DebugLog.Log(env, ex, "SetFieldValuesByList", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.Write(ex.Message + "\n" + ex.StackTrace);
                return false;
            } finally {
                LoopControlContext.PopLoopContext();
            }
            return result;

        }

        /// <summary>
        /// Same as FieldValueItem2 without a locale, so the FId is used exactly as given.
        /// </summary>
        public FieldValue GetFieldValue(IAppContext env, int fId, object value, int defno) {
            return FieldValueItem2(env, fId, value, defno, null);
        }

        /// <summary>
        /// Always returns a FieldValue. Whenever the table, the field or the value conversion
        /// fails, it falls back to a FieldValue with table number 0 and the raw value.
        /// </summary>
        public FieldValue FieldValueItem2(IAppContext env, int fId, object value, int defno, String locale) {
            DefDb defDb = DefUtils.DefDb(defno);
            if (defDb == null) {
                return new FieldValue(0, fId, value);
            }
            
            Field field = defDb.FieldsFId(fId);
            // With a locale, the base FId is swapped for the language-specific FId and the field
            // is looked up again. The lookup runs only if the base field exists.
            if (field != null && !String.IsNullOrEmpty(locale)) {
                String langNo = LHLang.GetLangNo(locale);
                fId = field.GetLangFId(langNo);
                field = defDb.FieldsFId(fId);
            }
            if (field == null) {
                DebugLog.Log(env, LogCategories.Error, "FieldValueItem", LangHelper.T("3639#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein FieldValueItem erzeugt werden", fId.ToString(), defno.ToString(), value == null ? "" : value.ToString()));
                return new FieldValue(0, fId, value);
            }
            FieldValue fieldValueItem;
            // TryGetFieldValue leaves the out value null on failure, and the null check below
            // catches that case.
            FieldValue.TryGetFieldValue(defno, fId, value, out fieldValueItem);
            if (fieldValueItem != null) {
                return fieldValueItem;
            } else {
                DebugLog.Log(env, LogCategories.Error, "FieldValueItem", LangHelper.T("3640#Das Feld mit der FId {0} kann den Wert {1} nicht annehmen. Es kann kein FieldValueItem erzeugt werden",
                    fId.ToString(), value == null ? "" : value.ToString(), defno.ToString()));
                fieldValueItem = new FieldValue(0, fId, value);
                return fieldValueItem;
            }
        }

        /// <summary>
        /// A null record falls back to the DefDb number stored in env under RuleArgNames.DefDbNo.
        /// </summary>
        public int GetTableNo(IAppContext env, IRecord record) {
            if (record == null) {
                return env.Find<int>(RuleArgNames.DefDbNo);
            } else {
                return record.Key.DefDbTableNo;
            }
        }

        public bool SaveRecord(IAppContext env, IRecord record) {
            // A null record also fails the is test, so null and wrong types both give false.
            if (!(record is StateTableReader)) {
                DebugLog.Log(env, LogCategories.Error, "DefFileNo", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return false;
            }
            return StateTableAccess.Save(env, (StateTableReader)record);
        }


        public int GetDefFileNo(IAppContext env, FieldValue fieldValueItem) {
            return fieldValueItem.DefDbTableNo;
        }

        public int GetFId(IAppContext env, FieldValue fieldValueItem) {
            return fieldValueItem.FId;
        }

        public object GetFieldValueItemValue(IAppContext env, FieldValue fieldValueItem) {
            return fieldValueItem.Value;
        }


        /// <summary>
        /// NextDouble lies in [0, 1), so the result lies in [min, max) when min &lt; max. For
        /// example, min 2, max 5 and a draw of 0.5 give 0.5 * 3 + 2 = 3.5.
        /// </summary>
        public double Random(IAppContext env, double min, double max) {
            return Rnd.NextDouble() * (max - min) + min;
        }

        /// <summary>
        /// A negative n makes the List capacity constructor throw, and n = 0 yields an empty list.
        /// </summary>
        public IList<double> ManyRandom(IAppContext env, int n, double min, double max) {
            var list = new List<double>(n);
            for (int i = 0; i < n; i++) {
                list.Add(Rnd.NextDouble() * (max - min) + min);
            }
            return list;
        }

        /// <summary>
        /// Same as SaveContext2.
        /// </summary>
        public IList<SysError> SaveContext(IAppContext env, Object modificationsTree) {
            return SaveContext2(env, modificationsTree);
        }

        public IList<SysError> SaveContext2(IAppContext env, Object modificationsTree) {

            // The modifications tree must be a Func<Object>. Anything else is logged with its type
            // name and the call returns null without opening a save context.
            var modCallalbeFunc = modificationsTree as Func<Object>;
            if (modCallalbeFunc == null) {
                LogWrapper.Write("savecontext modCallalbeFunc is empty value: " + (modificationsTree != null ? modificationsTree.GetType().FullName : ""), LogCategories.Error);
                return null;
            }

            // A present import result selects Import lock priority and turns on the import
            // bookkeeping below.
            var import = env.Find<IStateTableImportResult>(RuleArgNames.StateTableImportResult);
            SaveContextBeginData beginData = SaveContextBegin(env, (import != null ? LockPriority.Import : LockPriority.Normal));

            // Returning here happens before the try block, so there is no context to clear or
            // dispose.
            if (beginData.Current == null) {
                LogWrapper.Write("savecontext beginData.current is empty", LogCategories.Error);
                return null;
            }

            try {
                var sucsess = false;
                Exception exception = null;
                // An exception from the callback is held back so that SaveContextEnd still runs
                // with success false. The exception is thrown again only after the import
                // bookkeeping is done.
                try {
                    sucsess = modCallalbeFunc().ReturnToBool();
                } catch (Exception exceptionEx) {
                    LogWrapper.LogException(exceptionEx, "exception while calling savecontext callback. Rule: " + env.Find(RuleArgNames.RuleName), LogCategories.Error, true);
                    exception = exceptionEx;
                }
                var current = beginData.Current;
                // The modified and created record GUIDs and the modified records are read from the
                // context before SaveContextEnd runs, and only when an import result exists.
                var modifiedRecodGuids = import != null ? current.ModifiedRecordGuids() : null;
                var modifiedRecords = import != null ? current.ModifiedRecords() : null;
                var createdRecodGuids = import != null ? current.CreatedRecordGuids() : null;

                // A null error list means the save succeeded, and only then are the GUIDs passed
                // to the import result. Otherwise the errors and the affected records are recorded
                // with the import handling from env.
                var errors = SaveContextEnd(env, beginData, sucsess);
                if (errors == null) {
                    if (import != null) {
                        import.AddModifiedRecordGuids(modifiedRecodGuids);
                    }
                    if (import != null) {
                        import.AddCreatedRecordGuids(createdRecodGuids);
                    }

                } else {
                    var handling = env.Find<StateTableImport>(RuleArgNames.ImportHandling);
                    if (import != null) {
                        import.AddErroneousRecords(errors, beginData.Current, modifiedRecords, handling);
                    }
                    if (import != null) {
                        import.AddErrors(errors);
                    }
                }
                if (exception != null) {
                    throw exception;
                }
                return errors;
            } catch (RuleException rufex) {
                LogWrapper.LogException(rufex, "unable to execute savecontext callback. Rule: " + env.Find(RuleArgNames.RuleName), LogCategories.Error, true);
                DebugLog.Log(env, rufex.InnerException, "SaveContext", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                List<SysError> errList = new List<SysError>();
                LogWrapper.Write(rufex.Message + "\n" + rufex.StackTrace);
                if (!rufex.CancelSaveOnly) {
                    throw;
                }
                // The exception's own Errors are used when it has any. Otherwise a single SysError
                // is built from its message id, message and rule name.
                if (rufex.Errors != null && rufex.Errors.Length > 0) {
                    errList.AddRange(rufex.Errors);
                } else {
                    errList.Add(new SysError(rufex, rufex.MessageId, rufex.Message, rufex.RuleName));
                }
                return errList;
            } catch (Exception EX) {
                LogWrapper.LogException(EX, "unable to execute savecontext brick");
                throw;
            } finally {
                // Each path that reaches the try block clears and disposes the save context in
                // this finally block, whether it returns or throws.
                if (beginData.Current != null) {
                    beginData.Current.Clear();
                    beginData.Current.Dispose();
                }
            }
        }

        /// <summary>
        /// sets a flag, ensures that no dates of a series are changed.
        /// <para>ChangeRange.PreventSeriesUpdate = true</para>
        /// <para>STATEONLY</para> 
        /// </summary>
        public bool PreventUpdateSeries(IAppContext env) {
            // No change range in env means nothing can be flagged, and the call reports false.
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            if (changeRange == null) {
                return false;
            }
            changeRange.PreventSeriesUpdate = true;
            return true;
        }


        /// <summary>
        /// adds a record of which all records are to be prevented to be updated
        /// <para>STATEONLY</para> 
        /// </summary>
        public bool PreventUpdateSeries2(IAppContext env, IRecord seriesTemplate) {
            // Returns false when env has no change range. Otherwise it records the template's
            // GlobalKey in a list created on first use.
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            if (changeRange == null) {
                return false;
            }
            if (changeRange.PreventSeriesUpdateSingles == null) {
                changeRange.PreventSeriesUpdateSingles = new List<GlobalKey>();
            }
            var key = new GlobalKey(seriesTemplate);
            // Keys already present are not added again, which relies on GlobalKey equality.
            if (!changeRange.PreventSeriesUpdateSingles.Contains(key)) {
                changeRange.PreventSeriesUpdateSingles.Add(key);
            }
            return true;
        }


        public bool IsUpdateSeriesPrevented(IAppContext env) {
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            if (changeRange == null) {
                return false;
            }
            return changeRange.PreventSeriesUpdate;
        }

        /// <summary>
        /// The global PreventSeriesUpdate flag takes precedence. Without it, the answer is whether
        /// this template's GlobalKey was registered through PreventUpdateSeries2.
        /// </summary>
        public bool IsUpdateSeriesPrevented2(IAppContext env, IRecord seriesTemplate) {
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            if (changeRange == null) {
                return false;
            }
            if (changeRange.PreventSeriesUpdate) {
                return true;
            }
            if (changeRange.PreventSeriesUpdateSingles == null) {
                return false;
            }
            GlobalKey key = new GlobalKey(seriesTemplate);
            return changeRange.PreventSeriesUpdateSingles.Contains(key);
        }

        /// <summary>
        /// The record is used only for the type check, and the change range from env is what gets
        /// reset to the database values. Every path returns true, so failures show only in the
        /// debug log.
        /// </summary>
        public bool RevertRecord(IAppContext env, IRecord record) {
            if (record as StateTableReader != null) {
                var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
                if (changeRange != null) {
                    changeRange.ClearWithDbOldValues();
                } else {
                    DebugLog.Log(env, LogCategories.Error, "SaveContext", LangHelper.T("3679#Der ChangeRange für diesen Datensatz ist null"));
                }
            } else {
                DebugLog.Log(env, LogCategories.Error, "RevertRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
            }
            return true;
        }

        /// <summary>
        /// A null template gives null and a StateTableTemplate gives an empty list. Any other type
        /// is cast to StateTableTransReader, and that cast throws for other record types.
        /// </summary>
        public IList<IRecord> TransRecordsForSeriesTemplate(IAppContext env, IRecord template) {
            if (template == null) {
                DebugLog.Log(env, LogCategories.Error, "GetAllTransRecordsOfASeries", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }
            if (template as StateTableTemplate != null) {
                return new List<IRecord>();
            }
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            // Series records are read through the change range from env, which is null if it is
            // not a ChangeRangeAdapter. The read uses the session from env and the restriction
            // options of the current thread's security token.
            return ((StateTableTransReader)template).GetSeriesRecords(changeRange, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(CyroTix.Framework.Session.SecurityToken.FromThread())).Select(r => (IRecord)r).ToList();
        }

        public bool CopyFieldsFromOneRecordToManyRecords(IAppContext env, IRecord source, IList<IRecord> destination, IList<FIdPair> fIdPairs) {
            // Select is lazy and All stops at the first false, so destinations after the first
            // failed copy are not copied at all. An empty destination list yields true.
            return destination.Select(dest => CopyFieldsFromOneRecordToAnotherRecord(env, source, dest, fIdPairs)).All(r => r == true);
        }

        /// <summary>
        /// Copies each FId1 value of the source to FId2 of the destination through one SetValue
        /// call. The copy is refused for null records, for identical keys and for an empty pair
        /// list.
        /// </summary>
        public bool CopyFieldsFromOneRecordToAnotherRecord(IAppContext env, IRecord source, IRecord destination, IList<FIdPair> fIdPairs) {
            if (source == null) {
                DebugLog.Log(env, LogCategories.Error, "CopyFieldsFromOneRecordToAnotherRecord", LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": (source)");
                LogWrapper.Write("CopyFieldsFromOneRecordToAnotherRecord - source is null");
                return false;
            }
            if (destination == null) {
                DebugLog.Log(env, LogCategories.Error, "CopyFieldsFromOneRecordToAnotherRecord", LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": (destination)");
                LogWrapper.Write("CopyFieldsFromOneRecordToAnotherRecord - destination is null");
                return false;
            }
            if (source.Key.Equals(destination.Key)) {
                LogWrapper.Write("CopyOneRecordToAnotherRecord - source and destination are the same");
                return false;
            }
            DefDb fromDefDb = source.Key.DefDb();
            DefDb toDefDb = destination.Key.DefDb();
            if (fIdPairs == null || fIdPairs.Count == 0) {
                DebugLog.Log(env, LogCategories.Error, "CopyFieldsFromOneRecordToAnotherRecord", LangHelper.T("3631#Die reingereichte Liste ist leer"));
                Logging.Message("CopyFieldsFromOneRecordToAnotherRecord", "FIdPair-List is empty!");
                return false;
            }
            var values = new List<FieldValue>();
            // A pair whose source or destination field does not exist is logged and skipped, and
            // the other pairs are still copied. If every pair is skipped, SetValue receives an
            // empty array.
            foreach (var pair in fIdPairs) {
                Field fromField = fromDefDb.FieldsFId(pair.FId1);
                Field toField = toDefDb.FieldsFId(pair.FId2);
                if (fromField != null && toField != null) {
                    values.Add(new FieldValue(toField, StateTableAccess.GetFieldValue<object>(env, fromField.FId, source)));
                } else {
                    if (fromField == null) {
                        Logging.Message("CopyFieldsFromOneRecordToAnotherRecord", "Copy not possible Field FId {0} in Table {1} is not existing!", pair.FId1, source.Key.DefDbTableNo);
                    }
                    if (toField == null) {
                        Logging.Message("CopyFieldsFromOneRecordToAnotherRecord", "Copy not possible Field FId {0} in Table {1} is not existing!", pair.FId2, destination.Key.DefDbTableNo);
                    }
                }
            }
            return (StateTableAccess.SetValue(env, destination, values.ToArray()));
        }
    }
}
