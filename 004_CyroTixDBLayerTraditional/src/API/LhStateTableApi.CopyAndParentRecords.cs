/*
 * Copies field values from one state-table record to another, resolves related records (the parent
 * object or catalog, its table number, the owning Trans record) for Trans and UTrans records, and
 * sorts record lists with a comparison lambda. Both copy methods first gather FieldValue entries
 * and then write them to the destination in a single StateTableAccess.SetValue call. The lookups
 * take the change range and the API session from env under RuleArgNames keys and pass them to the
 * reader or template classes. Most bad input is logged through DebugLog or LogWrapper and returned
 * as false, null or 0 instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using ZalroNor.Util;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Common.Exceptions.Resources;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Vfm.Common.StateTables;
namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        #region Copy
        /// <summary>
        /// Copies the value of source field FId1 to destination field FId2 for each pair, but only
        /// when the source value counts as filled. It returns false for a null record, identical
        /// keys or an empty list, and otherwise returns the SetValue result. Example: for pairs
        /// (10,20) and (11,21) where field 11 is empty, only one FieldValue is written, into
        /// destination field 20.
        /// </summary>
        public bool CopyNotEmptyFieldsFromOneRecordToAnotherRecord(IAppContext env, IRecord source, IRecord destination, IList<FIdPair> fIdPairs)
        {
            if (source == null)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord), LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": (source)");
                LogWrapper.Write("CopyNotEmptyFieldsFromOneRecordToAnotherRecord - source is null");
                return false;
            }

            if (destination == null)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord), LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": (destination)");
                LogWrapper.Write("CopyNotEmptyFieldsFromOneRecordToAnotherRecord - destination is null");
                return false;
            }

            // Copying a record onto itself is rejected before any table definition is resolved.
            if (source.Key.Equals(destination.Key))
            {
                LogWrapper.Write("CopyNotEmptyFieldsFromOneRecordToAnotherRecord - source and destination are the same");
                return false;
            }

            // Source and destination may belong to different tables, so each field ID is looked up
            // in its own record's definition.
            var sourceDb = source.Key.DefDb();
            var destinationDb = destination.Key.DefDb();

            if (fIdPairs == null || fIdPairs.Count == 0)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord), LangHelper.T("3631#Die reingereichte Liste ist leer"));
                Logging.Message(nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord), "FIdPair-List is empty!");

                return false;
            }


            // Values are collected first and written together by the SetValue call at the end of
            // the method.
            List<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue> fieldValues =
                new List<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue>();
            foreach (var fidPair in fIdPairs)
            {
                var sourceField = sourceDb.FieldsFId(fidPair.FId1);
                var destinationField = destinationDb.FieldsFId(fidPair.FId2);

                // A pair whose field is missing on either side is only logged and skipped, so it
                // does not make the method return false.
                if (sourceField != null && destinationField != null)
                {
                    // The source value is read once for the IsFilled test and read again to build
                    // the FieldValue.
                    if (sourceField.IsFilled(StateTableAccess.GetFieldValue<object>(env, sourceField.FId, source)))
                        fieldValues.Add(new CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue(destinationField, StateTableAccess.GetFieldValue<object>(env, sourceField.FId, source)));
                }
                else
                {
                    // If both fields are missing, both checks run, so two sets of log entries are
                    // written for the one pair.
                    if (sourceField == null)
                    {
                        DebugLog.Log(env,
                                     LogCategories.Debug,
                                     nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord),
                                     LangHelper.T("3686#Das Feld mit der FId {0} konnte nicht kopiert werden da es in der Tabelle {1} nicht existiert",
                                                  fidPair.FId1.ToString(), source.Key.DefDbTableNo.ToString()));
                        Logging.Message(nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord),
                                           "3686#Das Feld mit der FId {0} konnte nicht kopiert werden da es in der Tabelle {1} nicht existiert",
                                           fidPair.FId1, source.Key.DefDbTableNo);
                    }

                    if (destinationField == null)
                    {
                        DebugLog.Log(env,
                                     LogCategories.Debug,
                                     nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord),
                                     LangHelper.T("3686#Das Feld mit der FId {0} konnte nicht kopiert werden da es in der Tabelle {1} nicht existiert",
                                                  fidPair.FId2.ToString(), destination.Key.DefDbTableNo.ToString()));
                        Logging.Message(nameof(LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord),
                                           "C3686#Das Feld mit der FId {0} konnte nicht kopiert werden da es in der Tabelle {1} nicht existiert",
                                           fidPair.FId2, destination.Key.DefDbTableNo);
                    }
                }
            }

            // If every pair was skipped or empty, SetValue is still called, with an empty array.
            return StateTableAccess.SetValue(env, destination, fieldValues.ToArray());
        }

        /// <summary>
        /// Runs the mapping lambda once for each non-virtual source field. A nonzero result names
        /// the destination field that receives the source value, and 0 skips the field. Unlike
        /// CopyNotEmptyFieldsFromOneRecordToAnotherRecord, it copies values whether or not they are
        /// filled, and it returns true when there is nothing to copy.
        /// </summary>
        public bool CopyOneRecordToAnotherRecord(IAppContext env, IRecord source, IRecord destination, object fIdExpression)
        {
            if (source == null)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyOneRecordToAnotherRecord), LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": (source)");
                // The script line read from env under CommandScriptLine is appended so that the
                // log entry points to the calling script line.
                LogWrapper.Write("CopyOneRecordToAnotherRecord - source is null (" + env.Find<string>(RuleArgNames.CommandScriptLine) + ")");
                return false;
            }

            if (destination == null)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyOneRecordToAnotherRecord), LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": (destination)");
                LogWrapper.Write("CopyOneRecordToAnotherRecord - destination is null (" + env.Find<string>(RuleArgNames.CommandScriptLine) + ")");
                return false;
            }

            if (source.Key.Equals(destination.Key))
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyOneRecordToAnotherRecord), LangHelper.T("3688#Die beiden Datensätze sind identisch"));
                LogWrapper.Write("CopyOneRecordToAnotherRecord - source and destination are the same (" + env.Find<string>(RuleArgNames.CommandScriptLine) + ")");
                return false;
            }

            // The as cast yields null for a null argument and for a delegate with any other
            // signature, for example Func<IRecord, IRecord, object>. Both cases end in the same
            // false return.
            var lambdaExpression = fIdExpression as Func<IRecord, IRecord, DefField, object>;
            if (lambdaExpression == null)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyOneRecordToAnotherRecord), LangHelper.T("3687#Die reingereichte Expression ist null"));
                LogWrapper.Write("CopyOneRecordToAnotherRecord - fIdExpression was not a lambda (" + env.Find<string>(RuleArgNames.CommandScriptLine) + ")");
                return false;
            }

            var sourceDb = source.Key.DefDb();
            var destinationDb = destination.Key.DefDb();

            List<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue> fieldValues =
                new List<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue>();
            // Virtual fields are never offered to the lambda, so they are never copied.
            foreach (Field sourceField in sourceDb.Fields.Where(f => !f.IsVirtual))
            {
                // The lambda gets both records and a DefField for the current source field, and
                // Helper.ReturnToInt turns its result into an int. Example: a result of 25 copies
                // this field into destination field 25, while 0 leaves it out.
                var dstFId = Helper.ReturnToInt(lambdaExpression(source, destination, new DefField(sourceDb, sourceField.FId)));
                if (dstFId != 0)
                {
                    var dstField = destinationDb.FieldsFId(dstFId);
                    // If the lambda names a field that the destination table lacks, it is logged
                    // to DebugLog only and the remaining fields are still copied.
                    if (dstField != null)
                    {
                        fieldValues.Add(new CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FieldValue(dstField, StateTableAccess.GetFieldValue<object>(env, sourceField.FId, source)));
                    }
                    else
                    {
                        DebugLog.Log(env,
                                     LogCategories.Debug,
                                     nameof(LhStateTableApi.CopyOneRecordToAnotherRecord),
                                     LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}",
                                                  dstFId.ToString(), destination.Key.DefDbTableNo.ToString()));
                    }
                }
            }

            // No mapped field is treated as success, so the caller gets true and SetValue is not
            // called.
            if (fieldValues.Count == 0)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.CopyOneRecordToAnotherRecord), LangHelper.T("3689#Es gibt nichts was kopiert werden könnte"));
                Logging.Message(nameof(LhStateTableApi.CopyOneRecordToAnotherRecord), "Nothing to copy!");
                return true;
            }

            return StateTableAccess.SetValue(env, destination, fieldValues.ToArray());
        }
        #endregion

        #region Get different Record-Types
        public DefField PlaceHolderDefField(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderSourceRecord(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderDestinationRecord(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }
        #endregion

        #region OTrans, UTrans, OTrans related
        /// <summary>
        /// Returns Object and Catalog records unchanged. For a Trans reader it returns Parent, for
        /// a UTrans reader GetObject, and for a UTrans template GetOTransParent. Any exception is
        /// logged and turned into null.
        /// </summary>
        public IRecord ParentObjCatRecord(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.ParentObjCatRecord), LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }

            try
            {
                if (record.Type == StateTableType.Object || record.Type == StateTableType.Catalog)
                    return record;

                // The as cast gives null when env holds no ChangeRangeAdapter, and that null is
                // passed on to the reader calls unchanged.
                var range = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                // Type and runtime class are both checked; a record that reports Trans but
                // is not a StateTableTransReader throws here and ends in the catch, returning
                // null.
                if (record.Type == StateTableType.Trans && record is StateTableReader transResult)
                    return ((StateTableTransReader)transResult).Parent(range, env.Find<IApiSession>(RuleArgNames.Session));

                if (record.Type == StateTableType.UTrans && record is StateTableReader utransResult)
                    return ((StateTableUTransReader)utransResult).GetObject(range, env.Find<IApiSession>(RuleArgNames.Session));

                // The template case is chosen by runtime class alone, without a Type check, so it
                // also applies to a template whose Type is not UTrans.
                if (record is StateTableUTransTemplate utransTemplateResult)
                    return utransTemplateResult.GetOTransParent(range, env.Find<IApiSession>(RuleArgNames.Session));

                // Any other combination of Type and class is logged as the wrong type and returns
                // null.
                DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.ParentObjCatRecord), LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return null;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, nameof(LhStateTableApi.ParentObjCatRecord), LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.Write(string.Format("ParentObjCatRecord Exception:\n{0}", ex.Message));
            }

            return null;
        }

        /// <summary>
        /// Returns the table number of the record's parent object or catalog. It returns -1 when
        /// the Trans or UTrans parent-number field holds no value, and 0 for a null record, an
        /// unsupported record or an exception, so callers can tell those two cases apart.
        /// </summary>
        public int ParentObjCatRecordDefNo(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "ParentObjCatDefFileNo", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return 0;
            }

            // Unlike ParentObjCatRecord, the change range is read before the try block.
            var range = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            try
            {
                // For an Object or Catalog record, the record itself is the parent, so its own
                // table number is returned.
                if (record.Type == StateTableType.Object || record.Type == StateTableType.Catalog)
                    return record.Key.DefDbTableNo;

                if (record is StateTableReader reader)
                {
                    // For Trans the number comes from its parent table field, for UTrans
                    // from its OTrans's parent table field, read through the current change range and session.
                    if (record.Type == StateTableType.Trans)
                        return reader.ValueType<int>(range, record.Key.DefDb().FieldsFId(FKenns.ParentTableNo), env.Find<IApiSession>(RuleArgNames.Session)) ?? -1;

                    if (record.Type == StateTableType.UTrans)
                        return reader.ValueType<int>(range, record.Key.DefDb().FieldsFId(FKenns.OtransParentTableNo), env.Find<IApiSession>(RuleArgNames.Session)) ?? -1;
                }

                // A UTrans template carries the parent table number as a property, so no field
                // read or session is needed.
                if (record is StateTableUTransTemplate template)
                    return template.ParentTableNo;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "ParentObjCatDefFileNo", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.Write(string.Format("ParentObjCatRecordDefNo Exception:\n{0}", ex.Message));
            }

            return 0;
        }

        /// <summary>
        /// Only a StateTableReader of Type UTrans is accepted; anything else returns null
        /// without a lookup.
        /// </summary>
        public IRecord UTransObjCatRecord(IAppContext env, IRecord record)
        {
            if (record == null || !(record is StateTableReader) || record.Type != StateTableType.UTrans)
            {
                DebugLog.Log(env,
                             LogCategories.Debug,
                             "InvoiceLineItem",
                             LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            try
            {
                var range = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                // Calls GetParent, whereas ParentObjCatRecord calls GetObject for the same record
                // type. Both read the change range and session from env.
                return ((StateTableUTransReader)record).GetParent(range, env.Find<IApiSession>(RuleArgNames.Session));
            }
            catch (Exception ex)
            {
                // An exception is logged with the same null-or-wrong-type message as the guard
                // above, and the caller gets null.
                DebugLog.Log(env,
                             LogCategories.Debug,
                             "GetObjCatRecordFromUTrans",
                             LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                LogWrapper.Write(string.Format("UTransObjCatRecord Exception:\n{0}", ex.Message));
            }

            return null;
        }
        #endregion

        #region Trans&UTrans own Record
        /// <summary>
        /// Finds the Trans record that owns the given record. A Trans record is returned as is, a
        /// UTrans record resolves to its OTrans, and Object or Catalog records give null. A null
        /// record or a template falls back to the current record stored in env.
        /// </summary>
        public IRecord ParentTransRecord(IAppContext env, IRecord record)
        {
            // A template has no stored Trans parent to resolve, so it shares the null path and
            // relies on RuleArgNames.CurrentRecord from env.
            if (record == null || record is StateTableTemplate)
            {
                var placeholder = env.Find<IRecord>(RuleArgNames.CurrentRecord);
                if (placeholder != null)
                    return placeholder;

                // The null-conditional is needed because record may be null here, in which case
                // the message ends with no type name.
                DebugLog.Log(env, LogCategories.Debug, "GetCurrentTransRecord", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt") + ": " + record?.GetType());
                return null;
            }

            switch (record.Type)
            {
                case StateTableType.Object:
                case StateTableType.Catalog:
                    DebugLog.Log(env, LogCategories.Debug, "GetCurrentTransRecord", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt") + ": " + record.Type);
                    return null;
                case StateTableType.Trans:
                    return record;
                case StateTableType.UTrans:
                    var range = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                    // The cast assumes every UTrans record is a StateTableUTransReader. This
                    // branch has no try, so a failed cast or lookup reaches the caller.
                    return ((StateTableUTransReader)record).GetOTrans(range, env.Find<IApiSession>(RuleArgNames.Session));
                // Reached for any StateTableType value not listed above; the message names the
                // runtime class instead of the Type value.
                default:
                    DebugLog.Log(env, LogCategories.Debug, "GetCurrentTransRecord", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt") + ": " + record.GetType());
                    return null;
            }
        }
        #endregion

        #region Sorted record-enumerations
        /// <summary>
        /// Sorts with Enumerable.OrderBy, using each record as its own key and a FuncComparer built
        /// from the lambda as the comparer. The result is a new list, and the input list is left in
        /// its original order. If the argument is not a Func&lt;IRecord, IRecord, object&gt;, the
        /// method logs and returns null.
        /// </summary>
        public IList<IRecord> OrderRecordSetByLambdaExpression(IAppContext env, IList<IRecord> records, object orderLambda)
        {
            if (orderLambda is Func<IRecord, IRecord, object> lambdaExpression)
                return records.OrderBy(key => key, new FuncComparer(lambdaExpression)).ToList();

            DebugLog.Log(env, LogCategories.Debug, nameof(LhStateTableApi.OrderRecordSetByLambdaExpression), LangHelper.T("3687#Die reingereichte Expression ist null"));
            return null;
        }
        #endregion
    }
}
