/*
 * Merges field check messages into the change range's per-record containers and validates changed
 * records on the server side. SyncNewMessages takes messages that were already computed, loads
 * each keyed record through IRecordApi and creates a ChangeContainer for any record not yet
 * tracked. CheckRecords first asks IRecordApi.CheckRecord for messages and stores them on the
 * matching containers. It then builds the set of records to check and runs several field rules on
 * each: UniqueId and primary key immutability, mandatory and catalog fields, length, min/max, Def
 * catalog membership, uniqueness, user names and DMS file names. Both methods share state through
 * ModifiedRecordsCollection and UTransCache, and findings are recorded through AddMessage keyed by
 * record and FId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.Extensions;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.Internal;
using CyroTix.Framework.Session;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using StateTableReader = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication {
    /// <summary>
    /// Enthält alle geänderten Records mit ihren geänderten Feldern
    /// </summary>
    public abstract partial class ChangeRangeAdapter : IDisposable, ISerializable, IDebugValue, ISyncWithWebClient, IChangeRange, IDeserializationCallback {
        /// <summary>
        /// Aktualisiert alle Records im <see cref="IChangeRange"/>
        /// </summary>
        /// <param name="newMessages">die neuen Prüfmeldungen</param>
        public virtual void SyncNewMessages(IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages) {
            // Each entry maps a record key to that record's messages, and each record is handled
            // on its own.
            foreach (var mActKeyMessage in newMessages) {
                // Kept in a local because a UTrans record is re-keyed below, and the new key must
                // be used when the container is added.
                GlobalKey key = mActKeyMessage.Key;
                ChangeContainer changeContainer = null;
                // Re-indexes the messages by each message's own FId rather than by the incoming
                // dictionary key, so two entries with the same FId leave only the last one.
                Dictionary<int, FieldCheckMessage> messages = new Dictionary<int, FieldCheckMessage>();

                foreach (KeyValuePair<int, FieldCheckMessage> mActMessage in mActKeyMessage.Value)
                    messages[mActMessage.Value.FId] = mActMessage.Value;
                // The record is loaded on every pass, even when a container for the key already
                // exists; in that case the result is only used for the null test.
                StateTableReader stateTable = CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(mActKeyMessage.Key.DefDbTableNo, mActKeyMessage.Key.UniqueId, null,
                        null, Network.Lib.Dispatcher.CallSource.Client);
                // A container is created only when the record could be loaded and no container is
                // tracked yet; TryGetValue otherwise hands the existing container to the check at
                // the end of the loop.
                if (stateTable != null && !ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out changeContainer)) {
                    // A UTrans record is turned into its Trans form before tracking, and its key
                    // is rebuilt from the converted state table.
                    if (stateTable.Type == StateTableType.UTrans) {
                        stateTable = ((StateTableUTransReader)stateTable).AsTrans(null, null, null);
                        key = new GlobalKey(stateTable.Key);
                    }
                    // The messages are copied, so later changes to the local dictionary do not
                    // reach the container.
                    changeContainer = new ChangeContainer(stateTable) {
                        Messages = new Dictionary<int, FieldCheckMessage>(messages)
                    };
                    // The container is stored under the possibly re-keyed key, together with the
                    // state table it was built from.
                    ModifiedRecordsCollection.Add(key, changeContainer, stateTable);
                    if (stateTable.Type == StateTableType.UTrans)
                        UTransCache.Add(this, stateTable);
                }
                // An existing container keeps its current messages; it only receives these when it
                // has none yet, so earlier results are never overwritten here.
                if (changeContainer != null && changeContainer.Messages == null)
                    changeContainer.Messages = new Dictionary<int, FieldCheckMessage>(messages);
            }
        }

        /// <summary>
        /// Delegates to the UTrans cache, which syncs itself with the other adapter's cache.
        /// </summary>
        public virtual void SyncUTransCache(ChangeRangeAdapter other) => UTransCache.SyncUTransCache(other.UTransCache);

        /// <summary>
        /// Prüft alle geänderten sowie die übergebenen Records
        /// </summary>
        /// <param name="change"></param>
        /// <param name="session"></param>
        /// <param name="checkRecords">zusätzliche zu prüfende Records</param>
        /// <param name="restrictionOptions"></param>
        /// <param name="currentRecord">aktueller Record zu prüfen</param>
        internal void CheckRecords(ReversibleChange change, IApiSession session, IEnumerable<StateTableReader> checkRecords, RestrictionSet restrictionOptions = null,
            IRecord currentRecord = null) {
            // With a change that does not force a check, nothing is validated; a null change
            // always goes on to the full check.
            if (change != null && !change.ForceCheckRecord)
                return;
            // A null result from the record API is replaced by an empty dictionary, so the loop
            // below needs no null guard.
            Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages = CallableFactory.Call<IRecordApi>().CheckRecord(session, this,
                restrictionOptions, currentRecord as StateTableReader)
                             ?? new Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>>();
            // Stores the API's messages on containers before the local rules run, so the local
            // rules add to them through AddMessage.
            foreach (KeyValuePair<GlobalKey, Dictionary<int, FieldCheckMessage>> mActKeyMessage in newMessages) {
                // Keys with no messages are skipped, so an empty result never clears messages
                // already on a container.
                if (mActKeyMessage.Value == null || mActKeyMessage.Value.Count == 0)
                    continue;
                // Container ermitteln
                if (ModifiedRecordsCollection.ModificationContainers.ContainsKey(mActKeyMessage.Key))
                    ModifiedRecordsCollection.ModificationContainers[mActKeyMessage.Key].Messages = mActKeyMessage.Value;
                else if (currentRecord != null && new GlobalKey(currentRecord.Key) == mActKeyMessage.Key) {
                    // The current record is not tracked yet, so it is added with its messages and
                    // also placed in the UTrans cache.
                    GlobalKey key = new GlobalKey(currentRecord.Key);
                    ModifiedRecordsCollection.Add(key, new ChangeContainer(currentRecord) {
                        Messages = mActKeyMessage.Value
                    }, currentRecord);
                    UTransCache.Add(this, currentRecord);
                }
            }
            // Materialized with ToList so that later enumerations do not re-evaluate Records or
            // GetExcludedRecords.
            IEnumerable<StateTableReader> statesToCheck = Records.Except(GetExcludedRecords()).ToList();
            // A forced check covers only the tracked records that are not excluded; otherwise the
            // extra checkRecords are added in front and duplicates are removed with Distinct.
            IEnumerable<StateTableReader> records = change != null && change.ForceCheckRecord ? statesToCheck : checkRecords.Concat(statesToCheck).Distinct();
            // The current record is appended only when no record in the set has the same Key, so
            // it is checked at most once.
            if (currentRecord != null && records.FirstOrDefault(mRec => mRec.Key == currentRecord.Key) == null)
                records = records.Concat(new[] { currentRecord as StateTableReader });
            foreach (StateTableReader checkRecord in records) {
                // The table definition drives every rule below, through its fields, its primary
                // key and its table number.
                DefDb defDb = checkRecord.Key.DefDb();
                Dictionary<int, FieldValueWithBeforeValue> mods;
                GlobalKey key = new GlobalKey(checkRecord.Key);
                // For a tracked record the container's modifications are used. For an untracked
                // one, the change's modifications are used if it has any; otherwise the record is
                // skipped unless the check is forced.
                if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out ChangeContainer changeOfRecord)) {
                    if (change == null) //Es wurde kein Record verändert und van Records muss nicht neu geprüft werden (Für Import Sat/Obid/Dic von Kunde/Mandant, da das wiederrum die jeweiligen MANDANT_ID auf 0 setzt und wegen der - im Import - gesetzten MandantNeutral-Eigenschaft nicht erlaubt ist.
                        continue;
                    // On a forced check without modifications for this record, mods comes out of
                    // TryGetValue as null, so only the field-wide checks run before the continue
                    // further down.
                    if (!change.Modifications.TryGetValue(checkRecord, out mods) && !change.ForceCheckRecord)
                        continue;
                }
                else
                    mods = changeOfRecord.Modifications;
                // Filled by CheckFilledCatalogMandatoryFields and later checked in one batch
                // against the catalogs.
                List<NonExistingCatalogFId> checkCatalogFields = new List<NonExistingCatalogFId>();
                // Änderungen bei der neu geprüften Gültigkeit hinzufügen
                if (change != null && change.Modifications.TryGetValue(checkRecord, out Dictionary<int, FieldValueWithBeforeValue> changedMods)) {
                    foreach (KeyValuePair<int, FieldValueWithBeforeValue> mActMod in changedMods)
                        mods[mActMod.Key] = mActMod.Value;
                }
                // Any modification of the UniqueId field is reported, whatever its value.
                if (mods != null && mods.ContainsKey((int)FKenns.UniqueId)) {
                    Field field = defDb.FieldsFId(FKenns.UniqueId);
                    AddMessage(checkRecord, field.FId,
                        new FieldCheckMessage(true, FieldCheckMessage.UniqueIdMayNeverBeChanged, field, "1818#UniqueId darf nicht verändert werden"));
                }
                // The primary-key message is raised only for address records that already existed
                // before this change range. New records may set their key freely.
                if (mods != null && !IsRecordCreated(checkRecord) && defDb.TableNo == (int)NewTables.CatAddress &&
                    mods.ContainsKey(defDb.PkField.FId)) {
                    AddMessage(checkRecord, defDb.PkField.FId,
                        new FieldCheckMessage(true, FieldCheckMessage.PrimaryKeyMayNeverBeChanged, defDb.PkField, "1819#Der Primarschlüssel darf nicht verändert werden"));
                }

                // Runs over all fields of the table, not only modified ones; the value returned by
                // the mandatory check is what the user entry and catalog checks then use.
                foreach (Field field in defDb.Fields) {
                    object value = CheckFilledMandatoryFields(session, checkRecord, field, defDb);
                    if (field.IsFilled(value))
                        CheckUserEntry(checkRecord, field.FId, value);
                    // Katalog-Mussfelder
                    CheckFilledCatalogMandatoryFields(session, field, value, mods, defDb, checkRecord, checkCatalogFields);
                }
                // The catalog existence check is skipped only when all three hold: the lock
                // priority is Import, the import option to save despite missing mandatory catalog
                // entries is on, and the install is in service mode.
                bool checkCatalogFiledsForExistentValue = LockPriority != LockPriority.Import || !SvoAccessManager.Instance()[0].BoolEntry("LhImport.Options.SaveDespiteMissingMandatoryCatalogEntries", defaultValue: false)
                    || !CallableFactory.Call<IAdminApi>().IsInstallIdInServiceMode(SecurityToken.FromThread().InstallId);
                // One call checks all collected catalog values, and each value the filter API
                // reports as missing gets its own message on that FId.
                if (checkCatalogFields.Count > 0 && checkCatalogFiledsForExistentValue) {
                    NonExistingCatalogFId[] nonExistingMandatoryCatalogFIds = CallableFactory.Call<IFilterApi>().RetrieveNoneExistingCatalogFids(checkCatalogFields.ToArray(), session, restrictionOptions);
                    if (nonExistingMandatoryCatalogFIds != null) {
                        foreach (NonExistingCatalogFId nonExistingCatalogFid in nonExistingMandatoryCatalogFIds) {
                            // The field is looked up in the checked record's table, while the
                            // message text also shows the catalog table number returned in the
                            // result.
                            Field checkedField = DefUtils.Field(defDb.TableNo, nonExistingCatalogFid.FId);
                            AddMessage(checkRecord, nonExistingCatalogFid.FId,
                                new FieldCheckMessage(true, FieldCheckMessage.MandatoryCatalogEntryDoesNotExist, checkedField, $"{LangHelper.T("1821#Pflichtkatalogeintrag nicht im Katalog vorhanden")}" +
                                    $"({checkedField.Table.Name}.{checkedField.Name}: \"{checkedField.FormatLhToDb(nonExistingCatalogFid.Value)}\" / {checkedField.Catalog.Name} ({checkedField.Table.TableNo}.{checkedField.FId}/{nonExistingCatalogFid.TableNo}))"));
                        }
                    }
                }

                // The remaining rules need concrete modifications, so a forced check with no
                // modifications ends here.
                if (mods == null)
                    continue;
                // Each modification is checked against its own table's field definition; unknown
                // fields and empty values are skipped.
                foreach (FieldValueWithBeforeValue modification in mods.Values) {
                    Field field = DefUtils.Field(modification.DefDbTableNo, modification.FId);
                    if (field == null)
                        continue;

                    if (!field.IsFilled(modification.Value))
                        continue;
                    // The length is measured on the database-formatted text. For example, with
                    // Length 5 and a formatted value "abcdef", 6 > 5 raises FieldContentTooLong.
                    if (field.HasLength() && field.Length.HasValue) {
                        object testValueReformat = field.FormatLhToDb(modification.Value);
                        if (testValueReformat.ToString().Length > field.Length.Value)
                            AddMessage(checkRecord, field.FId,
                                new FieldCheckMessage(true, FieldCheckMessage.FieldContentTooLong, field,
                                    LangHelper.T("5056#Feldinhalt \"{0}\" von Feld \"{1}.{2}\" ({3}.{4}) zu lang. Erlaubt sind {5} Zeichen.",
                                        testValueReformat, field.Table.Name, field.Name, field.Table.TableNo, field.FId, field.Length.Value)));
                    }
                    // The value is parsed as decimal from its string form. For example, with
                    // Minimum 1 a value of 0 raises message 10009, and with Maximum 10 a value of
                    // 11 raises message 10008.
                    if (field.HasMinMax()) {
                        decimal testValue = Convert.ToDecimal(modification.Value.ToString());
                        if (field.Minimum.HasValue && testValue < field.Minimum.Value)
                            AddMessage(checkRecord, field.FId,
                                new FieldCheckMessage(true, 10009, field,
                                    LangHelper.T("5057#Feldinhalt \"{0}\" von Feld \"{1}.{2}\" ({3}.{4}) zu klein. Er muß mindestens ({5}) betragen.",
                                        testValue, field.Table.Name, field.Name, field.Table.TableNo, field.FId, field.Minimum.Value)));
                        if (field.Maximum.HasValue && testValue > field.Maximum.Value)
                            AddMessage(checkRecord, field.FId,
                                new FieldCheckMessage(true, 10008, field,
                                    LangHelper.T("5058#Feldinhalt \"{0}\" von Feld \"{1}.{2}\" ({3}.{4}) zu groß. Er darf höchstens ({5}) betragen.",
                                        testValue, field.Table.Name, field.Name, field.Table.TableNo, field.FId, field.Maximum.Value)));
                    }
                }
                // A second pass over the same modifications checks DefCat fields against their Def
                // catalog members.
                foreach (FieldValueWithBeforeValue modification in mods.Values) {
                    // Modifications with FIds above 2000000 are ignored by this check.
                    if (modification.FId > 2000000) //Alle Katalogmerkmale, aber noch nicht Random-Felder (ändert 2000000er FIds auf 65x.2000000-FIds um
                        continue;
                    Field field = DefUtils.Field(defDb.TableNo, modification.FId);
                    if (field == null || field.FieldType != FieldType.DefCat)
                        continue;
                    // For a multilingual field, the check uses the language field derived from the
                    // core FId in place of the field itself.
                    Field valueField = field.IsMultiLang ? DefUtils.LangField(defDb.TableNo, field.CoreFId) : field;
                    object fieldValue = modification.Value;
                    LHLangs coreLang = LHLang.LangFromNo("");
                    // Looks for a non-null modification of the language variant at the core FId
                    // plus the language offset, in the same modification set.
                    FieldValueWithBeforeValue fievald = mods.Values.FirstOrDefault(fvbv => fvbv.FId == valueField.CoreFId + LangHelper.GetLangOffset(coreLang) && fvbv.Value != null);
                    object langValue = fievald != null && fievald.Value != null ? fievald.Value : null;
                    // True when the enum value is non-empty and no Def catalog member has an equal
                    // Key; the next line tests the language value the same way.
                    bool fieldValueContainer = fieldValue != null && fieldValue.ToString() != string.Empty && valueField.DefCat.DefCatMembers.FirstOrDefault(dcm => Equals(dcm.Key, fieldValue)) == null;
                    bool langValueContainer = langValue != null && langValue.ToString() != string.Empty && valueField.DefCat.DefCatMembers.FirstOrDefault(dcm => Equals(dcm.Key, langValue)) == null;
                    // A message is raised when the enum value is null while a language value is
                    // set. It is also raised when the enum value is not a member of the Def
                    // catalog and the language value is either empty or not a member either.
                    if ((fieldValue == null && langValue != null && langValue.ToString() != string.Empty) ||
                        (fieldValueContainer && (langValueContainer || langValue == null || langValue.ToString() == string.Empty))) {
                        // The message shows the language value when there is one, and otherwise
                        // the enum value. For example, with enum value "X" not in the catalog and
                        // no language value, "X" is reported.
                        AddMessage(checkRecord, valueField.FId,
                            new FieldCheckMessage(true, FieldCheckMessage.DoesNotExistInDefCatalog, valueField, 
                                LangHelper.T("4994#Wert \"{0}\" nicht in Feldvorgaben (Def-Katalog) von \"{1}.{2}\" vorhanden", langValue ?? fieldValue, valueField.Table.Name, valueField.Name)));
                    }
                }
                // Uniqueness is checked when there is no change, or when the change asks for it.
                if (change == null || change.CheckUniqueFields) {
                    // Duplicates are searched within the record's mandant; for Trans tables the
                    // restriction is dropped, so the search covers all mandants.
                    RestrictionSet mandantRestricts = new RestrictionSet { new MandatorRestrictionOption(checkRecord.GetMandantId(this, session)) };
                    if (defDb is DefDbTrans)
                        mandantRestricts = null;
                    // UTrans tables get no uniqueness check.
                    if (!(defDb is DefDbUTrans)) {
                        // Checks each modified unique field against its new value; a multilingual
                        // field is checked only for the language matching the thread's two-letter
                        // ISO name.
                        foreach (FieldValueWithBeforeValue mod in mods.Values) {
                            Field uniqueField = defDb.IFieldsFId(mod.FId) as Field;
                            if (uniqueField == null || !uniqueField.IsUnique)
                                continue;
                            if (uniqueField.IsMultiLang) {
                                string uniqueFieldLang = LangHelper.GetLangFromFId(uniqueField.FId, uniqueField.CoreFId);
                                if (SecurityToken.FromThread().TwoLetterIsoName != uniqueFieldLang)
                                    continue;
                            }
                            SetDuplicateValueMessage(session, mod.Value, uniqueField, defDb.TableNo, checkRecord, mandantRestricts);
                        }
                        // Checks every unique field of the table, modified or not, and passes null
                        // in place of a value; here multilingual fields are matched against the
                        // thread's Locale.
                        foreach (Field uniqueField in defDb.Fields.Where(ufld => ufld.IsUnique == true)) {
                            if (uniqueField.IsMultiLang) {
                                string uniqueFieldLang = LangHelper.GetLangFromFId(uniqueField.FId, uniqueField.CoreFId);
                                if (SecurityToken.FromThread().Locale != uniqueFieldLang)
                                    continue;
                            }
                            SetDuplicateValueMessage(session, null, uniqueField, defDb.TableNo, checkRecord, mandantRestricts);
                        }
                    }
                }
                // User names in the person-access table must match LoginRegEx when they are
                // modified.
                if (checkRecord.Key.DefDbTableNo == NamedTables.TransPersaccess && mods.ContainsKey((int)FKenns.UserName)) {
                    Field field = checkRecord.Key.DefDb().FieldsFId(FKenns.UserName);
                    // The value comes from the pending modification when there is one, with null
                    // treated as empty, and is otherwise read from the record.
                    string value = TryGetValue(checkRecord, FKenns.UserName, out FieldValueWithBeforeValue fieldValue)
                        ? (fieldValue.Value == null ? string.Empty : fieldValue.Value.ToString())
                        : checkRecord.Value<string>(this, field, session);
                    if (!LoginRegEx.Match(value).Success)
                        AddMessage(checkRecord, (int)FKenns.UserName,
                            new FieldCheckMessage(true, FieldCheckMessage.InvalidCharInUserName, field, $"{LangHelper.T("4004#Der Benutzername enthält ungültige Zeichen")}{field.Name} ({defDb.Name})"));
                }
                // A modified DMS document file name is rejected if it contains any character that
                // Path.GetInvalidPathChars returns.
                if (checkRecord.Key.DefDbTableNo == NamedTables.ObjDms && mods.ContainsKey((int)FKenns.DmsDokumentDateiname)) //Kann für andere Zieltypen erweitert werden
                {
                    Field field = checkRecord.Key.DefDb().FieldsFId(FKenns.DmsDokumentDateiname);
                    string value = TryGetValue(checkRecord, FKenns.DmsDokumentDateiname, out FieldValueWithBeforeValue fieldValue)
                        ? (fieldValue.Value == null ? string.Empty : fieldValue.Value.ToString())
                        : checkRecord.Value<string>(this, field, session);
                    // The invalid characters are escaped and wrapped in a character class, so the
                    // pattern matches any single one of them.
                    Regex regexForInvalidFileChars = new Regex("[" + Regex.Escape(new string(System.IO.Path.GetInvalidPathChars())) + "]");
                    if (regexForInvalidFileChars.IsMatch(value))
                        AddMessage(checkRecord, (int)FKenns.DmsDokumentDateiname, new FieldCheckMessage(true, 10011, field, $"{LangHelper.T("7574#Der Dateiname enthält ungültige Zeichen.")}"));
                }
            }
        }
    }
}
