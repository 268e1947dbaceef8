/*
 * Wraps one record and the change range that holds its pending edits, messages and save errors.
 * Reads go through the record with the change range. SetValue runs a chain: rule check, recording
 * the change, recomputing hidden and disabled field states, then RefreshEvent. Save persists the
 * range and, on success, drops it. The ChangeRange getter creates a new range whenever none exists
 * or the old one is dead, so later edits start fresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Vfm.Common.StateTables;
using CyroTix.Mobile.Scripting;
using CyroTix.MultiLang;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
    [DebuggerDisplay("TableNo: {TableNo}")]
    public abstract class CardModelAdapter : ICardModel
    {
        /// <summary>
        /// Raised with the changed field id after an edit or a type error, and with 0 from
        /// UiRefresh.
        /// </summary>
        public ModelUpdateDelegate RefreshEvent;

        protected readonly IRecord _record;
        protected ChangeRangeAdapter _changeRange;

        /// <summary>
        /// Created lazily by FieldStates and replaced with an empty instance on every SetValue that
        /// gets past the rule check.
        /// </summary>
        private CardFieldStates _fieldStates;

        public abstract int ObjCatTableNo { get; }

        public abstract int? TransTableNo { get; }

        public abstract bool IsEnabledAddButton { get; }

        public abstract string CardName { get; }

        public abstract string PagingInformation { get; }

        /// <summary>
        /// changeRange may be null; the ChangeRange getter then creates one on first use.
        /// </summary>
        protected CardModelAdapter(ChangeRangeAdapter changeRange, IRecord record, int position)
        {
            _changeRange = changeRange;
            _record = record;
            Position = position;
        }

        public virtual int Position { get; set; }

        public int TableNo => InnerRecord.Key.DefDbTableNo;

        public StateTableKey Key => InnerRecord.Key;

        /// <summary>
        /// Turns save errors that carry a field id into error messages on that field with message
        /// id -1. Errors whose field is not defined on the record's table are skipped.
        /// </summary>
        public void TransferSaveFieldErrorsToMessages()
        {
            foreach (var ex in ChangeRange.SaveErrors)
            {
                if (ex.FId != null)
                {
                    var fId = ex.FId ?? 0;
                    var defField = InnerRecord.Key.DefDb().FieldsFId(fId);
                    if (defField == null)
                    {
                        continue;
                    }
                    ChangeRange.AddMessage(InnerRecord, fId, new FieldCheckMessage(true, -1, defField, ex.ErrorString));
                }
            }
        }

        /// <summary>
        /// Messages are stored per record under a GlobalKey built from the record key. When none
        /// exist, a fresh empty dictionary is returned that is not stored, so adding to it changes
        /// nothing.
        /// </summary>
        public Dictionary<int, FieldCheckMessage> Messages()
        {
            if (ChangeRange.Messages().TryGetValue(new GlobalKey(InnerRecord.Key), out var messages))
            {
                return messages;
            }
            return new Dictionary<int, FieldCheckMessage>();
        }

        public void AddMandatoryFieldNotFilledMessage(Field field)
        {
            var errorMessage = LangHelper.T("8717#Dieses Feld ist obligatorisch");
            // Message id 10005 marks this message, and RemoveMandatoryFieldNotFilledMessage
            // removes only messages with that id, so other errors on the field remain.
            ChangeRange.AddMessage(InnerRecord, field.FId, new FieldCheckMessage(true, 10005, field, errorMessage));
        }

        public void RemoveMandatoryFieldNotFilledMessage(Field field)
        {
            // Needs ChangeRange to be a MobileClientChangeRange, since RemoveMessage is called
            // through that type.
            if (Messages().TryGetValue(field.FId, out var fieldCheckMessage) && fieldCheckMessage.MessageId == 10005)
            {
                (ChangeRange as MobileClientChangeRange).RemoveMessage(InnerRecord, field.FId);
            }
        }

        public virtual bool HasChanges
        {
            get
            {
                // Reads the field instead of the ChangeRange property, so asking about changes
                // never creates a new range.
                if (_changeRange == null)
                {
                    return false;
                }
                return ChangeRange.IsCardChanged(InnerRecord);
            }
        }

        /// <summary>
        /// Looks at messages of every record in the change range, not only this record's.
        /// </summary>
        public bool HasErrors => ChangeRange.Messages().Any(x => x.Value.Any(y => y.Value.IsError));
        public bool HasSaveErrors => ChangeRange.SaveErrors.Any();
        public IRecord ModelRecord => InnerRecord;
        internal virtual IRecord InnerRecord => _record;

        /// <summary>
        /// Like HasChanges, checks the field directly and gives false when there is no range.
        /// </summary>
        public virtual bool IsNew => _changeRange != null && _changeRange.IsRecordCreated(InnerRecord);

        public bool IsModified { get; set; }

        public CardFieldStates FieldStates { get { _fieldStates = _fieldStates ?? new CardFieldStates(); return _fieldStates; } }

        public ChangeRangeAdapter ChangeRange
        {
            get
            {
                // After DiscardChanges or Dispose the field is null, so the next access starts an
                // empty MobileClientChangeRange.
                if (_changeRange == null || _changeRange.IsDead)
                {
                    _changeRange = new MobileClientChangeRange();
                }

                return _changeRange;
            }
        }

        /// <summary>
        /// Guid.Empty when no range exists yet; no range is created here.
        /// </summary>
        public Guid ChangeRangeId => _changeRange?.InstanceId ?? Guid.Empty;

        public virtual T Value<T>(Field field) where T : class
        {
            // Passes the field as it is, which may be null when no range has been created yet.
            return InnerRecord.Value<T>(_changeRange, field);
        }

        public virtual T? ValueType<T>(Field field, IRecord record = null) where T : struct
        {
            record = record ?? InnerRecord;
            return record.ValueType<T>(_changeRange, field, null);
        }

        public virtual T? ValueType<T>(int field, IRecord record = null) where T : struct
        {
            record = record ?? InnerRecord;
            // Resolves the field number against the definition of the given record's table.
            return record.ValueType<T>(_changeRange, DefUtils.Field(record.Key.DefDbTableNo, field), null);
        }

        public T Value<T>(FKenns fId) where T : class
        {
            var defField = DefUtils.Field(InnerRecord.Key.DefDbTableNo, (int) fId);
            return InnerRecord.Value<T>(_changeRange, defField);
        }

        public virtual bool SetValue(Field field, object value)
        {
            try
            {
                //If changed Value is the same, dont start ChangeRecord
                if (Equals(InnerRecord.Value<object>(ChangeRange, field), value))
                {
                    return false;
                }

                // A veto from the field-changing rules returns false before anything is recorded.
                if (!MobileRules.FieldChanging(InnerRecord, ObjCatTableNo, TransTableNo, field, value).Result)
                {
                    return false;
                }

                var valuePair = new FieldValue(field, value);

                // Records the new value as a FieldValue in the change range; its result becomes
                // IsModified.
                IsModified = ChangeRange.CheckAndSetIsCardChanged(null, InnerRecord, true,
                    null, new[] {InnerRecord}, true, true, true, valuePair);

                var key = new GlobalKey(InnerRecord.Key);

                // Field states are rebuilt from empty so that the changed-field rules below fill
                // the hidden and disabled sets afresh.
                _fieldStates = new CardFieldStates();

                if (IsModified)
                {
                    MobileRules.FieldChanged(InnerRecord, ObjCatTableNo, TransTableNo, field, value,
                        FieldStates.HiddenFields, FieldStates.DisabledFields, ChangeRange);
                    // Recomputes field states only for the field that was just changed.
                    MobileRules.FieldStates(InnerRecord, ObjCatTableNo, TransTableNo, FieldStates.HiddenFields, FieldStates.DisabledFields, ChangeRange, new List<int>{field.FId});
                    RefreshEvent?.Invoke(this, field.FId);
                }
                return IsModified;
            }
            catch (LockingException)
            {
                // Locking errors reach the caller, unlike other exceptions, which are logged and
                // return false.
                throw;
            }
            catch (TypeComplianceException exc)
            {
                // A value of the wrong type becomes error message 10011 on the field, and the
                // refresh lets the UI show it.
                ChangeRange.AddMessage(InnerRecord, field.FId, new FieldCheckMessage(true, 10011, field, exc.Message));
                RefreshEvent?.Invoke(this, field.FId);
                return false;
            }
            catch (Exception exc)
            {
                LogWrapper.LogException(exc, $"unable to change field (FId: {field.FId}) value: {value}, Method: {nameof(SetValue)}");
                return false;
            }
        }

        /// <summary>
        /// The range is cleared and disposed only when it has changes, but the reference and
        /// IsModified are reset either way.
        /// </summary>
        public void DiscardChanges()
        {
            if (HasChanges)
            {
                _changeRange?.ClearAndDispose();
            }
            _changeRange = null;
            IsModified = false;
        }

        public virtual bool Save()
        {
            try
            {
                if (InnerRecord == null)
                {
                    return false;
                }
                // A null save result counts as failure. On success DiscardChanges drops the range
                // so the next edit starts a new one.
                var result = ChangeRange.Save()?.Result == ApiCallResult.Success;
                if (result)
                {
                    DiscardChanges();
                }
                return result;
            }
            catch (Exception exc)
            {
                // Errors are logged here and then rethrown to the caller.
                LogWrapper.LogException(exc, $"unable to save changes, Method: {nameof(Save)}");
                throw;
            }
        }

        public void Delete()
        {
            try
            {
                // Only StateTableReader records are queued for deletion; any other record type
                // does nothing.
                if (InnerRecord is StateTableReader record)
                {
                    ChangeRange.Delete(null, null, false, record);
                }
            }
            catch (Exception exc)
            {
                LogWrapper.LogException(exc, $"unable to cache for delete, Method: {nameof(Delete)}");
                throw;
            }
        }

        public virtual void Dispose()
        {
            // With no range there is nothing to release; otherwise the range is disposed only if
            // it has changes, and the reference is cleared either way.
            if (_changeRange == null)
            {
                return;
            }
            if (_changeRange.HasChanges)
            {
                _changeRange.Dispose();
            }
            _changeRange = null;
        }

        public void SetCardContentChanged()
        {
            // Goes through the getter, which creates a range first if there is none.
            ChangeRange?.SetIsCardChanged(ModelRecord, true);
        }

        public void UiRefresh()
        {
            // Passes 0 rather than a field id.
            RefreshEvent?.Invoke(this, 0);
        }
    }
}
