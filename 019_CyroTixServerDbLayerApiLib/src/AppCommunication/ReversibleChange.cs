/*
 * Collects pending field changes to records, plus per-field check messages, so they can be
 * validated and handed to a change range as one unit. Check resolves mirrored trans records to
 * their main side and normalizes the incoming values. It keeps only values that differ from the
 * current ones and records them through the private Sync, which also derives language-column
 * values for multilingual fields. It then runs the record API's currency conversion and check.
 * TryGetValue reads a pending value from this change first, then from the change range,
 * redirecting mirrored trans and UTrans records to the record that holds the field; Commit inserts
 * the change into the change range and then clears its modifications and messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.RealtimeMessaging;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
    {
    /// <summary>
    /// Instances compare only by InstanceId, so two changes with identical contents are still
    /// different keys in sets and dictionaries.
    /// </summary>
    [Serializable]
    public sealed class ReversibleChange : IDebugValue
        {
        /**************************/
        /*        Fields          */
        /**************************/
        public List<SysError> Errors;
        public readonly bool ForceCheckRecord;

        /**************************/
        /*       Variables        */
        /**************************/
        public ulong InstanceId
            {
            get;
            private set;
            }
        /// <summary>
        /// Shared by every instance in the process; the post-increment in the constructor gives the
        /// first instance id 0, the next 1, and so on.
        /// </summary>
        private static ulong _instanceCounter;
        private static readonly object _instanceCounterLock = new object();

        /**************************/
        /*      Constructors      */
        /**************************/
        public ReversibleChange ()
            : this(false, false)
            {
            }

        /// <summary>
        /// Every constructor path ends here, so each instance draws exactly one id from the shared
        /// counter.
        /// </summary>
        public ReversibleChange (bool checkUniqueFields, bool forceCheckRecord)
            {
            // The increment is a read-modify-write on a static; without the lock two threads could
            // get the same id, and their changes would then compare equal.
            lock (_instanceCounterLock)
                InstanceId = _instanceCounter++;
            ForceCheckRecord = forceCheckRecord;
            CheckUniqueFields = checkUniqueFields;
            }

        /// <summary>
        /// Flattens the message dictionaries of all records and is true if any one message is an
        /// error; with no messages it is false.
        /// </summary>
        public bool HasError => _messages.Values.SelectMany(recMsg => recMsg).Any(msg => msg.Value.IsError);

        /**************************/
        /*       Properties       */
        /**************************/
        public Dictionary<StateTableReader, Dictionary<int, FieldCheckMessage>> Messages => _messages;
        /// <summary>
        /// Set only by the constructor and exposed read-only to the code that runs the checks.
        /// </summary>
        public bool CheckUniqueFields
            {
            get;
            private set;
            }

        /**************************/
        /*         Others         */
        /**************************/
        private readonly Dictionary<StateTableReader, Dictionary<int, FieldCheckMessage>> _messages = new Dictionary<StateTableReader, Dictionary<int, FieldCheckMessage>>();
        /// <summary>
        /// Keyed by field container record, then by field id; each entry holds the new value
        /// together with the value it replaces.
        /// </summary>
        private readonly ModificationCollection _modifications = new ModificationCollection();
        public ModificationCollection Modifications => _modifications;

        /**************************/
        /*         Methods        */
        /**************************/
        public bool Check (ChangeRangeAdapter changeRange, IDataContext dataContext, StateTableReader record, IApiSession session,
            RestrictionSet restrictionOptions, params FieldValue[] values)
            {
            // True only for a StateTableTransReader whose definition mirrors; for any other reader
            // the null-conditional yields null and GetValueOrDefault gives false.
            bool isTrans = ((record as StateTableTransReader)?.KeyDefDb.IsMirroringTrans).GetValueOrDefault();
            // Keeps the mirrored reader, because its definition is still needed to map field ids
            // after record is switched to the main side.
            StateTableReader transRecord = record;
            if (isTrans)
                record = ((StateTableTransReader) record).MainSide;

            // A record already queued for deletion in the change range may not be changed; here
            // that is logged and false returned, while SetValueImplicit throws instead.
            if (changeRange != null && changeRange.DeletionContainers.ContainsKey(new GlobalKey(record.Key)))
                {
                LogWrapper.Write(string.Format (LangHelper.T("8003#Ein Datensatz ({0}) darf nach dem Löschen nicht mehr geändert werden."), record.Key.UniqueId), LogCategories.Error);
                return false;
                }

            if (values != null && values.Any())
                {
                // Changes to table 2747 are refused with an exception; this is only tested when at
                // least one value is passed.
                if (record.Key.DefDbTableNo == 2747)
                    {
                    throw new ChangeRangeException(LangHelper.T("9995#Die Tabelle {0} ist eine interne Systemtabelle. Es sind keine Änderungen erlaubt.", record.Key.DefDbTableNo));
                    }

                // Locking is only requested when there is something to write.
                ChangeRangeAdapter.Locking(changeRange, record, session);
                }

            var valueCollection = new List<FieldValueWithBeforeValue>();

            foreach (FieldValue value in values)
                {
                // Null entries, fields unknown to the table definition and the UniqueId field are
                // skipped silently rather than rejected.
                if (value == null) continue;
                Field field = record.Key.DefDb().FieldsFId(value.FId);
                if (field == null || field.FId == (int)FKenns.UniqueId) continue;

                // The caller's FieldValue is changed in place: its table number and field id are
                // rewritten to the main side, so the same object is not mirrored afterwards.
                if (isTrans)
                    {
                    value.DefDbTableNo = record.Key.DefDbTableNo;
                    value.FId = ((DefDbTrans)transRecord.Key.DefDb()).MainFieldsFId((FKenns)value.FId).FId;
                    }

                // Matching against DefCat members ignores case; if the member's spelling differs,
                // it replaces the value, e.g. "open" becomes "Open" when the member is "Open".
                if (field.FieldType == FieldType.DefCat)
                    {
                    if (field.DefCat != null && value.Value != null)
                        {
                        FieldValue valueFv = value;
                        var existsDefCatMemberList = field.DefCat.DefCatMembers.Where(dc => dc.Value.ToString().ToUpper() == valueFv.Value.ToString().ToUpper()).Select(dc => dc.Value.ToString()).ToList();
                        if (existsDefCatMemberList.Any())
                            if (existsDefCatMemberList.First() != value.Value.ToString())
                                value.Value = existsDefCatMemberList.First();
                        }
                    }

                // When any date field is set and the table defines field 19602, an extra entry
                // sets that field to the current UTC time, with its old value as before value; it
                // is added ahead of the equality test, so it stays even if the date itself is
                // unchanged.
                if (field.FieldType == FieldType.Date && record.Key.DefDb().FieldsFId((FKenns)19602) != null)
                    {
                    DateTime? currentDate = record.ValueType<DateTime>(changeRange, (FKenns)19602, session);
                    valueCollection.Add(new FieldValueWithBeforeValue(InstanceId, new FieldValue(record.Key.DefDbTableNo, 19602, DateTime.UtcNow), currentDate));
                    }

                // A value already pending in this change or the change range takes precedence over
                // the stored one, so repeated calls compare against the latest pending value.
                bool hasValue = TryGetValue(changeRange, record, (FKenns) value.FId, session, out FieldValueWithBeforeValue val);
                object currValue = hasValue ? val.Value : record.Value<object>(changeRange, field, session);

                // Only differing values are kept, each paired with the current value as its before
                // value.
                if (!field.ValueEquals(value.Value, currValue))
                    valueCollection.Add(new FieldValueWithBeforeValue(InstanceId, value, currValue));
                }

            // Nothing differs, so no sync, conversion or check is done and the call counts as
            // success.
            if (valueCollection.Count == 0)
                return true;

            // Values are registered before the check runs, so the check sees them when it reads
            // through this instance.
            Sync(changeRange, record, valueCollection, session);

            // The conversion receives the full original values array, not just the changed
            // entries.
            CallableFactory.Call<IRecordApi>().ExecuteRuleCurrencyConversion(record.Key, changeRange.InstanceId, session, values);

            // The check gets this instance and only the changed values, cast down to FieldValue.
            var inspectionResult = CallableFactory.Call<IRecordApi>().Check(changeRange, session ,record, this, dataContext, restrictionOptions, valueCollection.Cast<FieldValue>().ToArray());
            // On error the registered modifications stay in place; only the errors and returned
            // messages are taken over.
            if (inspectionResult.Result == ApiCallResult.Error)
                {
                Errors = inspectionResult.Errors;
                if (inspectionResult.Payload != null && inspectionResult.Payload.Messages != null)
                    { Sync(inspectionResult.Payload.Messages); }

                return false;
                }

            // On success, guarantees an (empty) message dictionary for the record.
            if (!_messages.TryGetValue(record, out Dictionary<int, FieldCheckMessage> recordMessages))
                {
                recordMessages = new Dictionary<int, FieldCheckMessage>();
                _messages.Add(record, recordMessages);
                }
            return true;
            }

        /// <summary>
        /// Registers values per field container and, for multilingual fields, derives values for
        /// the other installed language columns.
        /// </summary>
        private void Sync (ChangeRangeAdapter changeRange, StateTableReader record, IEnumerable<FieldValueWithBeforeValue> vals, IApiSession session)
            {
            if (record == null)
                return;
            ChangeRangeAdapter.Locking(changeRange, record, session);
            // Materialized once because the list is searched again for every language of every
            // value.
            var valsList = vals as IList<FieldValueWithBeforeValue> ?? vals.ToList();
            foreach (FieldValueWithBeforeValue val in valsList)
                {
                DefDb defDb = record.Key.DefDb();
                Field field = defDb.FieldsFId(val.FId);
                // The field may live in a different container than the record itself; when none is
                // returned, the value is skipped.
                StateTableReader fieldContainer = record.FieldContainer(changeRange, field, session);
                if (fieldContainer == null) continue;

                int fId = val.FId;
                // The first value for a container creates its dictionary, registers it with change
                // range and session, and flags the record for web client sync; later values only
                // update the dictionary.
                if (!_modifications.TryGetValue(fieldContainer, out Dictionary<int, FieldValueWithBeforeValue> fieldModification))
                    {
                    fieldModification = new Dictionary<int, FieldValueWithBeforeValue>();
                    _modifications.Add(changeRange, session, fieldContainer, fieldModification);
                    record.SetSyncWithWebClientFlag(true, changeRange, session);
                    }
                // A later value for the same field replaces the earlier entry, including its
                // before value.
                fieldModification[fId] = val;

                if (!field.IsMultiLang)
                    continue;

                // Walks the languages installed for the current thread's install id, skipping the
                // field's own language column and any column set explicitly in this batch.
                foreach (string installIdLang in CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.FromThread().InstallId))
                    {
                    string langNo = LHLang.GetLangNo(installIdLang);
                    int langFId = field.GetLangFId(langNo);
                    if (langFId == fId)
                        continue;

                    if (valsList.Any(x => x.FId == langFId))
                        continue;

                    Field langField = defDb.FieldsFId(langFId);
                    if (langField == null)
                        continue;

                    bool hasLangValue = TryGetValue(changeRange, record, (FKenns)langFId, session, out FieldValueWithBeforeValue langVal);
                    object langCurrValue = hasLangValue ? langVal.Value : record.Value<object>(changeRange, langField, session);
                    // An existing value in a plain text language column is kept; catalog and
                    // DefCat columns are always recalculated, and empty columns are filled.
                    if (langCurrValue != null && ((langField.Catalog == null) && langField.DefCat == null))
                        continue;

                    // The language of the edited column, used to find the catalog entry by its
                    // name in that language.
                    string originalLangCol = LangHelper.GetLangFromFId(field.FId, field.CoreFId); //e.g. MDCLANG1
                    object newLangValue = GetCatalogValue(defDb.FieldsFId(langField.CoreFId), val.Value, changeRange, session, originalLangCol, langNo);
                    // An unchanged derived value is not registered, which keeps the modification
                    // set minimal.
                    if (langField.ValueEquals(newLangValue, langCurrValue))
                        continue;

                    // The derived value is stored under the language field id, with that column's
                    // current value as before value.
                    fieldModification[langFId] = new FieldValueWithBeforeValue(InstanceId, new FieldValue(langField, newLangValue), langCurrValue);
                    }
                }
            }

        /// <summary>
        /// Translates a value from one language column to another. Plain fields pass the text
        /// through DefaultLangValue; catalog fields look up the first catalog record whose name in
        /// the original language equals the value and read its name in the target language; DefCat
        /// fields render the matching member in the target language.
        /// </summary>
        internal static object GetCatalogValue (Field field, object value, ChangeRangeAdapter changeRange, IApiSession session, string originalLangCol, string currentLangNo)
            {
            if (field.Catalog == null && field.DefCat == null)
                return value == null ? null : LangHelper.DefaultLangValue(value.ToString());
            // For catalog and DefCat fields, a non-string value also returns null, since the
            // as-cast yields null, e.g. for an int.
            if (string.IsNullOrEmpty(value as string))
                return null;

            string originalLangNo = LHLang.GetLangNo(originalLangCol); // e.g. DE/EN
            object currentLangValue = null;
            // When no catalog record matches, the default language form of the input is returned
            // instead of null.
            if (field.Catalog != null)
                {
                int catalogMasterNameFId = field.Catalog.CatalogPkField.GetLangFId(originalLangNo);
                StateTableObjCatReader record = CallableFactory.Call<IRecordApi>().GetFirstObjCatByFIdValue(field.Catalog.TableNo, catalogMasterNameFId, value, null, session, CallSource.Server);
                if (record != null)
                    currentLangValue = record.Value<object>(changeRange, field.Catalog.CatalogPkField.GetLangFId(currentLangNo), session);
                else
                    currentLangValue = value == null ? null : LangHelper.DefaultLangValue(value.ToString());
                }
            else if (value != null)
                {
                // With no matching member the result stays null; an empty rendering falls back to
                // the default language form.
                DefCatMember defaultDefCatMember = field.DefCat.DefCatMembers.Find(mem => mem.Value.Match(value.ToString()));
                if (defaultDefCatMember != null)
                    {
                    var langs = LHLang.LangFromNo(currentLangNo);
                    currentLangValue = defaultDefCatMember.Value.ToString(langs, false);
                    if (currentLangValue == null || currentLangValue.ToString() == "")
                        currentLangValue = LangHelper.DefaultLangValue(value.ToString());
                    }
                }
            return currentLangValue;
            }

        /// <summary>
        /// Merges check messages; messages for the same record and field id replace existing ones.
        /// </summary>
        public void Sync (IDictionary<StateTableReader, Dictionary<int, FieldCheckMessage>> newMessages)
            {
            foreach (KeyValuePair<StateTableReader, Dictionary<int, FieldCheckMessage>> recordValuePair in newMessages)
                {
                StateTableReader record = recordValuePair.Key;
                // UTrans records are stored under their trans form, so messages for both views
                // land under one key.
                if (record.Type == AppCommunication.Enum.StateTableType.UTrans)
                    record = ((StateTableUTransReader) record).AsTrans(null, null, null);
                if (!_messages.TryGetValue(record, out Dictionary<int, FieldCheckMessage> recordMsgs))
                    {
                    recordMsgs = new Dictionary<int, FieldCheckMessage>();
                    _messages.Add(record, recordMsgs);
                    }

                // The key used is the message's own FId, not the key of the incoming dictionary.
                foreach (KeyValuePair<int, FieldCheckMessage> valueMessagePair in recordValuePair.Value)
                    recordMsgs[valueMessagePair.Value.FId] = valueMessagePair.Value;
                }
            }

        /// <summary>
        /// Insert runs first; if it throws, the modifications and messages are not cleared and
        /// remain available.
        /// </summary>
        public void Commit (ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions)
            {
            changeRange.Insert(this, session, restrictionOptions);
            _modifications.Clear();
            _messages.Clear();
            }

        /// <summary>
        /// Unlike Check, this does no comparison, normalization or check: every value is
        /// registered, with the stored value as its before value. It throws if the record is queued
        /// for deletion.
        /// </summary>
        public void SetValueImplicit (StateTableReader record, ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions = null, params FieldValue[] newValues)
            {
            if (changeRange != null && changeRange.DeletionContainers.ContainsKey(new GlobalKey(record.Key)))
                throw new Exception(LangHelper.T("5809#Ein Datensatz darf nach dem Löschen nicht mehr geändert werden."));

            ChangeRangeAdapter.Locking(changeRange, record, session);

            var transRecord = record as StateTableTransReader;
            if (transRecord != null && transRecord.KeyDefDb.IsMirroringTrans)
                {
                foreach (FieldValue val in newValues)
                    {
                    // Mutates the caller's values: the table number becomes the unmirrored trans
                    // table and the field id the main-side field.
                    val.DefDbTableNo = ((DefDbTrans)record.Key.DefDb()).UnmirroredTrans.TableNo;
                    val.FId = ((DefDbTrans)record.Key.DefDb()).MainFieldsFId((FKenns)val.FId).FId;
                    }
                record = ((StateTableTransReader)record).MainSide;
                }
            var valueCollection = new List<FieldValueWithBeforeValue>();
            // The before value is read from the record's stored value, not from pending changes as
            // Check does.
            foreach (FieldValue val in newValues)
                valueCollection.Add(new FieldValueWithBeforeValue(InstanceId, val,
                    record.Value<object>(changeRange, record.Key.DefDb().FieldsFId((FKenns)val.FId), session)));

            Sync(changeRange, record, valueCollection, session);
            }

        /// <summary>
        /// Stores the message under the main side for mirrored trans records, replacing any message
        /// with the same field id.
        /// </summary>
        public void AddMessage (StateTableReader record, FieldCheckMessage fieldCheckMessage)
            {
            var transRecord = record as StateTableTransReader;
            if (transRecord != null && transRecord.KeyDefDb.IsMirroringTrans)
                record = ((StateTableTransReader)record).MainSide;
            if (_messages.TryGetValue(record, out Dictionary<int, FieldCheckMessage> recordMessages))
                {
                recordMessages[fieldCheckMessage.FId] = fieldCheckMessage;
                }
            else
                {
                _messages.Add(record, new Dictionary<int, FieldCheckMessage>() { { fieldCheckMessage.FId, fieldCheckMessage } });
                }
            }

        /// <summary>
        /// Lookup order: this change's modifications for the resolved record, then those under the
        /// original UTrans record, then the change range. A mirrored field with no main-side
        /// counterpart gives false.
        /// </summary>
        public bool TryGetValue (ChangeRangeAdapter changeRange, StateTableReader record, FKenns fId, IApiSession session, out FieldValueWithBeforeValue value)
            {
            StateTableReader originalRecord = record;

            var transRecord = record as StateTableTransReader;
            if (transRecord != null && transRecord.KeyDefDb.IsMirroringTrans)
                {
                IField mainSideField = ((DefDbTrans)record.Key.DefDb()).MainFieldsFId(fId);
                if (mainSideField == null)
                    {
                    value = null; return false;
                    }
                fId = (FKenns)mainSideField.FId;
                record = ((StateTableTransReader)record).MainSide;
                }

            value = null;

            if (record.Type == AppCommunication.Enum.StateTableType.UTrans)
                {
                Field utransField = record.Key.DefDb().FieldsFId(fId);
                // Parent fields are read from the parent record, Child fields from the trans view;
                // None means no backing field and returns false, and any other origin throws.
                switch (utransField.Origin)
                    {
                    case UTransFieldOrigin.Parent:
                        record = ((StateTableUTransReader)record).GetParent(changeRange, session);
                        fId = (FKenns)utransField.OriginField.FId;
                        break;
                    case UTransFieldOrigin.Child:
                        record = ((StateTableUTransReader)record).AsTrans(changeRange, session, null);
                        fId = (FKenns)utransField.OriginField.FId;
                        break;
                    case UTransFieldOrigin.None:
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException();
                    }
                }

            if (_modifications.TryGetValue(record, out Dictionary<int, FieldValueWithBeforeValue> fieldModification))
                {
                if (fieldModification.TryGetValue((int)fId, out value)) return true;
                }

            // Here the field id is already the origin field's id from the switch above, not the id
            // originally passed in.
            if (originalRecord.Type == AppCommunication.Enum.StateTableType.UTrans)
                {
                if (_modifications.TryGetValue(originalRecord, out Dictionary<int, FieldValueWithBeforeValue> originalRecordFieldModification))
                    {
                    if (originalRecordFieldModification.TryGetValue((int)fId, out value)) return true;
                    }
                }

            return changeRange.TryGetValue(record, fId, out value);
            }

        /// <summary>
        /// Same lookup order as the field-id overload; it also returns false when the field is null
        /// or has no Field counterpart on the main side.
        /// </summary>
        public bool TryGetValue (ChangeRangeAdapter changeRange, StateTableReader record, Field field, IApiSession session, out FieldValueWithBeforeValue value)
            {
            StateTableReader originalRecord = record;

            var transRecord = record as StateTableTransReader;
            if (transRecord != null && transRecord.KeyDefDb.IsMirroringTrans)
                {
                // The as-cast gives null if the main-side field is not a Field, which the null
                // test below turns into false.
                field = transRecord.KeyDefDb.MainFieldsFId((FKenns)field.FId) as Field;
                record = ((StateTableTransReader)record).MainSide;
                }

            value = null;
            if (field == null) return false;

            var utransRecord = record as StateTableUTransReader;
            if (utransRecord != null)
                {
                switch (field.Origin)
                    {
                    case UTransFieldOrigin.Parent:
                        record = utransRecord.GetParent(changeRange, session);
                        field = field.OriginField;
                        break;
                    case UTransFieldOrigin.Child:
                        // Unlike the field-id overload, the trans view is requested here without
                        // change range or session.
                        record = utransRecord.AsTrans(null, null, null);
                        field = field.OriginField;
                        break;
                    case UTransFieldOrigin.None:
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException();
                    }
                }

            if (_modifications.TryGetValue(record, out Dictionary<int, FieldValueWithBeforeValue> fieldModification))
                {
                if (fieldModification.TryGetValue(field.FId, out value)) return true;
                }

            if (originalRecord.Type == AppCommunication.Enum.StateTableType.UTrans)
                {
                if (_modifications.TryGetValue(originalRecord, out Dictionary<int, FieldValueWithBeforeValue> originalRecordFieldModification))
                    {
                    if (originalRecordFieldModification.TryGetValue(field.FId, out value)) return true;
                    }
                }

            return changeRange.TryGetValue(record, field, out value);
            }

        /// <summary>
        /// Builds debug view models for modifications and messages, each keyed by the record's
        /// small debug view model; a null Errors list becomes an empty list.
        /// </summary>
        public IDebugViewModel GetDebugViewModel (object env)
            {
            var fieldChanges = new Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldValueWithBeforeValueViewModel>>();
            foreach (KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>> kvp in Modifications.FieldChanges)
                {
                Dictionary<int, FieldValueWithBeforeValue> fieldChange = kvp.Value;
                Dictionary<int, DebugFieldValueWithBeforeValueViewModel> dictDebugFieldValueWithBeforeValueViewModel =
                    fieldChange.ToDictionary(keyValuePair => keyValuePair.Key, keyValuePair => keyValuePair.Value.GetDebugViewModel(env) as DebugFieldValueWithBeforeValueViewModel);
                fieldChanges.Add(kvp.Key.GetSmallDebugViewModel(env), dictDebugFieldValueWithBeforeValueViewModel);
                }

            var messages = new Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldCheckMessageViewModel>>();
            foreach (KeyValuePair<StateTableReader, Dictionary<int, FieldCheckMessage>> kvp in Messages)
                {
                Dictionary<int, FieldCheckMessage> fieldCheckMessageDict = kvp.Value;
                Dictionary<int, DebugFieldCheckMessageViewModel> dictDebugFieldCheckMessageViewModel =
                    fieldCheckMessageDict.ToDictionary(fieldCheckMessage => fieldCheckMessage.Key, fieldCheckMessage => fieldCheckMessage.Value.GetDebugViewModel(env) as DebugFieldCheckMessageViewModel);
                messages.Add(kvp.Key.GetSmallDebugViewModel(env), dictDebugFieldCheckMessageViewModel);
                }

            var errors = Errors == null ? new List<object>() : Errors.Cast<object>().ToList();

            return new DebugChangeViewModel(HasError, messages, fieldChanges, errors);
            }

        /**************************/
        /*        Overrides       */
        /**************************/
        public override bool Equals (object obj)
            {
            // Contents are ignored; two instances are equal only if their ids match.
            var change = obj as ReversibleChange;
            if (change == null)
                return false;
            return InstanceId.Equals(change.InstanceId);
            }

        /// <summary>
        /// Both null gives true, a null left side with a non-null right gives false, and otherwise
        /// Equals decides, which returns false for a null right side.
        /// </summary>
        public static bool operator == (ReversibleChange cr1, ReversibleChange cr2)
            {
            if (ReferenceEquals(cr1, null))
                return ReferenceEquals(cr2, null);

            return cr1.Equals(cr2);
            }

        public static bool operator != (ReversibleChange cr1, ReversibleChange cr2)
            {
            return !(cr1 == cr2);
            }

        /// <summary>
        /// Uses the same id as Equals, so equal instances share a hash code.
        /// </summary>
        public override int GetHashCode ()
            {
            return InstanceId.GetHashCode();
            }
        }
    }
