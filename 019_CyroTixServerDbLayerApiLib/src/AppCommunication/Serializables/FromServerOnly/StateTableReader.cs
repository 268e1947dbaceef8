/*
 * Reads and updates one database record held in a StateTableData object, identified by a
 * StateTableKey, with a change range able to overlay pending values. Value reads check for drawn
 * fields and fill them in first, then return the change range's pending value if it has one, and
 * otherwise the stored data. The UpdateDbValues overloads write stored values under a lock on the
 * data object and then clear the drawn-fields flag so the next read rebuilds them. Copy creates a
 * new record of the same definition in a change range and fills it from this record's current
 * values. Equality, hashing and ordering all depend only on Key.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using CyroTix.Framework;
using CyroTix.MultiLang;
using ZalroNor.Context;

using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;

using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;

using CyroTix.Server.Network.Lib.Callable;

using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data;


namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
    /// <summary>
    /// Basic States of a IRecords
    /// </summary>
    [DebuggerDisplay("[StateTableReader(Key={Key})]")]
    public abstract class StateTableReader : IComparable<StateTableReader>, IRecord, IComparable<StateTableKey>, IDebugValue, ISerializable, ISyncWithWebClient
    {
        /// <summary>
        /// Holds the record's field values, its key, and its drawn-fields and web-client sync
        /// flags. DbValue, CopyData and the UpdateDbValues overloads lock on this object while they
        /// read or write it.
        /// </summary>
        protected readonly StateTableData _data;
        
        /// <summary>
        /// Returns whether this Record is known to every Client
        /// </summary>
        public abstract bool IsGlobal(ChangeRangeAdapter changeRange, IApiSession session);


        /// <summary>
        /// Copy uses this value to choose how to create the new record: Object and Catalog records
        /// are created without a parent, and Trans and UTrans records with this record's parent.
        /// </summary>
        public abstract StateTableType Type { get; }
        /// <summary>
        /// Deserialization constructor. The "Key" entry must be read first because it selects the
        /// data object that StateTableManager returns for that key, with funcCreator passed along
        /// to it. Deserialize then loads the remaining entries of info into that object.
        /// </summary>
        protected StateTableReader(SerializationInfo info, StreamingContext context, Func<StateTableKey, StateTableData> funcCreator)
        {
            StateTableKey key = (StateTableKey)info.GetValue("Key", typeof(StateTableKey));
            this._data = StateTableManager.Instance(null).Get(key, funcCreator, null);
            
            this._data.Deserialize(info);
        }
        /// <summary>
        /// A null data object is rejected here, so every other member may use _data without a null
        /// check.
        /// </summary>
        protected StateTableReader(StateTableData data)
        {
            Guard.NotNull("data may never be null", data);
            this._data = data;
        }
        /// <summary>
        /// The chained constructor has already stored dataObj. The check then runs on readerKey,
        /// not on the data's own key, and throws unless readerKey's definition is a catalog
        /// (DefDbObjCat).
        /// </summary>
        protected StateTableReader(StateTableData dataObj, StateTableKey readerKey)
            : this(dataObj)
        {
            if (readerKey.DefDb() is DefDbObjCat == false)
            {
                throw new InvalidOperationException("Key.DefDb shouldbe of type DefDbObjCat");
            }
        }
        public StateTableData Inner { get { return _data; } }
        /// <summary>
        /// Returns at once when fId has no drawn-field definition or the drawn fields are already
        /// valid. Otherwise it asks IChangeRangeApi to build them, passing the change range's
        /// instance id (null without a change range). The returned change range is applied only
        /// when the caller's range is a ClientChangeRange. Setting the flag afterwards means later
        /// reads skip the call until ResetPropertyCache clears it.
        /// </summary>
        protected void CheckDrawnFields(ChangeRangeAdapter changeRange, int fId, IApiSession session)
        {
            if (Key.DefDb().DrawnFieldsFId(fId) == null ||
                _data.DrawnFieldsValid) return;

            var info = CallableFactory.Call<IChangeRangeApi>().BuildDrawnFields(changeRange?.InstanceId, Key, session);
            (changeRange as ClientChangeRange)?.Replace(info.ChangeRange, session);
            this._data.DrawnFieldsValid = true;
        }
        /// <summary>
        /// Clears the drawn-fields flag so the next Value or ValueBefore on a drawn field rebuilds
        /// it. Every UpdateDbValues overload ends by calling this.
        /// </summary>
        internal virtual void ResetPropertyCache()
        {
            this._data.DrawnFieldsValid = false;
        }
        /// <summary>
        /// Returns an integer that indicates whether the current StateTableReader precedes, follows, or occurs in the same position in the sort order as the other StateTableReader
        /// </summary>
        /// <param name="other">The object to compare to</param>
        public int CompareTo(StateTableKey other)
        {
            return this.Key.CompareTo(other);
        }
        /// <summary>
        /// Returns an integer that indicates whether the current StateTableReader precedes, follows, or occurs in the same position in the sort order as the other StateTableReader
        /// </summary>
        /// <param name="other">The object to compare to</param>
        public int CompareTo(StateTableReader other)
        {
            if (other == null)
            {
                // A reader sorts before null.
                return -1;
            }
            return this.Key.CompareTo(other.Key);
        }
        public override string ToString()
        {
            // Placeholder 2 is Type and 1 is UniqueId, so the text reads Table, Type, UniqueId,
            // for example "[Reader(Table=12, Type=Object UniqueId=…)]".
            return string.Format("[Reader(Table={0}, Type={2} UniqueId={1})]", this.Key.DefDbTableNo, this.Key.UniqueId, this.Type);
        }
        /// <summary>
        /// Access hooks that do nothing in this class. DbValue and DbValueBefore call
        /// CheckTableAccess(1) before reading.
        /// </summary>
        protected virtual void CheckTableAccess(params int[] tableRight)
        {
        }
        protected virtual void CheckFieldAccess(int fieldRight, params int[] fieldId)
        {
        }
        /// <summary>
        /// Returns the <see cref="StateTableKey"/> of this StateTableReader
        /// </summary>
        public StateTableKey Key { get { return this._data.ReaderKey; } }

        /// <summary>
        /// A reader equals another reader, or a bare StateTableKey, when the keys are equal. The
        /// record's values are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            StateTableReader other = obj as StateTableReader;
            if ((object)other != null)
            {
                return this.Key.Equals(other.Key);
            }
            StateTableKey key = obj as StateTableKey;
            return key != null && this.Key.Equals(key);
        }
        public static bool operator == (StateTableReader str1, StateTableReader str2)
        {
            // The casts to object stop the null tests from calling this operator again. Non-null
            // operands go to Equals, so == compares keys.
            return (object)str1 == null ? (object)str2 == null : str1.Equals(str2);
        }
        public static bool operator != (StateTableReader str1, StateTableReader str2) { return !(str1 == str2); }

        public virtual bool IsMirrorTrans { get { return false; } }

        public int GetMandantId(ChangeRangeAdapter changeRange, IApiSession session)
        {
            // Returns 0 when the mandator field has no value.
            return this.ValueType<int>(changeRange, DefUtils.Field(this.Key.DefDbTableNo, FKenns.MandatorId), session) ?? 0;
        }
        public IRecord Copy(IApiSession session, LockPriority lockPriority, ChangeRangeAdapter changeRange = null, RestrictionSet restrictionOptions = null)
        {
            // Without a given change range, a new ClientChangeRange or ServerChangeRange is made,
            // depending on CallableFactory.IsClient. The copy and its values then live in that new
            // range.
            if (changeRange == null)
            {
                if (CallableFactory.IsClient)
                    changeRange = new ClientChangeRange(null, session, lockPriority);
                else
                    changeRange = new ServerChangeRange(null, session, lockPriority);
            }

            StateTableReader copy;
            switch (this.Type)
            {
                case StateTableType.Object:
                case StateTableType.Catalog:
                    copy = changeRange.Create(this.Key.DefDb(), session, restrictionOptions: restrictionOptions);
                    break;
                case StateTableType.Trans:
                    // Trans and UTrans copies get this record's parent, so the copy sits under the
                    // same parent as the original.
                    copy = changeRange.Create(this.Key.DefDb(), session, parent: ((StateTableTransReader)this).Parent(changeRange, session), restrictionOptions: restrictionOptions);
                    break;
                case StateTableType.UTrans:
                    copy = changeRange.Create(this.Key.DefDb(), session, parent: ((StateTableUTransReader)this).GetParent(changeRange, session), restrictionOptions: restrictionOptions);
                    break;
                default:
                    throw new InvalidOperationException($"{this.Type} is not a know statetabletype");
            }

            var values = new List<FieldValue>();
            // Skips null entries, virtual fields and the primary key field. Within the loop, the
            // record's own id is also skipped: UniqueId for Object and Catalog copies,
            // ParentUniqueId for Trans and UTrans copies.
            foreach (var f in this.Key.DefDb().Fields.Where(f => f != null && !f.IsVirtual && this.Key.DefDb().PkField.FId != f.FId))
            {
                if (copy.Type == StateTableType.Object || copy.Type == StateTableType.Catalog)
                {
                    if (f.FId == (int) FKenns.UniqueId)
                    {
                        // Do not copy ids.
                        continue;
                    }
                }
                else if (copy.Type == StateTableType.Trans || copy.Type == StateTableType.UTrans)
                {
                    if (f.FId == (int) FKenns.ParentUniqueId)
                    {
                        // Do not copy ids.
                        continue;
                    }
                }
                // Value reads through the change range, so a pending value is copied in place of
                // the stored one.
                values.Add(new FieldValue(f, this.Value<object>(changeRange, f, session)));
            }

            // The collected values reach the copy only through this Check call on the change
            // range.
            changeRange.Check(session, copy, true, restrictionOptions, values: values.ToArray());
            
            return copy;
        }

        /// <summary>
        /// Update the value of this object according to an instance of <see cref="TxTrans"/>.
        /// </summary>
        /// <param name="changeRange">TxBase.SChgRange, not null</param>
        public virtual void UpdateDbValues(ChangeRangeAdapter changeRange, IDictionary<int, object> values, bool updateOldDbValues, SortedSet<Guid> visited)
        {
            // The visited set holds the UniqueIds already handled in one update pass. A record
            // reached a second time through the same set returns without changes, which stops an
            // override that walks related records from looping.
            if (visited.Contains(this.Key.UniqueId))
                return;
            visited.Add(this.Key.UniqueId);
            lock (this._data)
            {
                // A null or empty dictionary changes no values, but the cache is still reset
                // below.
                if (values != null && values.Any())
                {
                    foreach (var f in this.Key.DefDb().Fields)
                    {
                        // Every field of the definition gets an entry, null if it had none. Fields
                        // then missing from values keep their old entry. Example: fields 1, 2 and
                        // 3, with data holding only 1 and values {2: "x"}, leave 1 unchanged, set
                        // 2 to "x" and set 3 to null.
                        if (!_data.ExistsFieldData(f.FId))
                        {
                            _data.SetFieldValue(f.FId, null);
                        }

                        if (!values.TryGetValue(f.FId, out var value))
                        {
                            // Ignore lacking fields.
                            continue;
                        }
                        _data.SetFieldValue(f.FId, value);
                    }
                }
                this.ResetPropertyCache();
            }

        }
        /// <summary>
        /// Update the value of this object according to an instance of <see cref="TxTrans"/>.
        /// </summary>
        /// <param name="changeRange">TxBase.SChgRange, not null</param>
        public void UpdateDbValues(ChangeRangeAdapter changeRange, IDictionary<int, object> values, bool updateOldDbValues)
        {
            // Each outside call starts with an empty visited set, so a record already updated in
            // an earlier call is updated again.
            this.UpdateDbValues(changeRange, values, updateOldDbValues, new SortedSet<Guid>());
        }
        /// <summary>
        /// Update the value of this object according to an instance of <see cref="TxTrans"/>.
        /// </summary>
        /// <param name="changeRange">TxBase.SChgRange, not null</param>
        public void UpdateDbValues(ChangeRangeAdapter changeRange, IDictionary<int, FieldValue> values, bool updateOldDbValues)
        {
            var imple = new Dictionary<int, object>();
            // A null FieldValue entry becomes a null value, which clears that field rather than
            // skipping it. For example, {5: null} sets field 5 to null.
            foreach (var value in values)
            {
                if (value.Value != null)
                {
                    imple[value.Key] = value.Value.Value;
                }
                else
                {
                    imple[value.Key] = null;
                }
            }

            this.UpdateDbValues(changeRange, imple, updateOldDbValues, new SortedSet<Guid>());
        }

        /// <summary>
        /// Changes no values and only invalidates the drawn fields, under the same lock the other
        /// overloads use.
        /// </summary>
        public virtual void UpdateDbValues()
        {
            lock (_data)
            {
                this.ResetPropertyCache();
            }
        }

        /// <param name="copyInternalFields">if set to <c>true</c> [copy internal fields].</param>
        public List<FieldValue> CopyData(bool copyInternalFields = true)
        {

            var data = new List<FieldValue>();
            lock (_data)
            {
                foreach (var field in Key.DefDb().Fields.Where(field => copyInternalFields || !field.IsInternal))
                {
                    var val = _data.GetFieldValue(field.FId);
                    data.Add(new FieldValue(field, val));
                }
            }
            return data;
        }

        /// <summary>
        /// The base version ignores changeRange and session and writes straight into the stored
        /// data.
        /// </summary>
        public virtual void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values)
        {
            this.SetValueImplicit(this, values);
        }


        /// <summary>
        /// Writes into the given reader's data without taking its lock. Null entries in values are
        /// skipped.
        /// </summary>
        protected void SetValueImplicit(StateTableReader reader, params FieldValue[] values)
        {
            foreach (FieldValue v in values.Where(vv => vv != null))
            {
                reader._data.SetFieldValue(v.FId, v.Value);
            }
        }

        /// <summary>
        /// If the TimeStamp field has a value, it is returned. Otherwise the local DateTime.Now is
        /// stored through SetValueImplicit, so later calls return the same stamp. When the table
        /// has no TimeStamp field, f is null, Value returns null, and a new Now is returned on each
        /// call without being stored.
        /// </summary>
        public DateTime GetTimeStamp(ChangeRangeAdapter changeRange, IApiSession session)
        {
            var f = DefUtils.Field(this.Key.DefDbTableNo, (int)FKenns.TimeStamp);
            DateTime? ts = this.ValueType<DateTime>(changeRange, f, session);
            if (ts.HasValue)
            {
                return ts.Value;
            }
            ts = DateTime.Now;
            if (f == null)
            {
                return ts.Value;
            }
            SetValueImplicit(changeRange, session, new FieldValue[] { new FieldValue(f, ts.Value) });
            return ts.Value;
        }

        /// <summary>
        /// Return a value of this object without using a ChangeRange.
        /// </summary>
        public virtual T DbValue<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
        {
            CheckTableAccess(1);
            lock (_data)
            {
                return this._data.GetFieldValue(field.FId) as T;
            }
        }


        public bool IsTemplate(ChangeRangeAdapter changeRange, IApiSession session = null)
        {
            var value = ValueType<bool>(changeRange, this.Key.DefDb().FieldsFId(FKenns.FlagTemplate), session);
            // A missing flag counts as not a template.
            return value != null && value.Value;
        }

        /// <summary>
        /// Database value of a value-type field without the change range's pending values, null when
        /// the field has no value.
        /// </summary>
        public T? DbValueType<T>(ChangeRangeAdapter changeRange, IField field, IApiSession session) where T : struct
        {
            return AsValueType<T>(this.DbValue<object>(changeRange, field, session));
        }

        public bool IsTemplateInDb(ChangeRangeAdapter changeRange, IApiSession session)
        {
            var value = this.DbValueType<bool>(changeRange, this.Key.DefDb().FieldsFId(FKenns.FlagTemplate), session);
            return value != null && value.Value;
        }

        /// <summary>
        /// Without a change range, this falls back to Value, which then reads only the stored data.
        /// With one, the change range supplies the old database value.
        /// </summary>
        public virtual T DbValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
        {
            CheckTableAccess(1);
            if (cr == null)
            {
                return this.Value<T>(cr, field, session);
            }
            return cr.GetDbOldValue(this, field, session) as T;
        }


        /// <summary>
        /// Returns the current value of this object.
        /// </summary>
        /// <param name="cr">can be null</param>
        /// <param name="field">can be null</param>
        public virtual T Value<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class
        {
            // A null field yields null before any other work. Drawn fields are ensured first, so a
            // pending value in cr wins over the stored one. Unlike DbValue, the cast on the
            // pending value throws InvalidCastException when its type does not match T.
            if (field == null)
            {
                return null;
            }
            this.CheckDrawnFields(cr, field.FId, session);

            FieldValueWithBeforeValue fv;
            if (cr != null
                && cr.TryGetValue(this, field, out fv))
            {
                return (T)fv.Value;
            }
            return this.DbValue<T>(cr, field, session);
        }



        /// <summary>
        /// Returns the current value of this object.
        /// </summary>
        public T Value<T>(ChangeRangeAdapter changeRange, int fId, IApiSession session = null) where T : class
        {
            var f = this.Key.DefDb().FieldsFId(fId);
            if (f == null)
            {
                // An fId unknown to the table definition throws here instead of returning null as
                // the IField overload does.
                throw new ArgumentException("unable to resolve fid: " + fId + " on table: " + this.Key.DefDbTableNo);
            }
            return this.Value<T>(changeRange, f, session);
        }
        /// <summary>
        /// Returns the current value of this object.
        /// </summary>
        public T Value<T>(ChangeRangeAdapter changeRange, FKenns fId, IApiSession session) where T : class
        {
            return this.Value<T>(changeRange, (int)fId, session);
        }



        /// <summary>
        /// Returns the current value of this object.
        /// </summary>
        public T ValueType<T>(ChangeRangeAdapter changeRange, IField field, T defaultValue, IApiSession session) where T : struct
        {
            // Unboxes the value directly, so the stored value must be exactly T or null. For
            // example, null with defaultValue 5 gives 5.
            var val = this.Value<object>(changeRange, field, session);
            var v = (T?)val;
            if (!v.HasValue)
            {
                return defaultValue;
            }
            return v.Value;
        }


        /// <summary>
        /// Returns the current value of this object, null when the field is null or has no value.
        /// </summary>
        public T? ValueType<T>(ChangeRangeAdapter changeRange, IField field, IApiSession session) where T : struct
        {
            return AsValueType<T>(this.Value<object>(changeRange, field, session));
        }

        /// <summary>
        /// A value read as the wanted value type: a SmallNumber column (SMALLINT) comes back as short and is read as the
        /// wanted number type.
        /// </summary>
        private static T? AsValueType<T>(object value) where T : struct
        {
            // Null stays null, and a value already of type T is returned as it is. Anything else
            // is converted with the invariant culture, so a short 3 asked for as int gives 3. An
            // impossible conversion throws, for example a short 300 asked for as byte throws
            // OverflowException.
            return value == null || value is T ? (T?)value : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the current value of this object.
        /// </summary>
        public T? ValueType<T>(ChangeRangeAdapter changeRange, int fId, IApiSession session = null) where T : struct
        {
            var f = this.Key.DefDb().FieldsFId(fId);
            if (f == null)
            {
                throw new ArgumentException("unable to resolve fid: " + fId + " on table: " + this.Key.DefDbTableNo);
            }
            return this.ValueType<T>(changeRange, f, session);
        }
        /// <summary>
        /// Returns the current value of this object.
        /// </summary>
        public T? ValueType<T>(ChangeRangeAdapter changeRange, FKenns fId, IApiSession session) where T : struct
        {
            return this.ValueType<T>(changeRange, (int)fId, session);
        }


        /// <summary>
        /// Returns the previous value of this object.
        /// </summary>
        public virtual T ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class
        {
            // Same lookup as Value but returns the pending change's before-value. Without a
            // pending entry, the before-value is simply the stored value.
            if (field == null)
            {
                return null;
            }
            this.CheckDrawnFields(cr, field.FId, session);

            FieldValueWithBeforeValue fv;
            if (cr != null
                && cr.TryGetValue(this, field, out fv))
            {
                return (T)fv.ValueBefore;
            }
            return this.DbValue<T>(cr, field, session);
        }

        /// <summary>
        /// Find the object which holds the value for the field.
        /// </summary>
        public virtual StateTableReader FieldContainer(ChangeRangeAdapter cr, IField field, IApiSession session)
        {
            // In this class a record holds its own values, so it returns itself. Overrides may
            // return another reader.
            return this;
        }


        public IDebugViewModel GetDebugViewModel(object env)
        {
            IChangeRange changeRange = null;
            // The change range is looked up only when env is an IAppContext. A range that is not a
            // ChangeRangeAdapter becomes null below, so values then come from the stored data
            // only.
            if (env is IAppContext context)
            {
                changeRange = context.Find<IChangeRange>(RuleArgNames.ChangeRange);
            }
            var def = this.Key.DefDb();
            var ret = new DebugIRecordViewModel
            {
                TableNo = Key.DefDbTableNo,
                TableName = def.Name.ToString(),
                TableType = def is DefDbObject ? LangHelper.T("1878#Objekt")
                    : (def is DefDbObjCat ? LangHelper.T("1879#Katalog")
                    : (def is DefDbTrans ? LangHelper.T("1880#Bewegung")
                    : (def is DefDbUTrans ? LangHelper.T("2929#Unterbewegung")
                    : LangHelper.T("18#Andere")))),
                FieldValues = new List<SerializableFieldValueList>(),
                New = changeRange != null && changeRange.IsRecordCreated(this),
                ToDelete = changeRange != null && changeRange.IsRecordDeleted(this, null),
                Deleted = changeRange != null && changeRange.IsRecordDeleted(this, null)
            };
            try
            {
                var exceptionOccured = false;
                object val = "<debugger error>";
                object valBefore = "<debugger error>";
                object dbVal = "<debugger error>";
                object dbValBefore = "<debugger error>";
                // After the first field whose reads throw, no further reads are tried, and the
                // rest of the fields get "<debugger error>" placeholders. The listing still has
                // one entry per field.
                foreach (var field in def.Fields)
                {
                    if (!exceptionOccured)
                    {
                        try
                        {
                            var cr = changeRange as ChangeRangeAdapter;
                            val = this.Value<object>(cr, field, null);
                            valBefore = this.ValueBefore<object>(cr, field, null);
                            dbVal = this.DbValue<object>(cr, field, null);
                            dbValBefore = this.DbValueBefore<object>(cr, field, null);
                        }
                        catch
                        {
                            val = "<debugger error>";
                            valBefore = "<debugger error>";
                            dbVal = "<debugger error>";
                            dbValBefore = "<debugger error>";
                            exceptionOccured = true;
                        }
                    }
                    // When a field has no Name, its ColumnName is shown instead.
                    ret.FieldValues.Add(new SerializableFieldValueList(field.FId, field.Name != null ? (string)field.Name : field.ColumnName, val, valBefore, dbVal, dbValBefore));
                }
            }
            catch (Exception e)
            {
                // An exception outside the per-field reads is logged, and the model is returned
                // with whatever field rows it already holds.
                Logging.Exception(e, "StatetTableReader.GetDebugViewModel");
            }
            return ret;
        }

        /// <summary>
        /// Builds the general part of the model only, without field values or change-range state.
        /// </summary>
        public DebugIRecordViewModel GetSmallDebugViewModel(object env)
        {
            var def = this.Key.DefDb();
            var ret = new DebugIRecordViewModel
            {
                TableNo = Key.DefDbTableNo,
                TableName = def.Name.ToString(),
                TableType = def is DefDbObject ? LangHelper.T("1878#Objekt")
                    : (def is DefDbObjCat ? LangHelper.T("1879#Katalog")
                    : (def is DefDbTrans ? LangHelper.T("1880#Bewegung")
                    : (def is DefDbUTrans ? LangHelper.T("2929#Unterbewegung")
                    : LangHelper.T("18#Andere")))),
                ShowOnlyGeneralInformations = true
            };
            return ret;
        }

        /// <summary>
        /// Loads stored values from the serialization info without taking the lock, then
        /// invalidates the drawn fields.
        /// </summary>
        public virtual void UpdateDbValues(SerializationInfo info)
        {
            _data.UpdateDbValues(info);
            this.ResetPropertyCache();
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The written format is the data object's own. The deserialization constructor above
            // expects a "Key" entry in it.
            this._data.GetObjectData(info, context);
        }
        public override int GetHashCode()
        {
            // Uses the key's hash, matching Equals, which also compares only keys.
            return this.Key.GetHashCode();
        }

        public virtual void SetSyncWithWebClientFlag(bool flag, ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            // The base version ignores its other arguments. The property setter below throws, so
            // this method is the way to change the flag.
            _data.SyncWithWebClient = flag;
        }

        public void ResetSyncWithWebClientFlag()
        {
            _data.ResetSyncWithWebClientFlag();
        }

        public bool SyncWithWebClient
        {
            get => _data.SyncWithWebClient;
            set => throw new ApplicationException("use SetSyncWithWebClientFlag instead");
        }

        /// <summary>
        /// Same value as GetHashCode, so it changes only when Key changes.
        /// </summary>
        public int HashCode => GetHashCode();
    }
}
