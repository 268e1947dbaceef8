using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Logging;
using CyroTix.Framework.ParameterMapper;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Export;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Cancel;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Vfm.Common.StateTables;
using ZalroNor;
using ZalroNor.Context;

#pragma warning disable SA1413
#pragma warning disable SA1601
#pragma warning disable SA1410
#pragma warning disable SA1313
#pragma warning disable SA1408
#pragma warning disable SA1633
namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    /// <summary>
    /// Access helpers for statetable records.
    /// </summary>
    public static partial class StateTableAccess
    {
        /// <summary>
        /// Retrieves the change range of an action plugin from its environment object.
        /// </summary>
        /// <param name="env">Environment Object of the action plugin</param>
        /// <returns>the changerange contained in the env object</returns>
        public static ChangeRangeAdapter ChangeRangeFromEnv(IAppContext env)
        {
            // Returns null when env is null, when nothing is registered under the change-range
            // key, or when the registered change range is not a ChangeRangeAdapter.
            return env?.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
        }

        /// <summary>
        /// Find a trans record
        /// </summary>
        /// <param name="cr">ChangeRange</param>
        /// <param name="session">Session</param>
        /// <param name="objCatTblNo">tblNo of object table of the trans</param>
        /// <param name="transTblNo">tblNo of the trans to be found</param>
        /// <param name="uniqueId">Guid of the trans to be found</param>
        /// <param name="restricts">Recordbase, Tranche &amp; Freeway</param>
        /// <param name="utransChildTableNo">tblNo of the predecessor of the trans to be found</param>
        /// <param name="utransChildGuid">Guid of the predecessor of the trans to be found</param>
        /// <returns>StateTableReader of the found trans or null</returns>
        public static StateTableTransReader FindTransRecord(
            ChangeRangeAdapter cr,
            IApiSession session,
            int objCatTblNo,
            int transTblNo,
            Guid uniqueId,
            RestrictionSet restricts,
            int utransChildTableNo = 0,
            Guid? utransChildGuid = null)
        {
            // The guards check only the table numbers. uniqueId, restricts and session are passed
            // on unchecked.
            DefGuard.IsObjCat("objCatTblNo should be a object table", objCatTblNo);
            DefGuard.IsTrans("transTblNo should be the number of trans table", transTblNo);
            DefGuard.IsTransParent("objCatTblNo should be the parent of transTblNo", objCatTblNo, transTblNo);

            // Lookup order: records held in the change range, then the session's pending commit
            // and saved lists, then the manager cache, then the server. Anything edited or deleted
            // in this scope is returned before a server copy can replace it.
            if (cr != null)
            {
                var gk = new GlobalKey(transTblNo, uniqueId);
                // A record changed in this scope takes precedence, so callers see unsaved field
                // values.
                if (cr.TryGetModifiedRecord<StateTableTransReader>(gk, out var cIrecord))
                {
                    return cIrecord;
                }

                // A record deleted in this scope is still returned, taken from its deletion
                // container, so callers can read its last state. When the container holds a
                // non-trans record, the cast yields null and the lookup falls through to the
                // session and server.
                if (cr.DeletionContainers.TryGetValue(gk, out var deletionContainer))
                {
                    cIrecord = deletionContainer.Record as StateTableTransReader;
                }

                if (cIrecord != null)
                {
                    return cIrecord;
                }
            }

            // The session lists are searched only when a predecessor table number and guid are
            // both given. The lookup key is the predecessor, not transTblNo and uniqueId.
            if (utransChildTableNo != 0 && utransChildGuid.HasValue && session != null)
            {
                var key = new Tuple<int, Guid>(utransChildTableNo, utransChildGuid.Value);
                // Pending commits are keyed by (table number, guid) tuples. Item1 of the stored
                // value is the record reader.
                if (session.ToCommit.TryGetValue(key, out var transReaderT))
                {
                    // If the pending entry is not a trans reader, this returns null and does not
                    // go on to the manager or the server.
                    return transReaderT.Item1 as StateTableTransReader;
                }

                // ToSaved is searched linearly on the key's UniqueId and DefDbTableNo. The first
                // match wins.
                var transReader = session.ToSaved.FirstOrDefault(s =>
                    s.Key.UniqueId == utransChildGuid.Value && s.Key.DefDbTableNo == utransChildTableNo) as
                    StateTableTransReader;

                if (null != transReader)
                {
                    return transReader;
                }
            }

            // The manager cache is checked before the remote call so that no server round trip is
            // made for a trans it already holds.
            var stateTableTransReader = StateTableManager.Instance().FindTrans(transTblNo, uniqueId);
            if (stateTableTransReader != null)
            {
                return stateTableTransReader;
            }

            // Last resort: a server call under the given restrictions. It may also return null.
            var callable = CallableFactory.Call<IRecordApi>();

            var record = callable.GetTransRecordByUniqueId(
                objCatTblNo,
                transTblNo,
                uniqueId,
                restricts,
                session);
            return record;
        }

        /// <summary>
        /// Find a statetable record (read-only)
        /// </summary>
        /// <param name="cr">ChangeRange</param>
        /// <param name="session">Session</param>
        /// <param name="defDbTableNo">tblNo of the table to search in</param>
        /// <param name="uniqueId">Guid of the record to be found</param>
        /// <param name="restricts">Recordbase, Tranche &amp; Freeway</param>
        /// <returns>StateTableReader of the found record or null</returns>
        public static StateTableReader FindRecord(ChangeRangeAdapter cr, IApiSession session, int defDbTableNo, Guid uniqueId, RestrictionSet restricts)
        {
            // Without a change range, the only source is the server.
            if (cr == null)
            {
                return CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(defDbTableNo, uniqueId, restricts, session, CallSource.Server);
            }

            // Both the modified-record and deletion lookups use the same GlobalKey (table number,
            // guid) as FindTransRecord.
            if (cr.TryGetModifiedRecord<StateTableReader>(new GlobalKey(defDbTableNo, uniqueId), out var cIrecord))
            {
                return cIrecord;
            }

            // A record deleted in the current scope is returned rather than reloaded. The result
            // is null if the deleted record is not a StateTableReader.
            if (cr.DeletionContainers.TryGetValue(new GlobalKey(defDbTableNo, uniqueId), out var deletionContainer))
            {
                return deletionContainer.Record as StateTableReader;
            }

            return CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(defDbTableNo, uniqueId, restricts, session, CallSource.Server);
        }

        /// <summary>
        /// get a fieldvalue as <c>System.Nullable</c>
        /// </summary>
        /// <typeparam name="T">Type to retrieve, must be a struct</typeparam>
        /// <param name="record">record</param>
        /// <param name="fid">fid of the requested field</param>
        /// <param name="context">context</param>
        /// <returns>the value as nullable type</returns>
        public static T? FieldValueStruct<T>(this IRecord record, int fid, IAppContext context = null)
            where T : struct
        {
            // Extension entry point for value types. It delegates to GetFieldValueType, so the
            // null-context and null-record behaviour is whatever that method does.
            return GetFieldValueType<T>(context, fid, record);
        }

        /// <summary>
        /// Value-type counterpart of GetFieldValue: the same lookup (record, pending change), unboxed.
        /// </summary>
        public static T? GetFieldValueType<T>(IAppContext env, FKenns fId, IRecord record = null)
            where T : struct
        {
            return GetFieldValueType<T>(env, (int)fId, record);
        }

        /// <summary>
        /// Value-type counterpart of GetFieldValue: the same lookup (record, pending change), unboxed.
        /// </summary>
        public static T? GetFieldValueType<T>(IAppContext env, int fId, IRecord record = null)
            where T : struct
        {
            return (T?)GetFieldValue<object>(env, fId, record);
        }

        /// <summary>
        /// get a fieldvalue as reference type
        /// </summary>
        /// <typeparam name="T">type of the value</typeparam>
        /// <param name="record">record</param>
        /// <param name="fid">fid of the requested field</param>
        /// <param name="context">context</param>
        /// <returns>the value as reference type</returns>
        public static T FieldValue<T>(this IRecord record, int fid, IAppContext context = null)
            where T : class
        {
            // Extension entry point for reference types. It routes to the env-based GetFieldValue,
            // where a null context means no change range, session or pending change is consulted.
            return GetFieldValue<T>(context, fid, record);
        }

        /// <summary>
        /// Returns a field's value with reference type.
        /// </summary>
        /// <typeparam name="T">Type of value to be returned</typeparam>
        /// <param name="session">api session object</param>
        /// <param name="cr">ChangeRange</param>
        /// <param name="change">Adapter containing all modifications</param>
        /// <param name="fId">field id</param>
        /// <param name="record">statetable entity</param>
        /// <returns>value of the field as type T</returns>
        public static T GetFieldValue<T>(IApiSession session, ChangeRangeAdapter cr, ReversibleChange change, int fId, IRecord record)
            where T : class
        {
            // A null record yields null instead of throwing, so callers can chain lookups.
            if (record == null)
            {
                return default(T);
            }

            var defDb = record.Key.DefDb();
            // Drawn fields are kept apart from regular fields, so both are searched. The regular
            // field wins when both define fId.
            var defField = (IField)defDb.FieldsFId(fId) ?? defDb.DrawnFieldsFId(fId);
            var value = record.Value<T>(cr, defField, session, null);

            // Template, import and export records store their values directly, so pending
            // reversible changes never apply to them.
            if (record is StateTableTemplate or StateTableImport or StateTableExport)
            {
                // on a template the value was set before
                return value;
            }

            // A pending reversible change overrides the record's own value. The cast to
            // StateTableReader throws for any other IRecord type that got past the template check.
            if (change != null && change.TryGetValue(cr, (StateTableReader)record, (FKenns)fId, session, out var fieldValue))
            {
                return fieldValue.Value as T;
            }

            return value;
        }

        /// <summary>
        /// The value of the field with the id of <paramref name="fId"/>, see the int form.
        /// </summary>
        public static T GetFieldValue<T>(IAppContext env, FKenns fId, IRecord record = null)
            where T : class
        {
            return GetFieldValue<T>(env, (int)fId, record);
        }

        /// <summary>
        /// Retrieve value from doctor record
        /// </summary>
        /// <typeparam name="T">Class of the return type</typeparam>
        /// <param name="env">Environment of the action</param>
        /// <param name="fId">field id</param>
        /// <param name="record">record to retrieve the values from, only necessary, if the plugin is called outside of the statetable transaction. (Server side or outside of the recorder's scope)</param>
        /// <returns>Value of the desired field</returns>
        public static T GetFieldValue<T>(IAppContext env, int fId, IRecord record = null)
            where T : class
        {
            // Every context lookup is optional. With env null, values come from the record alone.
            IApiSession session = null;
            ChangeRangeAdapter changeRange = null;
            if (env != null)
            {
                session = env.Find<IApiSession>(RuleArgNames.Session);
                changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                // The caller's record wins. The current record in env is used only as a fallback.
                record ??= env.Find<IRecord>(RuleArgNames.CurrentRecord);
            }

            // Covers both "no env and no record" and "env without a current record".
            if (record == null)
            {
                // nicht im maskenbehälter und auch kein datensatz vorhanden
                return default(T);
            }

            var defDb = record.Key.DefDb();

            // if the field can't be found, it might be a drawn field!
            var field = (IField)defDb.FieldsFId(fId) ?? defDb.DrawnFieldsFId(fId);
            // An unknown field id yields null instead of an exception.
            if (field == null)
            {
                return default(T);
            }

            var value = record.Value<T>(changeRange, field, session, null);

            if (record is StateTableTemplate or StateTableImport or StateTableExport)
            {
                // on a template the value was set before
                return value;
            }

            // Without env there is no reversible change to consult, so the stored value is final.
            if (env == null)
            {
                // server side
                return value;
            }

            // The change range is looked up a second time here. It comes from the same key as
            // changeRange above.
            var change = env.Find<ReversibleChange>(RuleArgNames.Change);
            var cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            // A pending value wins over the record's value. The cast throws if the record is not a
            // StateTableReader.
            if (change != null && change.TryGetValue(cr, (StateTableReader)record, (FKenns)fId, session, out var fieldValue))
            {
                return fieldValue.Value as T;
            }

            return value;
        }

        /// <summary>
        /// Save the changes to statetable
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="record">statetable record to save</param>
        /// <returns>Indicator if success</returns>
        public static bool Save(IAppContext env, StateTableReader record)
        {
            // Saving needs env because the change range and the pending change both live there.
            if (env == null)
            {
                throw new ArgumentException("Kein env und damit kein ChangeRange zum Speichern", nameof(env));
            }

            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var reversibleChange = env.Find<ReversibleChange>(RuleArgNames.Change);
            // Pending reversible changes are committed into the change range first, so the save
            // that follows includes them. Reversing these two steps would drop those edits.
            reversibleChange?.Commit(changeRange, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

            // Returns false when there is no change range, even after a commit has already been
            // applied. The restriction options come from the calling thread's security token.
            return changeRange != null && changeRange.Save(session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false);
        }

        /// <summary>
        /// Retrieve value from doctor record
        /// </summary>
        /// <typeparam name="T">Class of the type of field value you would like to retrieve</typeparam>
        /// <param name="env">Environment of the action</param>
        /// <param name="fId">field id</param>
        /// <param name="record">record to retrieve the values from, only necessary, if the plugin is called outside of the statetable transaction. (Server side or outside of the recorder's scope)</param>
        /// <returns>Value of the desired field</returns>
        public static T GetFieldDbValue<T>(IAppContext env, int fId, StateTableReader record)
            where T : class
        {
            IApiSession session = null;
            ChangeRangeAdapter changeRange = null;
            if (env != null)
            {
                session = env.Find<IApiSession>(RuleArgNames.Session);
                // Unlike GetFieldValue, this path reads the database value and never consults a
                // pending reversible change.
                changeRange = ChangeRangeFromEnv(env);
            }

            // Here a missing record is an error rather than a null result, and env supplies no
            // fallback record.
            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            // Only regular fields are searched. Drawn fields return null here.
            var field = record.Key.DefDb().FieldsFId(fId);
            if (field == null)
            {
                return default(T);
            }

            return record.DbValue<T>(changeRange, field, session);
        }

        /// <summary>
        /// Retrieve value from doctor record
        /// </summary>
        /// <typeparam name="T">Class of the return type</typeparam>
        /// <param name="env">Environment of the action</param>
        /// <param name="fId">field id</param>
        /// <param name="record">record to retrieve the values from, only necessary, if the plugin is called outside of the statetable transaction. (Server side or outside of the recorder's scope)</param>
        /// <returns>Value of the desired field</returns>
        public static T GetFieldDbOldValue<T>(IAppContext env, int fId, StateTableReader record = null)
            where T : class
        {
            // The record fallback comes from env before the null check, so a null record with a
            // null env ends in the exception below.
            record ??= env?.Find<StateTableReader>(RuleArgNames.CurrentRecord);

            IApiSession session = null;
            ChangeRangeAdapter changeRange = null;
            if (env != null)
            {
                session = env.Find<IApiSession>(RuleArgNames.Session);
                changeRange = ChangeRangeFromEnv(env);
            }

            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            var field = record.Key.DefDb().FieldsFId(fId);
            if (field == null)
            {
                return default(T);
            }

            // Returns the database value as it was before the current change, as seen through the
            // change range.
            return record.DbValueBefore<T>(changeRange, field, session);
        }

        /// <summary>
        /// Retrieve old value from doctor record
        /// </summary>
        /// <typeparam name="T">Class of the return type</typeparam>
        /// <param name="env">Environment of the action</param>
        /// <param name="fId">field id</param>
        /// <param name="record">record to retrieve the values from, only necessary, if the plugin is called outside of the statetable transaction. (Server side or outside of the recorder's scope)</param>
        /// <returns>Value of the desired field</returns>
        public static T GetFieldOldValue<T>(IAppContext env, int fId, StateTableReader record = null)
            where T : class
        {
            // The old-value lookup first prefers a pending reversible change, then the record's
            // own ValueBefore.
            record ??= env?.Find<StateTableReader>(RuleArgNames.CurrentRecord);

            IApiSession session = null;
            if (env != null)
            {
                session = env.Find<IApiSession>(RuleArgNames.Session);
            }

            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            // The UTrans field 5 case is redirected to field 7 of the parent trans view of the
            // record. The restrictions are passed only when env is present.
            if (record.Type == StateTableType.UTrans && fId == 5)
            {
                record = ((StateTableUTransReader)record).AsTrans(null, null, env == null ? null : RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
                fId = 7;
            }

            // Without env, no old value is available. This check comes after the UTrans remap, so
            // the AsTrans call still runs with env null.
            if (env == null)
            {
                return default(T);
            }

            var change = env.Find<ReversibleChange>(RuleArgNames.Change);
            // This looks up ChangeRangeAdapter directly, not IChangeRange cast, so it can differ
            // from ChangeRangeFromEnv if a different type is registered.
            var changeRange = env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange);

            if (change != null && change.TryGetValue(changeRange, record, (FKenns)fId, session, out var fieldValue))
            {
                return fieldValue.ValueBefore as T;
            }

            // FieldsFId may return null for drawn fields, and that null is passed on to
            // ValueBefore.
            return record.ValueBefore<T>(changeRange, record.Key.DefDb().FieldsFId(fId), session);
        }

        /// <summary>
        /// Determine Changestatus of a field
        /// </summary>
        /// <param name="env">Application Environment containing the change object etc</param>
        /// <param name="fId">field id</param>
        /// <param name="record">record</param>
        /// <param name="changeRange">Changerange containing records of the same query on client and on save</param>
        /// <param name="session">session</param>
        /// <param name="change">change</param>
        /// <returns>Indicator if field was changed</returns>
        public static bool IsChanged(IAppContext env, int fId, StateTableReader record, ChangeRangeAdapter changeRange, IApiSession session = null, ReversibleChange change = null)
        {
            // Both arguments are required. A missing changeRange is reported with the record
            // message and parameter name.
            if (record == null || changeRange == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            // The pending reversible change is consulted only when both session and change are
            // supplied. Otherwise only the change range decides.
            if (session == null || change == null)
            {
                return changeRange.IsChanged(record, (FKenns)fId);
            }

            // Any pending value for the field counts as changed, even one equal to the old value.
            if (change.TryGetValue(changeRange, record, (FKenns)fId, session, out _))
            {
                return true;
            }

            return changeRange.IsChanged(record, (FKenns)fId);
        }

        /// <summary>
        /// The list of modified fields of a record
        /// </summary>
        /// <param name="change">reversible change</param>
        /// <param name="record">record</param>
        /// <returns>The fields that where modified with old and new value</returns>
        public static IEnumerable<FieldValue> ModifiedValues(ReversibleChange change, StateTableReader record)
        {
            // Null inputs and unmodified records all yield an empty sequence, never null.
            if (record == null)
            {
                return new FieldValue[0];
            }

            if (change == null)
            {
                return new FieldValue[0];
            }

            if (change.Modifications.TryGetValue(record, out var fieldModifications))
            {
                // Returns the live collection of the modification map, not a copy.
                return fieldModifications.Values;
            }

            return new FieldValue[0];
        }

        /// <summary>
        /// Set a new value to a record
        /// </summary>
        /// <param name="env">Application Environment containing the change object etc</param>
        /// <param name="record">record, in which the field change should be committed</param>
        /// <param name="newValues">List of new FieldValues</param>
        /// <returns>True if the field was set</returns>
        public static bool SetValue(IAppContext env, IRecord record = null, params FieldValue[] newValues)
        {
            // A template only validates and stores the values. There is no watch reporting, change
            // range or session.
            if (record is StateTableTemplate template)
            {
                // on a template only the value has to be set
                template.Check(newValues);
                return true;
            }

            // Watched values are captured before any write so they can be compared afterwards.
            // With record null here, nothing is captured even if a current record is found later.
            var watchValues = GetWatchValues(env, record, newValues);

            switch (record)
            {
                // Import and export records take values formatted to the database representation
                // as strings. A null value stays null.
                case StateTableImport impex:
                    foreach (var newValue in newValues)
                    {
                        impex.Set(newValue.FId, DefUtils.Field(newValue.DefDbTableNo, newValue.FId).FormatLhToDb(newValue.Value)?.ToString());
                    }

                    CheckWatchedValues(env, record, watchValues);

                    return true;

                case StateTableExport expex:
                    foreach (var newValue in newValues)
                    {
                        expex.SetValue(newValue.FId, DefUtils.Field(newValue.DefDbTableNo, newValue.FId).FormatLhToDb(newValue.Value)?.ToString());
                    }

                    CheckWatchedValues(env, record, watchValues);

                    return true;
            }

            // The record fallback comes from env only after import and export have been handled.
            var session = AppContextHelper.Find<IApiSession>(env, RuleArgNames.Session);
            var changeRange = ChangeRangeFromEnv(env);

            record ??= AppContextHelper.Find<StateTableReader>(env, RuleArgNames.CurrentRecord);
            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            // evaluate function or this action is performed inside of a listen call and can use an upward changerange
            var context = AppContextHelper.Find<IDataContext>(env, RuleArgNames.DataContext);
            // A function data context in env takes precedence. Otherwise the change range's own
            // context is used.
            if (context == null && changeRange != null)
            {
                context = changeRange.DataContext;
            }

            // A fresh ReversibleChange replaces the outer one in env while Check runs, so nested
            // rule calls record into the inner change. The outer change is put back afterwards. If
            // Check or Commit throws, env keeps the inner change.
            var change = AppContextHelper.Find<ReversibleChange>(env, RuleArgNames.Change);
            if (change != null)
            {
                var rChange = new ReversibleChange();
                env.Add(rChange, RuleArgNames.Change);
                var setNewValue = rChange.Check(changeRange, context, (StateTableReader)record, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), newValues);
                // The inner change is committed at once unless DelayStateTableCommit is set to
                // true. The value is cast to bool, so a non-bool value throws.
                var plannedCommit = env.Find(RuleArgNames.DelayStateTableCommit);
                if (setNewValue)
                {
                    if (plannedCommit == null || !(bool)plannedCommit)
                    {
                        rChange.Commit(changeRange, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
                    }
                }

                // Watches are reported even when no value was set.
                CheckWatchedValues(env, record, watchValues);

                env.Add(change, RuleArgNames.Change);
                return setNewValue;
            }

            if (changeRange == null)
            {
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // Without a reversible change, values go straight through the change range with
            // template validation on and force off.
            var retVal = changeRange.Check(session, (StateTableReader)record, true, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), commitChangesIfError: true, forceCheckRecord: false, rulename: string.Empty, newValues);

            CheckWatchedValues(env, record, watchValues);

            return retVal;
        }

        /// <summary>
        /// Set a new value to a record <em>implicit</em> on a creation client (no success guaranteed)
        /// </summary>
        /// <param name="changeRange">Change Range Instance</param>
        /// <param name="session">api session object</param>
        /// <param name="restrictionOptions">restrictions</param>
        /// <param name="record">record, in which the field change should be committed</param>
        /// <param name="newValues">List of new FieldValues</param>
        public static void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions, IRecord record, params FieldValue[] newValues)
        {
            // Null entries are dropped for the change range, but the template, import and export
            // path receives the unfiltered array.
            var newValueList = newValues.Where(val => val != null).ToList();
            if (record is StateTableTemplate or StateTableImport or StateTableExport)
            {
                record.SetValueImplicit(changeRange, session, newValues);
                return;
            }

            // Implicit setting needs a change range unless the record stores its values itself.
            if (changeRange == null)
            {
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            changeRange.SetValueImplicit((StateTableReader)record, session, newValueList.ToArray());
        }

        /// <summary>
        /// Set a new value to a record <em>implicit</em> on a creation client (no success guaranteed)
        /// </summary>
        /// <param name="env">Application Environment containing the change object etc</param>
        /// <param name="record">record, in which the field change should be committed</param>
        /// <param name="newValues">List of new FieldValues</param>
        public static void SetValueImplicit(IAppContext env, IRecord record = null, params FieldValue[] newValues)
        {
            var changeRange = ChangeRangeFromEnv(env);
            // The session and restrictions are looked up only when env exists. The server-side
            // path therefore passes a null session.
            record ??= env?.Find<StateTableReader>(RuleArgNames.CurrentRecord);
            IApiSession session = null;
            RestrictionSet restrictionOptions = null;
            if (env != null)
            {
                session = env.Find<IApiSession>(RuleArgNames.Session);
                restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
            }

            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            var newValueList = newValues.Where(val => val != null).ToList();
            if (record is StateTableTemplate or StateTableImport or StateTableExport)
            {
                record.SetValueImplicit(changeRange, session, newValues);
                return;
            }

            // With no env, the change range is the only option. A missing one throws a plain
            // Exception here, not ChangeRangeException.
            if (env == null)
            {
                if (changeRange != null)
                {
                    changeRange.SetValueImplicit((StateTableReader)record, null, newValueList.ToArray());
                    return;
                }
                else
                {
                    throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
                }
            }

            var change = env.Find<ReversibleChange>(RuleArgNames.Change);
            // A pending reversible change takes the values unfiltered, including nulls, and
            // returns without touching the change range directly.
            if (change != null)
            {
                change.SetValueImplicit((StateTableReader)record, changeRange, session, restrictionOptions, newValues);
                return;
            }

            if (changeRange != null)
            {
                changeRange.SetValueImplicit((StateTableReader)record, session, newValueList.ToArray());
            }
            else
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }
        }

        /// <summary>
        /// Set a new value to drawn field
        /// </summary>
        /// <param name="env">Environment Object of the action plugin</param>
        /// <param name="record">record, in which the field change should be committed</param>
        /// <param name="newValues">List of new FieldValues</param>
        public static void SetDrawnFieldValue(IAppContext env, IRecord record = null, params FieldValue[] newValues)
        {
            record ??= env?.Find<StateTableReader>(RuleArgNames.CurrentRecord);
            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            // Drawn values are set on the record itself. env is dereferenced here, so a null env
            // throws even if a record was passed.
            record.SetValueImplicit(env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange), env.Find<IApiSession>(RuleArgNames.Session), newValues);
        }

        /// <summary>
        /// Delete a statetable record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="record">statetable record to delete</param>
        public static void Delete(IAppContext env, StateTableReader record = null)
        {
            record ??= env?.Find<StateTableReader>(RuleArgNames.CurrentRecord);
            IApiSession session = null;
            RestrictionSet restrictionOptions = null;
            if (env != null)
            {
                session = env.Find<IApiSession>(RuleArgNames.Session);
                restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
            }

            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            var changeRange = ChangeRangeFromEnv(env);
            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // The deletion is queued in the change range and becomes visible to FindRecord through
            // DeletionContainers.
            changeRange.Delete(session, restrictionOptions, false, record);
        }

        /// <summary>
        /// Determine Changestatus of a field
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="record">statetable record to check</param>
        /// <returns>Indicator if record is deleted</returns>
        public static bool IsDeleted(IAppContext env, StateTableReader record = null)
        {
            record ??= env?.Find<StateTableReader>(RuleArgNames.CurrentRecord);

            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            var changeRange = ChangeRangeFromEnv(env);
            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // Only deletions queued in this change range count.
            return changeRange.IsRecordDeleted(record);
        }

        /// <summary>
        /// Set message
        /// </summary>
        /// <param name="env">Application Environment containing the change object etc</param>
        /// <param name="fId">field identification number</param>
        /// <param name="messageId">message id number</param>
        /// <param name="message">message</param>
        /// <param name="debugLog">debugLog function</param>
        /// <param name="record">record</param>
        /// <returns>Indicator if message was set</returns>
        public static bool AddErrorMessage(IAppContext env, int fId, int messageId, string message, Action<IAppContext, LogCategories, string, string, object[]> debugLog, StateTableReader record = null)
        {
            // debugLog is accepted but never used in this method.
            if (env == null)
            {
                throw new ArgumentException("Diese Funktion kann nur in der FieldChanged Regel verwendet werden und erwartet deshalb den Parameter env", nameof(env));
            }

            record ??= env.Find<StateTableReader>(RuleArgNames.CurrentRecord);
            if (record == null)
            {
                throw new ArgumentException(LangHelper.T("5236#Es wurde kein Datensatz gefunden"), nameof(record));
            }

            // IFieldsFId is used here, unlike the other lookups. An unknown field returns false
            // instead of throwing.
            var field = record.Key.DefDb().IFieldsFId(fId);
            if (field == null)
            {
                return false;
            }

            var formName = env.Find<string>(RuleArgNames.FormName);

            // Error messages go to the pending reversible change when there is one. Otherwise they
            // go to the change range, which must then exist.
            var change = env.Find<ReversibleChange>(RuleArgNames.Change);
            if (change == null)
            {
                var changeRange = ChangeRangeFromEnv(env);
                if (changeRange == null)
                {
                    throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
                }

                // The first FieldCheckMessage argument is true for error messages and false for
                // info messages. The form name is attached only for errors.
                changeRange.AddMessage(record, new FieldCheckMessage(true, messageId, field, message, formName));
                return true;
            }

            change.AddMessage(record, new FieldCheckMessage(true, messageId, field, message, formName));
            return true;
        }

        /// <summary>
        /// Determine if a field of a record has an error message with the given number
        /// </summary>
        /// <param name="changeRange">Change Range Instance</param>
        /// <param name="session">api session object</param>
        /// <param name="messageNumber">number of the message to search for</param>
        /// <param name="record">record of the message</param>
        /// <param name="restrictionOptions">restrictions</param>
        /// <returns>Indicator if record has a message with the given number</returns>
        public static bool ContainsMessageNumber(ChangeRangeAdapter changeRange, IApiSession session, int messageNumber, StateTableReader record, RestrictionSet restrictionOptions = null)
        {
            // record is dereferenced only when a change range exists. A null changeRange returns
            // false.
            return changeRange != null && changeRange.RecordMessages(record.Key, session, restrictionOptions).Any(recmsgs => recmsgs.Value.MessageId == messageNumber);
        }

        /// <summary>
        /// Set message
        /// </summary>
        /// <param name="env">Application Environment containing the change object etc</param>
        /// <param name="fId">field identification number</param>
        /// <param name="messageId">message id number</param>
        /// <param name="message">message</param>
        /// <param name="debugLog">debugLog function to use in case of error</param>
        /// <param name="record">record</param>
        /// <returns>Indicator if message was set</returns>
        public static bool AddInfoMessage(IAppContext env, int fId, int messageId, string message, Action<IAppContext, LogCategories, string, string, object[]> debugLog, StateTableReader record = null)
        {
            if (env == null)
            {
                throw new ArgumentException("Diese Funktion kann nur in der CheckRecord Regel verwendet werden und erwartet deshalb den Parameter env", nameof(env));
            }

            // Unlike AddErrorMessage, a missing record is not checked and fails with a null
            // dereference.
            record ??= env.Find<StateTableReader>(RuleArgNames.CurrentRecord);
            var field = record.Key.DefDb().IFieldsFId(fId);
            if (field == null)
            {
                return false;
            }

            var change = env.Find<ReversibleChange>(RuleArgNames.Change);
            if (change == null)
            {
                // A missing change range is tolerated here: the method returns false instead of
                // throwing.
                var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
                if (changeRange == null)
                {
                    return false;
                }

                // The IChangeRange overload takes fId separately. The reversible-change path below
                // does not.
                changeRange.AddMessage(record, fId, new FieldCheckMessage(false, messageId, field, message, null));
                return true;
            }

            change.AddMessage(record, new FieldCheckMessage(false, messageId, field, message, null));
            return true;
        }

        /// <summary>
        /// Links <paramref name="utransRecord"/> to <paramref name="parent"/> and persists it.
        /// </summary>
        /// <param name="env">environment</param>
        /// <param name="defDbTableNo">defDbTableNo</param>
        /// <param name="parent">parent record</param>
        /// <param name="utransRecord">utransRecord</param>
        /// <param name="position">position</param>
        /// <param name="restrictionOptions">restrictions</param>
        /// <returns>link record</returns>
        public static StateTableReader LinkUTrans(IAppContext env, int defDbTableNo, StateTableTransReader parent, StateTableTransReader utransRecord, int position, RestrictionSet restrictionOptions)
        {
            // The change range is resolved before the argument checks, so a null env yields the
            // "missing change range" exception, not a null dereference.
            var changeRange = ChangeRangeFromEnv(env);
            if (parent == null || utransRecord == null)
            {
                throw new Exception("Fehlende Argumente");
            }

            if (changeRange == null)
            {
                throw new Exception("Dieser Baustein erfordert einen bestehenden ChangeRange");
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);
            // The parent's mandant id is read through the change range so that an unsaved mandant
            // value is used.
            return changeRange.AddUTransParent(defDbTableNo, parent, utransRecord, position, parent.GetMandantId(changeRange, session), session, restrictionOptions);
        }

        /// <summary>
        /// Create a trans record
        /// </summary>
        /// <param name="cr">ChangeRange</param>
        /// <param name="session">api session object</param>
        /// <param name="restrictions">Recordbase, Tranche &amp; Freeway</param>
        /// <param name="transTblNo">tblNo of the trans to be created</param>
        /// <param name="parent">x-parent, parent record to create the trans's record on</param>
        /// <param name="secondParent">ober parent</param>
        /// <param name="predecessor">predecessor</param>
        /// <param name="uniqueId">optional uniqueId to use</param>
        /// <returns>StateTableReader on the created/added record</returns>
        [Obsolete("CAUTION, obsolete soon. USE StateTableManager instead!!")]
        public static StateTableTransReader CreateTransRecord(ChangeRangeAdapter cr, IApiSession session, RestrictionSet restrictions, int transTblNo, StateTableObjCatReader parent, StateTableObjCatReader secondParent = null, StateTableTransReader predecessor = null, Guid? uniqueId = null)
        {
            // The guards throw before any record is created. Only the trans table number is
            // validated, not the parent's table.
            Guard.NotNull("cr may never be empty", cr);
            Guard.NotNull("parent may never be empty", parent);
            DefGuard.IsTrans("transTblNo should be a trans tableNo", transTblNo);

            // The second parent travels in the double-sided other-parent slot.
            return (StateTableTransReader)Create(cr, session, restrictions, transTblNo, parent, predecessor, null, secondParent, uniqueId);
        }

        /// <summary>
        /// Create a objCat record
        /// </summary>
        /// <param name="cr">ChangeRange</param>
        /// <param name="session">api session object</param>
        /// <param name="restrictions">Recordbase, Tranche &amp; Freeway</param>
        /// <param name="objTblNo">tblNo of the objCat to be created</param>
        /// <param name="newUniqueId">optional uniqueId to use</param>
        /// <param name="clientId">optional clientId</param>
        /// <returns>StateTableReader on the created/added record</returns>
        [Obsolete("CAUTION, obsolete soon. USE StateTableManager instead!!")]
        public static StateTableObjCatReader CreateObjCat(ChangeRangeAdapter cr, IApiSession session, RestrictionSet restrictions, int objTblNo, Guid? newUniqueId = null, int? clientId = null)
        {
            Guard.NotNull("cr may never be empty", cr);
            DefGuard.IsObjCat("objTblNo should be an object tableNo", objTblNo);

            return (StateTableObjCatReader)Create(cr, session, restrictions, objTblNo, newUniqueId: newUniqueId, clientId: clientId);
        }

        /// <summary>
        /// All creation funnels through here. An unknown table number is resolved by DefUtils.DefDb
        /// before the change range is called.
        /// </summary>
        private static StateTableReader Create(
            ChangeRangeAdapter cr,
            IApiSession session,
            RestrictionSet restrictions,
            int defDbTableNo,
            StateTableReader parent = null,
            StateTableReader predecessor = null,
            StateTableObjCatReader ifUTransObjCat = null,
            StateTableReader ifDoubleSidedOtherParent = null,
            Guid? newUniqueId = null,
            int? clientId = null,
            Guid? utransUniqueId = null,
            Guid? ifUtransChildTransGuid = null)
        {
            var db = DefUtils.DefDb(defDbTableNo);
            // The two nulls occupy slots this helper never fills. Argument order matters:
            // newUniqueId precedes predecessor here.
            return cr.Create(db, session, parent, null, null, newUniqueId, predecessor, ifUTransObjCat, ifDoubleSidedOtherParent, utransUniqueId, ifUtransChildTransGuid, restrictions, clientId);
        }

        /// <summary>
        /// Create a objCat record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="tblNo">tblNo of the objCat to be created</param>
        /// <param name="clientId">optional clientId</param>
        /// <returns>StateTableReader on the created/added record</returns>
        public static StateTableObjCatReader CreateObjCat(IAppContext env, int tblNo, int? clientId = null)
        {
            // The cast yields null if the created record is not an object-cat reader.
            return Create(env, tblNo, null, null, null, clientId) as StateTableObjCatReader;
        }

        /// <summary>
        /// Create a trans record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="tblNo">tblNo of the trans to be created</param>
        /// <param name="parent">parent, x-parent, parent record to create the trans's record on</param>
        /// <param name="predecessor">predecessor</param>
        /// <param name="ifUTransObjCat">ober-parent</param>
        /// <param name="clientId">optional clientId</param>
        /// <param name="ifDoubleSidedOtherParent">optional parent for the otherside</param>
        /// <param name="utransUniqueId">optional uniqueId for the utrans</param>
        /// <param name="newUniqueId">optional uniqueId for the new trans</param>
        /// <param name="ifUtransChildTransGuid">optional child trans uniqueID for the utrans</param>
        /// <returns>StateTableReader on the created/added record</returns>
        private static StateTableReader Create(IAppContext env, int tblNo, StateTableReader parent = null, StateTableReader predecessor = null, StateTableObjCatReader ifUTransObjCat = null, int? clientId = null, StateTableReader ifDoubleSidedOtherParent = null, Guid? utransUniqueId = null, Guid? newUniqueId = null, Guid? ifUtransChildTransGuid = null)
        {
            // All env-based creators require env and a change range, and they take restrictions
            // from the thread's security token.
            if (env == null)
            {
                throw new ArgumentException("env should never be empty", nameof(env));
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var changeRange = ChangeRangeFromEnv(env);
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            return Create(changeRange, session, restrictionOptions, tblNo, parent, predecessor, ifUTransObjCat, ifDoubleSidedOtherParent, newUniqueId, clientId, utransUniqueId, ifUtransChildTransGuid);
        }

        /// <summary>
        /// Create a trans record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="tblNo">tblNo of the trans to be created</param>
        /// <param name="parent">parent, x-parent, parent record to create the trans's record on</param>
        /// <param name="clientId">optional clientId</param>
        /// <param name="newUniqueId">optional uniqueId for the new trans</param>
        /// <returns>StateTableReader on the created/added record</returns>
        public static StateTableReader CreateTransRecord(IAppContext env, int tblNo, StateTableReader parent = null, int? clientId = null, Guid? newUniqueId = null)
        {
            if (env == null)
            {
                throw new ArgumentException("env should never be empty", nameof(env));
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var changeRange = ChangeRangeFromEnv(env);
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            return Create(changeRange, session, restrictionOptions, tblNo, parent, newUniqueId: newUniqueId, clientId: clientId);
        }

        /// <summary>
        /// Create a trans record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="tblNo">tblNo of the trans to be created</param>
        /// <param name="parent">x-parent</param>
        /// <param name="predecessor">predecessor</param>
        /// <param name="clientId">optional clientId</param>
        /// <param name="newUniqueId">optional uniqueId for the new trans</param>
        /// <returns>StateTableReader on the created/added record</returns>
        public static StateTableReader CreateTransRecordSuccessor(IAppContext env, int tblNo, StateTableReader parent = null, StateTableReader predecessor = null, int? clientId = null, Guid? newUniqueId = null)
        {
            if (env == null)
            {
                throw new ArgumentException("env should never be empty", nameof(env));
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var changeRange = ChangeRangeFromEnv(env);
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            return Create(changeRange, session, restrictionOptions, tblNo, parent, predecessor, newUniqueId: newUniqueId, clientId: clientId);
        }

        /// <summary>
        /// Create a utrans record on a successor of the created table
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="tblNo">tblNo of the trans to be created</param>
        /// <param name="otrans">Predecessor of the newly created UTrans</param>
        /// <param name="predecessor">predecessor</param>
        /// <param name="utransParent">Parent of the UTransObject</param>
        /// <param name="clientId">optional clientId</param>
        /// <param name="utransUniqueId">optional uniqueId for the new utrans</param>
        /// <param name="childTransGuid">the child trans guid, if empty used from <paramref name="otrans"/></param>
        /// <returns>StateTableReader on the created/added record</returns>
        public static StateTableReader CreateUTransRecordSuccessor(IAppContext env, int tblNo, StateTableReader otrans = null, StateTableReader predecessor = null, StateTableObjCatReader utransParent = null, int? clientId = null, Guid? utransUniqueId = null, Guid? childTransGuid = null)
        {
            if (env == null)
            {
                throw new ArgumentException("env should never be empty", nameof(env));
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var changeRange = ChangeRangeFromEnv(env);
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // otrans is passed as the parent and utransParent as the UTrans object-cat.
            // childTransGuid goes into the child-trans slot.
            return Create(changeRange, session, restrictionOptions, tblNo, otrans, predecessor, utransParent, null, utransUniqueId: utransUniqueId, clientId: clientId, ifUtransChildTransGuid: childTransGuid);
        }

        /// <summary>
        /// Create a utrans record on a parent of the created table
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="tblNo">tblNo of the trans to be created</param>
        /// <param name="otrans">otrans</param>
        /// <param name="utransParent">Parent of the UTransObject</param>
        /// <param name="clientId">optional clientId</param>
        /// <param name="utransUniqueId">optional uniqueId for the new utrans</param>
        /// <param name="childTransGuid">the child trans guid, if empty used from <paramref name="otrans"/></param>
        /// <returns>StateTableReader on the created/added record</returns>
        public static StateTableReader CreateUtransRecord(IAppContext env, int tblNo, StateTableReader otrans = null, StateTableObjCatReader utransParent = null, int? clientId = null, Guid? utransUniqueId = null, Guid? childTransGuid = null)
        {
            if (env == null)
            {
                throw new ArgumentException("env should never be empty", nameof(env));
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var changeRange = ChangeRangeFromEnv(env);
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // Same as the successor variant but with no predecessor.
            return Create(changeRange, session, restrictionOptions, tblNo, otrans, null, utransParent, null, utransUniqueId: utransUniqueId, clientId: clientId, ifUtransChildTransGuid: childTransGuid);
        }

        /// <summary>
        /// Create a doubleSidedTransRecord record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="tblNo">tblNo of the trans to be created</param>
        /// <param name="transParent">transParent of newly created DoubleSidedTrans and predecessor already set</param>
        /// <param name="clientId">optional clientId</param>
        /// <param name="otherSideParent">otherSide of newly created DoubleSidedTrans</param>
        /// <param name="newUniqueId">optional uniqueId for the new doubleSidedTransRecord</param>
        /// <returns>StateTableReader on the created/added record</returns>
        public static StateTableReader CreateDoubleSidedTransRecord(IAppContext env, int tblNo, StateTableReader transParent = null, int? clientId = null, StateTableReader otherSideParent = null, Guid? newUniqueId = null)
        {
            if (env == null)
            {
                throw new ArgumentException("env should never be empty", nameof(env));
            }

            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var changeRange = ChangeRangeFromEnv(env);
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            if (changeRange == null)
            {
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // Positional arguments: newUniqueId then clientId, matching the private Create
            // signature order.
            return Create(changeRange, session, restrictionOptions, tblNo, transParent, null, null, otherSideParent, newUniqueId, clientId);
        }

        /// <summary>
        /// Create a trans record
        /// </summary>
        /// <param name="cr">ChangeRange</param>
        /// <param name="session">api session object</param>
        /// <param name="restrictions">Recordbase, Tranche &amp; Freeway</param>
        /// <param name="defDbTableNo">tblNo of the trans link to be created</param>
        /// <param name="successor">successor</param>
        /// <param name="parent">parent, x-parent, parent record to create the trans's record on</param>
        /// <param name="predecessor">predecessor</param>
        /// <param name="clientId">optional clientId</param>
        /// <returns>StateTableReader on the created/added record</returns>
        public static StateTableReader CreateTransLinkRecord(ChangeRangeAdapter cr, IApiSession session, RestrictionSet restrictions, int defDbTableNo, IRecord successor, StateTableReader parent = null, StateTableReader predecessor = null, int? clientId = null)
        {
            var db = DefUtils.DefDb(defDbTableNo);
            return cr.CreateTransLinkRecord(db, session, successor, parent: parent, predecessor: predecessor, restrictionOptions: restrictions, clientId: clientId);
        }

        /// <summary>
        /// Delete a statetable link record
        /// </summary>
        /// <param name="cr">ChangeRange</param>
        /// <param name="session">api session object</param>
        /// <param name="restrictions">Recordbase, Tranche &amp; Freeway</param>
        /// <param name="predecessorGuid">predecessor Guid</param>
        /// <param name="predecessorDefno">predecessor defno</param>
        /// <param name="successorGuid">successor Guid</param>
        /// <param name="successorDefno">successor defno</param>
        /// <returns>Indicator succesful or not</returns>
        public static bool DeleteLink(ChangeRangeAdapter cr, IApiSession session, RestrictionSet restrictions, Guid predecessorGuid, int predecessorDefno, Guid successorGuid, int successorDefno)
        {
            return cr.DeleteLink(session, restrictions, predecessorGuid, predecessorDefno, successorGuid, successorDefno);
        }

        /// <summary>
        /// Refresh a statetable record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="record">statetable record to refresh</param>
        public static void Refresh(IAppContext env, StateTableReader record)
        {
            IApiSession session = null;
            RestrictionSet restrictionOptions = null;
            if (env != null)
            {
                session = env.Find<IApiSession>(RuleArgNames.Session);
                record ??= env.Find<StateTableReader>(RuleArgNames.CurrentRecord);
                restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
            }

            var sw = new Stopwatch();
            sw.Start();
            // The refresh result is discarded. Only the server-side refresh matters. record is
            // dereferenced here, so a null record with no env fallback throws.
            CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(record.Key.DefDbTableNo, record.Key.UniqueId, restrictionOptions, session, CallSource.Server, forceRefresh: true);
            // Statistics count one retrieval, with its elapsed ticks.
            AppStatistics.AddStateTableRetrieveCount(sw.ElapsedTicks, 1);
        }

        /// <summary>
        /// Create UTrans record from template
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="utransTemplate">UTrans template record</param>
        /// <param name="cr">ChangeRange</param>
        /// <param name="session">api session object</param>
        /// <param name="restrictions">Recordbase, Tranche &amp; Freeway</param>
        /// <param name="otransRecord">optional OTrans record to use</param>
        /// <returns>New StateTableReader</returns>
        public static StateTableReader CreateUtransRecordFromTemplate(IAppContext env, StateTableUTransTemplate utransTemplate, ChangeRangeAdapter cr, IApiSession session, RestrictionSet restrictions, StateTableTransReader otransRecord = null)
        {
            // Without a given otrans, the table number, guid and client id are all read from the
            // template. Any missing value aborts with the same message.
            if (otransRecord == null)
            {
                var tableNo = utransTemplate.ValueType<int>(cr, utransTemplate.Key.DefDb().FieldsFId(FKenns.OtransTableNo), session);

                if (!tableNo.HasValue)
                {
                    throw new NullReferenceException(LangHelper.T("5992#Es wurden keine Bewegunginformationen an diesem Unterbewegungstemplate gefunden."));
                }

                var transDefDb = DefUtils.DefDb(tableNo.Value);
                var transGuid = utransTemplate.ValueType<Guid>(cr, utransTemplate.Key.DefDb().FieldsFId(FKenns.OtransGuid), session);
                if (!transGuid.HasValue)
                {
                    throw new NullReferenceException(LangHelper.T("5992#Es wurden keine Bewegunginformationen an diesem Unterbewegungstemplate gefunden."));
                }

                var clientId = utransTemplate.ValueType<int>(cr, utransTemplate.Key.DefDb().FieldsFId(FKenns.OtransMandatorId), session);

                if (!clientId.HasValue)
                {
                    throw new NullReferenceException(LangHelper.T("5992#Es wurden keine Bewegunginformationen an diesem Unterbewegungstemplate gefunden."));
                }

                // The server is asked first. The change range is used only when the server has no
                // record, for example when the otrans was created in this scope but not saved.
                otransRecord = CallableFactory.Call<IRecordApi>().GetTransRecordByUniqueId(
                    clientId.Value,
                    transDefDb.TableNo,
                    transGuid.Value,
                    restrictions,
                    env.Find<IApiSession>(RuleArgNames.Session));

                if (otransRecord == null && cr != null)
                {
                    var key = new GlobalKey(tableNo.Value, transGuid.Value);
                    cr.TryGetModifiedRecord(key, out otransRecord);
                }

                if (otransRecord == null)
                {
                    throw new NullReferenceException(LangHelper.T("5992#Es wurden keine Bewegunginformationen an diesem Unterbewegungstemplate gefunden."));
                }
            }

            var parentRecord = GetUtransParent(utransTemplate.Key.DefDb() as DefDbUTrans, utransTemplate, cr, session);

            if (parentRecord == null)
            {
                throw new NullReferenceException(LangHelper.T("5993#Es wurden keine Objektinformationen an diesem Unterbewegungstemplate gefunden. Objekt {0} mit UniqueId {1} wurde nicht gefunden."));
            }

            // The template's own unique id becomes the new UTrans record's unique id.
            var utransRecord = Create(env, utransTemplate.Key.DefDbTableNo, otransRecord, null, parentRecord, null, default, utransTemplate.Key.UniqueId);

            // The template flag is copied from the otrans only when it is set and the UTrans table
            // defines that field.
            if (otransRecord.IsTemplate(cr))
            {
                var templateField = utransTemplate.Key.DefDb().FieldsFId(FKenns.FlagTemplate);
                if (templateField != null)
                {
                    utransRecord.SetValueImplicit(cr, null, new FieldValue(templateField, otransRecord.IsTemplate(cr)));
                }
            }

            // The template's modified fields go through SetValue, so rules, reversible changes and
            // watches apply.
            SetValue(env, utransRecord, utransTemplate.ModifiedFields.ToArray());

            return utransRecord;
        }

        /// <summary>
        /// Create a trans record on the server from a statetable transaction template
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="transTemplate">transaction template</param>
        /// <param name="changeRange">changeRange</param>
        /// <param name="session">session</param>
        /// <param name="restrictions">restrictions</param>
        /// <param name="objCatReader">optional ObjCatReader to use</param>
        /// <param name="secondObjCatReader">optional Second ObjCatReader to use</param>
        /// <returns>transaction reader</returns>
        /// <exception cref="NullReferenceException">DoctorTransTemplate is null</exception>
        [Obsolete("Das sollte der StateTableManager machen!!")]
        public static StateTableTransReader CreateTransRecordFromTemplate(IAppContext env, StateTableTransTemplate transTemplate, ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictions, StateTableReader objCatReader, StateTableObjCatReader secondObjCatReader = null)
        {
            var defDb = transTemplate.Key.DefDb();

            if (objCatReader == null)
            {
                // The parent client id field is used as the object table number.
                var objDefNo = transTemplate.ValueType<int>(changeRange, defDb.FieldsFId(FKenns.XmandatorId), session);
                var objUniqueId = transTemplate.ValueType<Guid>(changeRange, defDb.FieldsFId(FKenns.ParentUniqueId), session);
                objCatReader = FindObjCat(env, restrictions, objDefNo, objUniqueId);
            }

            // The trans keeps the template's unique id.
            var transRecord = CreateTransRecord(changeRange, session, restrictions, transTemplate.Key.DefDbTableNo, objCatReader as StateTableObjCatReader, secondObjCatReader, uniqueId: transTemplate.Key.UniqueId);

            SetValue(env, transRecord, transTemplate.ModifiedFields.ToArray());

            foreach (var utransTemplate in transTemplate.UTranses)
            {
                // UTrans templates whose definition is not a UTrans table are skipped silently.
                if (utransTemplate.Key.DefDb() is not DefDbUTrans utransDefDb)
                {
                    continue;
                }

                var parentRecord = GetUtransParent(utransDefDb, utransTemplate, changeRange, session);

                var utransRecord = Create(env, utransTemplate.Key.DefDbTableNo, transRecord, null, parentRecord);
                SetValue(env, utransRecord, utransTemplate.ModifiedFields.ToArray());
            }

            return transRecord;
        }

        /// <summary>
        /// Find an objCat record
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="objDefNo">object def no</param>
        /// <param name="objGuid">object unique id</param>
        /// <param name="restrictions">restrictions</param>
        /// <returns>objCat reader</returns>
        public static StateTableObjCatReader FindObjCat(IAppContext env, RestrictionSet restrictions, int? objDefNo, Guid? objGuid)
        {
            // Both identifiers must be present. Both failures use the same message.
            if (!objDefNo.HasValue)
            {
                throw new NullReferenceException(LangHelper.T("5990#Es wurden keine Objektinformationen an diesem Bewegungstemplate gefunden. Keine Objekttabellennummer gefunden."));
            }

            if (!objGuid.HasValue)
            {
                throw new NullReferenceException(LangHelper.T("5990#Es wurden keine Objektinformationen an diesem Bewegungstemplate gefunden. Keine Objekttabellennummer gefunden."));
            }

            // This looks only on the server. Object records created in the current change range
            // are not found here.
            var objRecord = CallableFactory.Call<IRecordApi>().GetObjCatByUniqueId(
                objDefNo.Value,
                objGuid.Value,
                restrictions,
                env.Find<IApiSession>(RuleArgNames.Session));

            if (objRecord == null)
            {
                throw new NullReferenceException(string.Format(LangHelper.T("5991#Es wurden keine Objektinformationen an diesem Bewegungstemplate gefunden. Objekt {0} mit UniqueId {1} wurde nicht gefunden."), objDefNo, objGuid.Value));
            }

            return objRecord;
        }

        /// <summary>
        /// Reports at most once per call: the first differing watched field stops the scan.
        /// Equality uses object.Equals of the new value.
        /// </summary>
        private static void CheckWatchedValues(IAppContext env, IRecord record, Dictionary<int, object> watched)
        {
            if (watched == null || watched.Count == 0)
            {
                return;
            }

            foreach (var kvp in watched)
            {
                var newValue = GetFieldValue<object>(env, kvp.Key, record);
                // A change between null and non-null counts as a change.
                if ((kvp.Value == null && newValue != null) || (kvp.Value != null && newValue == null))
                {
                    AppRuntimeFactory.Instance(SecurityToken.FromThread()).Debugger.ReportChangeOfWatchedTableEntry(env);

                    return;
                }
                else if (kvp.Value != null && newValue != null)
                {
                    if (!newValue.Equals(kvp.Value))
                    {
                        AppRuntimeFactory.Instance(SecurityToken.FromThread()).Debugger.ReportChangeOfWatchedTableEntry(env);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Determines the current value of all fields new values will be applied to if it's currently holding a watch
        /// </summary>
        /// <param name="env">evaluation context</param>
        /// <param name="record">record about to be changed</param>
        /// <param name="newValues">the in-coming new values</param>
        /// <returns>a dictionary containing current values of watched fields</returns>
        private static Dictionary<int, object> GetWatchValues(IAppContext env, IRecord record, IEnumerable<FieldValue> newValues)
        {
            if (env == null)
            {
                return null;
            }

            if (record == null)
            {
                return null;
            }

            // Without a debugger no watches exist, so nothing is captured and CheckWatchedValues
            // exits early.
            var debugger = AppRuntimeFactory.Instance()?.Debugger;
            if (debugger == null)
            {
                return null;
            }

            Dictionary<int, object> watched = null;
            // A duplicate FId in newValues overwrites its entry, which holds the same current
            // value anyway.
            foreach (var spot in newValues)
            {
                if (spot == null)
                {
                    continue;
                }

                if (debugger.QueryIfWatchedTableEntry(record.Key.DefDbTableNo, spot.FId))
                {
                    watched ??= new Dictionary<int, object>();

                    watched[spot.FId] = GetFieldValue<object>(env, spot.FId, record);
                }
            }

            return watched;
        }

        /// <summary>
        /// Finds or creates an object record and creates a new trans on it. Then copies all values from <paramref name="transRecord"/> to the new record. <paramref name="transRecord"/> should belong to a template record.
        /// </summary>
        /// <param name="env">evaluation context</param>
        /// <param name="transRecord">transaction template holding the objCat and the fields that should be set in the new record</param>
        /// <param name="changeRange">changeRange</param>
        /// <param name="session">session</param>
        /// <param name="restrictions">restrictions</param>
        /// <returns>the newly created record's reader</returns>
        /// <exception cref="NullReferenceException">DoctorTransTemplate is null</exception>
        public static StateTableReader PersistMirrorTrans(IAppContext env, StateTableTransTemplate transRecord, ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictions)
        {
            StateTableObjCatReader parent;
            // A parent object embedded in the template is created with its own unique id.
            // Otherwise the existing object is looked up on the server.
            if (transRecord.ParentObject != null)
            {
                parent = CreateObjCat(changeRange, session, restrictions, transRecord.ParentObject.Key.DefDbTableNo, transRecord.ParentObject.Key.UniqueId);
                SetValue(env, parent, transRecord.ParentObject.ModifiedFields.ToArray());
            }
            else
            {
                parent = FindObjCat(env, restrictions, transRecord.ParentDefinition.DefDbTableNo, transRecord.ParentDefinition.UniqueId);
            }

            StateTableObjCatReader secondParent;
            if (transRecord.SecondParentObject != null)
            {
                secondParent = CreateObjCat(changeRange, session, restrictions, transRecord.SecondParentObject.Key.DefDbTableNo, transRecord.SecondParentObject.Key.UniqueId);
                SetValue(env, secondParent, transRecord.SecondParentObject.ModifiedFields.ToArray());
            }
            else
            {
                // The second parent falls back to the X table and guid of the parent definition.
                // If these are missing, FindObjCat throws.
                secondParent = FindObjCat(env, restrictions, transRecord.ParentDefinition.XDefDbTableNo, transRecord.ParentDefinition.XUniqueId);
            }

            return CreateTransRecordFromTemplate(env, transRecord, changeRange, session, restrictions, parent, secondParent);
        }

        private static StateTableObjCatReader GetUtransParent(DefDbUTrans utransDefDb, StateTableUTransTemplate utransTemplate, ChangeRangeAdapter cr, IApiSession session)
        {
            // Parent search order: the template's own parent, saved session records, change-range
            // records, affected records, and finally the server by catalog key.
            var parentRecord = utransTemplate.ParentRecord as StateTableObjCatReader;
            if (parentRecord != null)
            {
                return parentRecord;
            }

            var utransCatalogValue = utransTemplate.Value<object>(cr, utransDefDb.FieldsFId(FKenns.ParentId), session);
            if (session != null)
            {
                // Matches are by parent table and equal catalog value, and the first match is
                // taken.
                parentRecord = session.ToSaved
                    .FirstOrDefault(s => s.Key.DefDbTableNo == utransDefDb.Parent.TableNo && Equals(s.Value<object>(cr, FKenns.ObjCatId, session), utransCatalogValue)) as StateTableObjCatReader;
            }

            if (parentRecord != null)
            {
                return parentRecord;
            }

            if (cr != null)
            {
                parentRecord = cr.Records.FirstOrDefault(s => s.Key.DefDbTableNo == utransDefDb.Parent.TableNo && Equals(s.Value<object>(cr, FKenns.ObjCatId, session), utransCatalogValue)) as StateTableObjCatReader;
            }

            if (parentRecord != null)
            {
                return parentRecord;
            }

            if (cr?.AffectedRecords != null)
            {
                parentRecord = cr.AffectedRecords.FirstOrDefault(s => s.Key.DefDbTableNo == utransDefDb.Parent.TableNo && Equals(s.Value<object>(cr, FKenns.ObjCatId, session), utransCatalogValue)) as StateTableObjCatReader;
            }

            // The server lookup runs without restrictions, since null is passed for them.
            return parentRecord ?? CallableFactory.Call<IRecordApi>().GetCatByCatalogPkField(utransDefDb.Parent.TableNo, utransCatalogValue, null, session);
        }
    }
}
