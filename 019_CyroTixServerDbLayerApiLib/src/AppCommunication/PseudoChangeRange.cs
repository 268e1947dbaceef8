/*
 * Validates records against their table definitions and keeps the resulting per-field messages,
 * without tracking any record changes. Check walks every field of a record's definition, running
 * mandatory, type, length, numeric-range and catalog checks, and each failure goes through
 * AddMessage into one shared map keyed by record and field ID. The GetHasError, GetHasWarning,
 * RecordMessages and FieldMessages queries read that same map, so they reflect only the most
 * recent Check plus anything merged in by SyncNewMessages. The change-tracking members return
 * fixed answers: false, an empty list or null.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Extensions;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;
using System;
using System.Collections.Generic;
using System.Linq;
using sy = System;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication {
  public class PseudoChangeRange:IChangeRange {
    # region fields
    /// <summary>
    /// Record key to (field ID to message); it holds at most one message per field, and it is
    /// created lazily by Messages().
    /// </summary>
    private Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> _messages;
    private List<SysError> _saveErrors;
    # endregion

    # region properties
    /// <summary>
    /// Each instance gets its own new Guid when it is constructed.
    /// </summary>
    public sy.Guid InstanceId { get; set; } = sy.Guid.NewGuid();

    /// <summary>
    /// A new empty list is built on every read, so nothing added to it is kept.
    /// </summary>
    public IEnumerable<StateTableReader> Records { get {
      return new List<StateTableReader>();
    } }

    public List<SysError> SaveErrors { get => _saveErrors??(_saveErrors=new List<SysError>()); set => _saveErrors=value; }

    public bool IsInCommitting { get; set; }
    public bool IsInSaveContext { get; set; }

    public bool UtransListChanged { get; set; }
    # endregion

    # region methods
    # region checking methods
    /// <summary>
    /// Returns true on every path; callers learn the outcome by querying the message methods
    /// afterwards.
    /// </summary>
    public bool Check(IApiSession session, IRecord record, bool checkUniqueFields, RestrictionSet restrictionOptions, bool commitChangesIfError=true, bool forceCheckRecord=false, params FieldValue[] values) {
      if (record==null)
        return true;
      var reader=record as StateTableTemplate;
      // Clearing here drops the messages of all records, not only this one, so a Check on record B
      // erases the earlier results for record A.
      Messages().Clear();
      var defDb=record.Key.DefDb();
      foreach (var field in defDb.Fields) {
        // The mandatory check skips the primary key field and reads the value through the record
        // itself.
        var firstOrReNullRecValue=record.Value<object>(null, field, session);
        if (field.IsMandatory&&field.FId!=(int)FKenns.PrimaryKey&&!field.IsFilled(firstOrReNullRecValue))
          AddMessage(record, field.FId, new FieldCheckMessage(true, FieldCheckMessage.MandatoryFieldNotFilled, field, LangHelper.T("1820#Pflichtfeld nicht gefüllt: ")+field.Name+" ("+record.Key.DefDb().Name+")"));
      }
      var noneExistingCatalogFids=new List<NonExistingCatalogFId>();
      foreach (var fieldToCheck in record.Key.DefDb().Fields) {
        // For a StateTableTemplate the value comes from ModifiedFields, and an unmodified field
        // gets a FieldValue holding null; for any other record the current record value is used.
        var modifiedField=reader!=null?reader.ModifiedFields.FirstOrDefault(mf=>mf.FId==fieldToCheck.FId)??new FieldValue(record.Key.DefDbTableNo, fieldToCheck.FId, null):new FieldValue(record.Key.DefDbTableNo, fieldToCheck.FId, record.Value<object>(null, fieldToCheck, session));
        var fieldDef = DefUtils.Field(modifiedField.DefDbTableNo, modifiedField.FId);
        if (fieldDef==null)
          continue;

        // Werteangaben auf Fehler prüfen:
        if (fieldDef.IsFilled(modifiedField.Value))
          CheckUserEntry(record, modifiedField.FId, modifiedField.Value);
        // Every check below runs only when the field has a value, so an empty field gets no
        // length, range or catalog message.
        if (fieldDef.IsFilled(modifiedField.Value)) {
          // Length is measured on the DB-formatted string. For example, Length 5 and a formatted
          // value "abcdef" gives 6 > 5, so FieldContentTooLong is reported.
          var strValueForChecking=fieldDef.FormatLhToDb(modifiedField.Value).ToString();
          if (fieldDef.HasLength()) {
            if (fieldDef.Length.HasValue) {
              if (strValueForChecking.Length>fieldDef.Length.Value)
                AddMessage(record, fieldDef.FId, new FieldCheckMessage(true, FieldCheckMessage.FieldContentTooLong, fieldDef, LangHelper.T("5056#Feldinhalt \"{0}\" von Feld \"{1}.{2}\" ({3}.{4}) zu lang. Erlaubt sind {5} Zeichen.", strValueForChecking, fieldDef.Table.Name.ToString(), fieldDef.Name.ToString(), fieldDef.Table.TableNo, fieldDef.FId, fieldDef.Length.Value)));
            }
          }
          if (fieldDef.HasMinMax()) {
            // The range check runs only when the value's ToString parses as a decimal; a value
            // that does not parse gets no range message.
            if (decimal.TryParse(modifiedField.Value.ToString(), out decimal numericValue)) {
              // With Minimum 1, the value "0" parses to 0 < 1 and produces FieldContentTooShort;
              // the too-large case below reuses the FieldContentTooLong code.
              if (fieldDef.Minimum.HasValue&&numericValue<fieldDef.Minimum.GetValueOrDefault()&&fieldDef.Minimum.HasValue)
                AddMessage(record, fieldDef.FId, new FieldCheckMessage(true, FieldCheckMessage.FieldContentTooShort, fieldDef, LangHelper.T("5057#Feldinhalt \\\"{0}\\\" von Feld \"{1}.{2}\" ({3}.{4}) zu klein. Er muß mindestens ({5}) betragen.", numericValue, fieldDef.Table.Name.ToString(), fieldDef.Name.ToString(), fieldDef.Table.TableNo, fieldDef.FId, fieldDef.Minimum.Value)));
              if (fieldDef.Maximum.HasValue&&numericValue>fieldDef.Maximum.GetValueOrDefault()&&fieldDef.Maximum.HasValue)
                AddMessage(record, fieldDef.FId, new FieldCheckMessage(true, FieldCheckMessage.FieldContentTooLong, fieldDef, LangHelper.T("5058#Feldinhalt \"{0}\" von Feld \"{1}.{2}\" ({3}.{4}) zu groß. Er darf höchstens ({5}) betragen.", numericValue, fieldDef.Table.Name.ToString(), fieldDef.Name.ToString(), fieldDef.Table.TableNo, fieldDef.FId, fieldDef.Maximum.Value)));
            }
          }
          if (modifiedField.FId<=2_000_000) { // Feld-ID, die höchstens 2 Mio. ist,..
            var nonLangFieldDef=DefUtils.Field(defDb.TableNo, modifiedField.FId);
            if (nonLangFieldDef!=null) { // ...mit zugehöriger Feld-Def in verwaltungs-DB
              var mf=modifiedField; // ..prüfen ob alle Werte in Werteliste
              var coreLang = LHLang.LangFromNo("");
              // For a multi-language field the check switches to the language field definition
              // found through CoreFId, so the message is filed under that definition's FId.
              if (nonLangFieldDef.IsMultiLang)
                nonLangFieldDef=DefUtils.LangField(defDb.TableNo, nonLangFieldDef.CoreFId);

              // The value is valid only if it equals the string of some DefCatMember value
              // formatted in coreLang; when no member matches, an error is added.
              if (nonLangFieldDef.FieldType==FieldType.Catalog &&nonLangFieldDef.IsFilled(modifiedField.Value)&& nonLangFieldDef.DefCat.DefCatMembers.FirstOrDefault(defcat => defcat.Value.ToString(coreLang, false) == mf.Value.ToString())==null) {
                AddMessage(record, nonLangFieldDef.FId, new FieldCheckMessage(true, FieldCheckMessage.DoesNotExistInDefCatalog, nonLangFieldDef, LangHelper.T("4994#Wert \"{0}\" nicht in Feldvorgaben (Def-Katalog) von \"{1}.{2}\" vorhanden", mf.Value, nonLangFieldDef.Table.Name, nonLangFieldDef.Name)));
              }
            }
          }
        }
      }
      // With no entries collected, Check returns without calling the filter API.
      if (noneExistingCatalogFids.Count==0)
        return true;
      // Every entry the filter API returns becomes a MandatoryCatalogEntryDoesNotExist error,
      // built from that entry's FId and Value.
      var checkResult=CallableFactory.Call<IFilterApi>().RetrieveNoneExistingCatalogFids(noneExistingCatalogFids.ToArray(), null, restrictionOptions);
      if (checkResult!=null) {
        // Überprüfungsreturn hat Fehler gefunden:
        for (int j=0; j<checkResult.Length; j++) {
          var field=DefUtils.Field(defDb.TableNo, checkResult[j].FId);
          AddMessage(record, field.FId, new FieldCheckMessage(true, FieldCheckMessage.MandatoryCatalogEntryDoesNotExist, field, LangHelper.T("1821#Pflichtkatalogeintrag nicht im Katalog vorhanden")+"("+field.Table.Name+"."+field.Name+": \""+checkResult[j].Value+"\" / "+field.Catalog.Name+" ("+field.Table.TableNo+"."+field.FId+"/"+field.Catalog.TableNo+"))"));
        }
      }
      return true;
    }
    /// <summary>
    /// The records and isCardChangedFlag arguments are ignored, and the call is passed straight on
    /// to Check.
    /// </summary>
    public bool CheckAndSetIsCardChanged(IApiSession session, IRecord record, bool checkUniqueFields, RestrictionSet restrictionOptions, IEnumerable<IRecord> records, bool isCardChangedFlag, bool commitChangesIfError=true, bool forceCheckRecord=false, params FieldValue[] values) {
      return Check(session, record, checkUniqueFields, restrictionOptions, commitChangesIfError, forceCheckRecord, values);
    }
    # endregion
    /// <summary>
    /// Turns a type-compliance failure into a WrongUserEntry message instead of throwing it.
    /// </summary>
    private void CheckUserEntry(IRecord record, int fId, object value) {
      var fieldDef=DefUtils.Field(record.Key.DefDbTableNo, fId);
      if (fieldDef==null)
        return;
      try {
#pragma warning disable RCS1245 // Use Equals() for value type.
        // IsValueCompliant takes value by ref, so the error text below shows the value as it is
        // after that call.
        if (!fieldDef.IsValueCompliant(ref value))
          throw new TypeComplianceException(fieldDef, value);
#pragma warning restore RCS1245 // Use Equals() for value type.
      } catch (sy::Exception ex) {
        var errorMessage=LangHelper.T("6574#Feld von Typ {0} ist nicht kompatibel mit dem Wert {1}", fieldDef.FieldType, value);
        AddMessage(record, fieldDef.FId, new FieldCheckMessage(true, FieldCheckMessage.WrongUserEntry, fieldDef, errorMessage, ex.Message));
      }
    }

    /// <summary>
    /// The change-state queries here and below always report false.
    /// </summary>
    public bool IsRecordCreated(IRecord record) {
      return false;
    }

    public bool WasRecordCreated(IRecord record, IApiSession session) {
      return false;
    }

    public bool IsRecordDeleted(IRecord record, IApiSession session=null) {
      return false;
    }


    public bool IsCardChanged(IRecord record) {
      return false;
    }
    # region helpers
    public object GetDbOldValue(StateTableReader record, IField field, IApiSession session) {
      return record.DbValue<object>(null, field, session);
    }

    # region work with message collection
    public bool GetHasError() {
      // True if any message stored for any record is an error.
      return Messages().Any(recMsgs=>recMsgs.Value.Values.Any(msg=>msg.IsError));
    }

    public bool GetHasError(IRecord record, IApiSession session, RestrictionSet restrictionOptions=null) {
      // A null record widens the query to all records.
      if (record==null)
        return Messages().Any(recMsgs=>recMsgs.Value.Values.Any(msg=>msg.IsError));
      var recordGlobalKey=new GlobalKey(record.Key);
      return Messages().Any(recmsgs => recmsgs.Key==recordGlobalKey&&recmsgs.Value.Any(fldmsg => fldmsg.Value.IsError));
    }

    public bool GetHasError(IRecord record, IField dbField, IApiSession session, RestrictionSet restrictionOptions=null) {
      // Here a null record gives false instead of a search across all records.
      if (record==null)
        return false;
      var recordGlobalKey=new GlobalKey(record.Key);
      return Messages().Any(msg => msg.Key==recordGlobalKey&&msg.Value.Any(fldmsg => fldmsg.Key==dbField.FId&&fldmsg.Value.IsError));
    }

    /// <summary>
    /// A warning is any stored message for this record and field whose IsError is false.
    /// </summary>
    public bool GetHasWarning(IRecord record, IField dbField, IApiSession session, RestrictionSet restrictionOptions=null) {
      var recordGlobalKey=new GlobalKey(record.Key);
      return Messages().Any(msg => msg.Key==recordGlobalKey&&msg.Value.Any(fldmsg => fldmsg.Key==dbField.FId&&!fldmsg.Value.IsError));
    }
    # endregion

    /// <summary>
    /// Created on first use, so it never returns null.
    /// </summary>
    public Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> Messages() => _messages??(_messages=new Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>>());

    /// <summary>
    /// When the record has no messages, a new empty dictionary is returned without being stored, so
    /// adding to it does not register any messages.
    /// </summary>
    public Dictionary<int, FieldCheckMessage> RecordMessages(StateTableKey recordKey, IApiSession session=null, RestrictionSet restrictionOptions=null) {
      if (!Messages().TryGetValue(new GlobalKey(recordKey), out var recordDictionary))
        return new Dictionary<int, FieldCheckMessage>();
      return recordDictionary;
    }

    public FieldCheckMessage FieldMessages(StateTableKey recordKey, int fId, IApiSession session=null, RestrictionSet restrictionOptions=null) {
      var messages=RecordMessages(recordKey, session, restrictionOptions);
      // Returns null both when the record has no messages and when this field has none.
      if (!messages.Any())
        return null;
      if (!messages.TryGetValue(fId, out var fieldMessage))
        return null;
      return fieldMessage;
    }

    /// <summary>
    /// Writes by key, so a second message for the same field replaces the first. For example, a
    /// mandatory message followed by a length message leaves only the length message. Always
    /// returns null.
    /// </summary>
    public ChangeContainer AddMessage(IRecord record, int fId, FieldCheckMessage message) {
      if (!Messages().TryGetValue(new GlobalKey(record.Key), out var recordDictionary)) {
        recordDictionary=new Dictionary<int, FieldCheckMessage>();
        Messages().Add(new GlobalKey(record.Key), recordDictionary);
      }
      recordDictionary[fId]=message;
      return null;
    }

    /// <summary>
    /// Returns the raw field, which stays null until Messages() or AddMessage has run.
    /// </summary>
    public Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> GetMessagesInternal() {
      return _messages;
    }

    /// <summary>
    /// Merges new messages into the existing ones without clearing anything first, and keeps what
    /// is already stored for other records and fields.
    /// </summary>
    public void SyncNewMessages(IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages) {
      // neue Messages aber übernehmen
      foreach (var newMessage in newMessages) {
        if (!Messages().TryGetValue(newMessage.Key, out var recordDictionary)) {
          recordDictionary=new Dictionary<int, FieldCheckMessage>();
          Messages().Add(newMessage.Key, recordDictionary);
        }
        // The field slot is taken from the message's own FId, not from the incoming dictionary
        // key, and an existing message in that slot is overwritten.
        foreach (var fieldMessage in newMessage.Value)
          recordDictionary[fieldMessage.Value.FId]=fieldMessage.Value;
      }
    }
    # endregion

    #endregion
  }
}
