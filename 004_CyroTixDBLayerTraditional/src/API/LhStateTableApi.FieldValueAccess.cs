/*
 * Reads and writes field values of records for rule scripts, and also moves transaction records
 * under a new parent and locks records. Reads go through GetValue. It maps a multilingual field id
 * to its language variant, fetches the value from StateTableAccess using the session, change range
 * and change found in the context, and turns numeric and bool text into int. The old, database and
 * database-old readers check the record type and the field, then hand off to the matching
 * StateTableAccess call. SetValue writes template, import and export records directly. Any other
 * record needs a usable change range and must not be deleted; locking and change-range failures
 * are rethrown as RuleException. The lock methods call ChangeRangeAdapter.Locking before they read
 * or return the record.
 */
using System;
using System.Globalization;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Export;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        /// <summary>
        /// Returns false, after a log entry, when trans is null, when newParent is not a
        /// StateTableObjCatReader, or when the transaction's table is not a physical child of the
        /// parent's DefDb. Throws when no usable change range exists. Otherwise it returns the
        /// result of the change range's Move.
        /// </summary>
        public bool MoveTrans(IAppContext env,
            IRecord trans,
            IRecord newParent)
        {
            if (trans == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "MoveTrans",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }

            // The pattern match also binds parent, which is the typed reference later handed to
            // Move.
            if (!(newParent is StateTableObjCatReader parent))
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "MoveTrans",
                    LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return false;
            }

            // The parent's DefDb is cast to DefDbObjCat, and the child test uses the TableNo of
            // the transaction's DefDb.
            if (!((DefDbObjCat)newParent.Key.DefDb()).IsTransPhysicalChild(trans.Key.DefDb().TableNo))
            {
                DebugLog.Log(env, LogCategories.Brick, "MoveTrans",
                    LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})",
                        trans.Key.DefDb().TableNo, newParent.Key.DefDb().TableNo));

                return false;
            }

            // The context is read through StateTableAccess here, while SetValue reads the change
            // range straight from the context by RuleArgNames.ChangeRange.
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            // && binds tighter than ||, so this rejects a missing change range, or one that is
            // committing outside a save context. For example, IsInCommitting true with
            // IsInSaveContext true passes, and IsInCommitting false always passes.
            if (changeRange == null || changeRange.IsInCommitting && !changeRange.IsInSaveContext)
            {
                throw new ChangeRangeException(LangHelper.T(
                    "5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // The as-cast passes null to Move for any trans that is not a StateTableTransReader.
            // Restriction options come from the security token of the current thread.
            return changeRange.Move(
                trans as StateTableTransReader,
                parent,
                env.Find<IApiSession>(RuleArgNames.Session),
                RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
        }

        /// <summary>
        /// True only while the rule parameters are a ParameterContext that carries a "sourceparent"
        /// entry.
        /// </summary>
        public bool IsMoving(IAppContext env)
        {
            return env.Find(RuleArgNames.RuleParameters) is ParameterContext p &&
                   p.Find("sourceparent") != null;
        }

        /// <summary>
        /// Logs and returns null for a null record or an unknown field id. For multilingual fields,
        /// locale picks which language variant is read.
        /// </summary>
        public object GetValue(IAppContext env, int fId, IRecord record, string locale = null)
        {
            if (record == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldValue",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }
            
            var field = DefUtils.Field(record.Key.DefDbTableNo, fId);
            // A multilingual field is swapped for its language-specific field, and both fId and
            // field are reassigned so the later read uses the variant.
            if (field != null && field.IsMultiLang)
            {
                if (!string.IsNullOrEmpty(locale))
                {
                    // The locale is lowercased before lookup here. FieldOldValue, FieldDbValue,
                    // FieldDbOldValue and SetValue pass it unchanged.
                    var lang = LHLang.GetLangNo(locale.ToLower());
                    fId = field.GetLangFId(lang);
                    field = DefUtils.Field(record.Key.DefDbTableNo, fId);
                }
                else
                {
                    // With no locale, the variant for an empty language key is used.
                    fId = field.GetLangFId(string.Empty);
                    field = DefUtils.Field(record.Key.DefDbTableNo, fId);
                }
            }

            // An id with no regular field is still read when the DefDb lists it as a drawn field.
            // In that case field stays null, so no number conversion happens below.
            if (null == field && record.Key.DefDb().DrawnFieldsFId(fId) == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldValue",
                    LangHelper.T("3636#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert zurückgegeben werden",
                        fId.ToString(CultureInfo.InvariantCulture),
                        record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture)));
                return null;
            }

            // The as-cast yields null for any IChangeRange that is not a ChangeRangeAdapter, and
            // that null is what StateTableAccess then receives.
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var reversibleChange = env.Find<ReversibleChange>(RuleArgNames.Change);

            var value = StateTableAccess.GetFieldValue<object>(env.Find<IApiSession>(RuleArgNames.Session), changeRange, reversibleChange, fId, record);

            if (value != null)
            {
                if (field != null)
                {
                    // Number, SmallNumber and Bool values are returned as int when their text parses. For
                    // example, "42" becomes 42 and "1" becomes 1. Text that does not parse, such
                    // as "True", is returned unchanged rather than failing.
                    if (field.FieldType == FieldType.Number || field.FieldType == FieldType.SmallNumber ||
                        field.FieldType == FieldType.Bool)
                    {
                        try
                        {
                            // Int32.Parse uses the current culture. "42" gives 42, but
                            // "3000000000" overflows int and "True" is not a number; both throw,
                            // are caught, and return the original value.
                            return Int32.Parse(value.ToString());
                        }
                        catch
                        {
                            return value;
                        }
                    }
                }
            }

            // Long fields would get the same treatment as long. The field types have no separate Long, so
            // this checks Number, which the int branch above already answers: this branch is not reached.
            if (value != null)
            {
                if (field != null)
                    if (field.FieldType == FieldType.Number)
                    {
                        try
                        {
                            return long.Parse(value.ToString());
                        }
                        catch
                        {
                            return value;
                        }
                    }
            }

            // Values of other field types, drawn-field values and null come back exactly as
            // StateTableAccess returned them.
            return value;
        }


        public object FieldValueLock(IAppContext env, int fId, IRecord record)
        {
            // Passes no locale, so a multilingual field is read through its empty-language
            // variant.
            return FieldValueLock2(env, fId, null, record);
        }

        /// <summary>
        /// Unlike GetValue, a null record throws LockingException instead of logging. The lock is
        /// taken first, with the current rule name, and only then is the value read through
        /// GetValue.
        /// </summary>
        public object FieldValueLock2(IAppContext env, int fId, string locale, IRecord record)
        {
            if (record == null)
            {
                throw new LockingException(
                    "5812#Der Datensatz konnte nicht für exklusive Änderungen gesperrt werden.");
            }

            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            var session = env.Find<IApiSession>(RuleArgNames.Session);

            ChangeRangeAdapter.Locking(
                changeRange,
                record as StateTableReader,
                session,
                env.Find<string>(RuleArgNames.RuleName));

            // The read happens after Locking returns, so any exception from Locking skips it.
            return GetValue(env, fId, record, locale);
        }

        /// <summary>
        /// Same locking steps as FieldValueLock2, but returns the record itself instead of a field
        /// value.
        /// </summary>
        public IRecord LockRecord(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                throw new LockingException(
                    "5812#Der Datensatz konnte nicht für exklusive Änderungen gesperrt werden.");
            }

            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
            var session = env.Find<IApiSession>(RuleArgNames.Session);

            ChangeRangeAdapter.Locking(
                changeRange,
                record as StateTableReader,
                session,
                env.Find<string>(RuleArgNames.RuleName));

            return record;
        }

        public object FieldValueLang(IAppContext env, int fId, string locale, IRecord record)
        {
            // Same as GetValue, only with locale placed before record in the signature.
            return GetValue(env, fId, record, locale);
        }

        public object GetOldValue(IAppContext env, int fId, IRecord record)
        {
            // Passes no locale, so the field id is used as given with no language mapping.
            return FieldOldValue(env, fId, null, record);
        }

        /// <summary>
        /// Logs and returns null for a null record, for a record that is not a StateTableReader, or
        /// for an unknown field. Unlike GetValue, there is no drawn-field fallback, and a
        /// multilingual field is only mapped when a locale is given.
        /// </summary>
        public object FieldOldValue(IAppContext env, int fId, string locale, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldOldValue",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }

            if (!(record is StateTableReader stateTableReader))
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldOldValue",
                    LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return null;
            }

            // The field is looked up on the DefDb itself. After a language mapping, field is
            // fetched again, so a variant id the DefDb does not know ends up in the null check
            // below.
            var defDb = DefUtils.DefDb(record.Key.DefDbTableNo);
            var field = defDb.FieldsFId(fId);
            if (field != null && !string.IsNullOrEmpty(locale))
            {
                var lang = LHLang.GetLangNo(locale);
                fId = field.GetLangFId(lang);
                field = defDb.FieldsFId(fId);
            }

            if (null == field)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldOldValue",
                    LangHelper.T("3636#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert zurückgegeben werden",
                        fId.ToString(),
                        record.Key.DefDbTableNo.ToString()));
                return null;
            }

            // The value is returned as StateTableAccess gives it, with no int conversion.
            return StateTableAccess.GetFieldOldValue<object>(env, fId, stateTableReader);
        }

        public object GetDbValue(IAppContext env, int fId, IRecord record)
        {
            return FieldDbValue(env, fId, null, record);
        }

        /// <summary>
        /// Same checks as FieldOldValue, but reads the database value through
        /// StateTableAccess.GetFieldDbValue.
        /// </summary>
        public object FieldDbValue(IAppContext env, int fId, string locale, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldDbValue",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }

            if (!(record is StateTableReader stateTableReader))
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldDbValue",
                    LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return null;
            }

            var defDb = DefUtils.DefDb(record.Key.DefDbTableNo);
            var field = defDb.FieldsFId(fId);
            if (field != null && !string.IsNullOrEmpty(locale))
            {
                var lang = LHLang.GetLangNo(locale);
                fId = field.GetLangFId(lang);
                field = defDb.FieldsFId(fId);
            }

            if (null == field)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldDbValue",
                    LangHelper.T("3636#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert zurückgegeben werden",
                        fId.ToString(),
                        record.Key.DefDbTableNo.ToString()));
                return null;
            }

            return StateTableAccess.GetFieldDbValue<object>(env, fId, stateTableReader);
        }

        public object GetDbOldValue(IAppContext env, int fId, IRecord record)
        {
            return FieldDbOldValue(env, fId, null, record);
        }

        /// <summary>
        /// Same checks as FieldOldValue, but reads the old database value through
        /// StateTableAccess.GetFieldDbOldValue.
        /// </summary>
        public object FieldDbOldValue(IAppContext env, int fId, string locale, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldDbOldValue",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }

            if (!(record is StateTableReader stateTableReader))
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldDbOldValue",
                    LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return null;
            }

            var defDb = DefUtils.DefDb(record.Key.DefDbTableNo);
            var field = defDb.FieldsFId(fId);
            if (field != null && !string.IsNullOrEmpty(locale))
            {
                var lang = LHLang.GetLangNo(locale);
                fId = field.GetLangFId(lang);
                field = defDb.FieldsFId(fId);
            }

            if (null == field)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "FieldDbOldValue",
                    LangHelper.T("3636#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert zurückgegeben werden",
                        fId.ToString(),
                        record.Key.DefDbTableNo.ToString()));
                return null;
            }

            return StateTableAccess.GetFieldDbOldValue<object>(env, fId, stateTableReader);
        }

        public bool SetValueLang(IAppContext env, int fId, object value, string locale, IRecord record)
        {
            // Forwards to SetValue, with locale moved into its trailing optional parameter.
            return SetValue(env, fId, value, record, locale);
        }

        /// <summary>
        /// A null record or an unknown field is logged and still returns true. False means the
        /// record was deleted or the write failed with an exception other than the two rethrown
        /// types.
        /// </summary>
        public bool SetValue(
            IAppContext env,
            int fId,
            object value,
            IRecord record,
            string locale = null)
        {
            if (record == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "SetFieldValue",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return true;
            }

            var field = DefUtils.Field(record.Key.DefDbTableNo, fId);
            if (null == field)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "SetFieldValue",
                    LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden",
                        fId.ToString(),
                        record.Key.DefDbTableNo.ToString()));
                return true;
            }

            // The language variant replaces field only when the DefDb knows it; otherwise the base
            // field is written. The id in log messages stays the fId that was asked for.
            if (field.IsMultiLang)
            {
                var defDb = record.Key.DefDb();
                if (!string.IsNullOrEmpty(locale))
                {
                    var lang = LHLang.GetLangNo(locale);
                    var newLangFid = defDb.FieldsFId(fId).GetLangFId(lang);

                    var newLangField = defDb.FieldsFId(newLangFid);

                    if (newLangField != null)
                    {
                        field = newLangField;
                    }
                }
                else
                {
                    var newLangFid = defDb.FieldsFId(fId).GetLangFId(string.Empty);

                    var newLangField = defDb.FieldsFId(newLangFid);

                    if (newLangField != null)
                    {
                        field = newLangField;
                    }
                }
            }

            try
            {
                // Template, import and export records are written through SetValueImplicit, with
                // no change range and no deleted check. Any exception from them is logged and
                // gives false.
                if (record is StateTableTemplate stateTableTemplate)
                {
                    stateTableTemplate.SetValueImplicit(null, null, new[] {new FieldValue(field, value)});
                    return true;
                }

                if (record is StateTableImport stateTableImport)
                {
                    stateTableImport.SetValueImplicit(null, null, new[] {new FieldValue(field, value)});
                    return true;
                }

                if (record is StateTableExport stateTableExport)
                {
                    stateTableExport.SetValueImplicit(null, null, new[] {new FieldValue(field, value)});
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "SetFieldValue",
                    ex.Message);
                return false;
            }

            // Same change-range rule as MoveTrans, applied only to records that are not template,
            // import or export.
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
            if (changeRange == null || changeRange.IsInCommitting && !changeRange.IsInSaveContext)
            {
                throw new ChangeRangeException(LangHelper.T(
                    "5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // check to make sure the record isn't deleted
            var deleted = changeRange.IsRecordDeleted(record, null);

            // A value cannot be set on a record the change range reports as deleted. The message
            // is logged and false is returned without writing.
            if (deleted)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "SetFieldValue",
                    LangHelper.T("3638#Für das Feld mit der FId {0}, DefDb {1}, kann der Wert {2} nicht gesetzt werden.") +
                    "\r\n" +
                    LangHelper.T(
                        "5809#Ein Datensatz darf nach dem Löschen nicht mehr geändert werden."),
                    fId.ToString(),
                    record.Key.DefDbTableNo.ToString(),
                    value == null ? "" : value.ToString());
                return false;
            }

            try
            {
                // The FieldValue carries the field after language mapping, so the write reaches
                // the variant column.
                var fieldValue = new FieldValue(field, value);
                return StateTableAccess.SetValue(env, record, new[] {fieldValue});
            }
            catch (LockingException ex)
            {
                // A lock failure is logged with the rule name and rethrown as a RuleException with
                // code 100412 and the translated message of the original exception.
                DebugLog.Log(
                    env,
                    ex,
                    "SetFieldValue",
                    LangHelper.T(
                        "5643#Für das Feld mit der FId {0}, DefDb {1}, kann der Wert {2} da der Datensatz nicht für exklusive Änderungen gesperrt werden konnte.",
                        fId.ToString(CultureInfo.InvariantCulture),
                        record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture),
                        value == null ? "" : value.ToString()) + " Rule: " + env.Find(RuleArgNames.RuleName));

                throw new RuleException(env.Find<string>(RuleArgNames.RuleName), 100412, LangHelper.T(ex.Message), true);
            }
            catch (ChangeRangeException ex)
            {
                // A change-range failure is rethrown as a RuleException with code 0, built from
                // the exception's Lang text.
                DebugLog.Log(
                    env,
                    ex,
                    "SetFieldValue",
                    LangHelper.T(
                        "5643#Für das Feld mit der FId {0}, DefDb {1}, kann der Wert {2} nicht gesetzt werden. {3}",
                        fId.ToString(CultureInfo.InvariantCulture),
                        record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture),
                        value == null ? "" : value.ToString(),
                        ex.Lang));

                throw new RuleException(env.Find<string>(RuleArgNames.RuleName), 0, LangHelper.T(ex.Lang));
            }
            catch (Exception ex)
            {
                // Any other exception is only logged, and control falls through to return false.
                DebugLog.Log(
                    env,
                    ex,
                    "SetFieldValue",
                    LangHelper.T("3638#Für das Feld mit der FId {0}, DefDb {1}, kann der Wert {2} nicht gesetzt werden.",
                        fId.ToString(),
                        record.Key.DefDbTableNo.ToString(),
                        value == null ? "" : value.ToString()));
            }
            return false;
        }

        /// <summary>
        /// A null record returns true after logging. The field is looked up with IFieldsFId, and
        /// when it is found the value is written through StateTableAccess.SetDrawnFieldValue and
        /// true is returned whatever that call does.
        /// </summary>
        public bool SetDrawnFieldValue(IAppContext env, int fId, object value, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(
                    env,
                    LogCategories.Brick,
                    "SetDrawnFieldValue",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return true;
            }

            var drawnField = record.Key.DefDb().IFieldsFId(fId);
            if (drawnField != null)
            {
                StateTableAccess.SetDrawnFieldValue(env, record, new[] {new FieldValue(drawnField, value)});
                return true;
            }

            // Reached only when the DefDb has no field for the id, in which case false is
            // returned.
            DebugLog.Log(
                env,
                LogCategories.Brick,
                "SetDrawnFieldValue",
                LangHelper.T("3638#Für das Feld mit der FId {0}, DefDb {1}, kann der Wert {2} nicht gesetzt werden.",
                    fId.ToString(CultureInfo.InvariantCulture),
                    record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture),
                    value == null ? "" : value.ToString()));
            return false;
        }

        public bool SetDrawnFieldValueFromCatalogValue(
            IAppContext env,
            int drawnFieldFid,
            int dataFieldFid,
            int catalogFieldFid,
            IRecord record,
            int? maxageseconds)
        {
            // Forwards every argument unchanged, passing null in the position between
            // catalogFieldFid and record.
            return SetDrawnFieldValueWithCatalogValue(env, drawnFieldFid, dataFieldFid, catalogFieldFid, null, record, maxageseconds);
        }
    }
}
