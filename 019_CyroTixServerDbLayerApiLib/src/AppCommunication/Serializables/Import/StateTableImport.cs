/*
 * Describes one record waiting to be imported. It holds its own field values keyed by field id,
 * fallback link values, attached constraint records and OTranses, and text about where it came
 * from. The table definition is looked up lazily from DefDbWorld by table number and is not
 * serialized. Values are checked against that definition only once it has been loaded. Before
 * that, they are stored unchecked. As an IRecord it serves current values, while every "before"
 * value and database value is null or default. It can render itself as text or as a debug view
 * model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import
{
    /// <summary>
    /// Zu importiertender Datensatz
    /// </summary>
    [Serializable]
    public class StateTableImport : IRecord, IComparable<StateTableKey>, IDebugValue
    {
        #region members
        /// <summary>
        /// CrTimeStamp falls back to this when no creation timestamp is stored. It is the smallest
        /// value the SQL Server datetime type accepts.
        /// </summary>
        private static readonly DateTime MinSqlDateTime = new DateTime(1753, 1, 1, 0, 0, 0);

        /// <summary>
        /// After deserialization this is null until the DefDb property is read. The indexer setters
        /// and SetLinkValue check this field rather than the property, so until then they store
        /// values without validation.
        /// </summary>
        [NonSerialized] private DefDb _defDb;

        public readonly int DefTblNo;

        /// <summary>
        /// StateTables benötigen für Key klarheit über Private Key der Tabelle
        /// </summary>
        public readonly int PrimaryKeyFid;

        public readonly StateTableKey StateTableKey;

        /// <summary>
        /// Value(IField) reads this collection first and only then LinkValues.
        /// </summary>
        public readonly SortedList<int, object> Values = new SortedList<int, object>();

        /// <summary>
        /// Filled by AddConstraint. Count counts these records recursively, and ToString prints
        /// them nested.
        /// </summary>
        public readonly List<StateTableImport> Constraints = new List<StateTableImport>();

        /// <summary>
        /// Value(IField) reads these only when Values has no entry for the field id.
        /// </summary>
        public readonly Dictionary<int, object> LinkValues = new Dictionary<int, object>();

        /// <summary>
        /// ConstraintsAndOTranses merges these with Constraints, but Count and ToString ignore
        /// them.
        /// </summary>
        public readonly List<StateTableImport> OTranses = new List<StateTableImport>();

        private readonly ImportHeaderAttributes _importSourceRecordAttributes = new ImportHeaderAttributes();

        public string DmsSourceFileMissingError;

        public Guid SearchKeyGuid;

        #endregion

        /// <summary>
        /// Returns true for every pair of tables, so AddConstraint accepts any constraint.
        /// </summary>
        public static bool IsConstraintValid(DefDb parent, DefDb child)
        {
            return true;
        }

        #region constructors

        public StateTableImport(int defTblNo, int primaryKeyFid = 0)
        {
            DefTblNo = defTblNo;

            // Reading DefDb here loads _defDb. If the table number is unknown, the constructor
            // stops, leaving PrimaryKeyFid at 0 and both keys null. Members that read Key, such as
            // Equals, TableNo and Set, then have no key.
            if (DefDb == null)
                return;

            // Passing 0 means the table's primary key field is used. For example, 0 becomes
            // _defDb.PkField.FId, while 7 stays 7.
            PrimaryKeyFid = (primaryKeyFid == 0) && (_defDb != null) ? _defDb.PkField.FId : primaryKeyFid;
            StateTableKey = new StateTableKey(DefDb, null, Guid.NewGuid());

            // Key is a separate instance that carries the same UniqueId as StateTableKey. Equals
            // and GetHashCode use Key, while CompareTo uses StateTableKey.
            Key = new StateTableKey(DefDb, null, StateTableKey.UniqueId);
        }

        #endregion

        #region IRecord Member

        public DefDb DefDb
        {
            get
            {
                if (_defDb == null)
                {
                    // A table number missing from Tables leaves _defDb null, so every later read
                    // builds DefDbWorld and searches again.
                    var defDbWorld = DefDbWorld.CreateDefDbWorld();
                    _defDb = defDbWorld.Tables.ContainsKey(DefTblNo) ? defDbWorld.Tables[DefTblNo] : null;
                }
                return _defDb;
            }
        }

       
        /// <summary>
        /// Returns a new list with Constraints first and then OTranses. Adding to or removing from
        /// it leaves this record's lists unchanged.
        /// </summary>
        public List<StateTableImport> ConstraintsAndOTranses()
        {
            var list = new List<StateTableImport>();
            list.AddRange(Constraints);
            list.AddRange(OTranses);
            return list;
        }

        #endregion

        #region public access

        /// <summary>
        /// The getter returns null for an id that is not stored. Once the definition is loaded, the
        /// setter ignores ids the table does not define. It throws TypeComplianceException for a
        /// value that does not fit, and stores the value as IsValueCompliant leaves it through its
        /// ref parameter. PropertyChanged is raised only on this checked path.
        /// </summary>
        public object this[int fieldId]
        {
            get
            {
                object val;
                Values.TryGetValue(fieldId, out val);
                return val;
            }
            set
            {
                if (_defDb == null)
                {
                    Values[fieldId] = value;
                    return;
                }

                var field = DefDb.FieldsFId(fieldId);
                if (field == null)
                    return;
                if(!FieldExtensions.IsValueCompliant(field, ref value))
                    throw new TypeComplianceException(DefDb.FieldsFId(fieldId), value);
                Values[fieldId] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Values)));
            }
        }

        /// <summary>
        /// Unlike the int indexer, this setter does not skip ids the table does not define. The
        /// FieldsFId result goes straight to the compliance check.
        /// </summary>
        public object this[FKenns fid]
        {
            get
            {
                object val;
                if(!Values.TryGetValue((int)fid, out val))
                    return null;
                return val;
            }
            set
            {
                if (_defDb == null)
                {
                    Values[(int) fid] = value;
                    return;
                }

                if(!FieldExtensions.IsValueCompliant(DefDb.FieldsFId(fid), ref value))
                    throw new TypeComplianceException(DefDb.FieldsFId(fid), value);
                Values[(int) fid] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Values)));
            }
        }

        /// <summary>
        /// Converts a database-format string and stores it. It returns an empty string on success,
        /// or a translated error message when the text cannot be converted, in which case nothing
        /// is stored.
        /// </summary>
        public string Set(int fieldId, string dbFormatValue)
        {
            var def = Key.DefDb();
            var field = DefDb.FieldsFId(fieldId);

            // A multi-language core field is redirected to the field for the current data language
            // when one is set.
            if (field.IsMultiLang && field.CoreFId == fieldId && !string.IsNullOrEmpty(LangHelper.DataLangNo))
            {
                fieldId = field.GetLangFId();
                field = DefDb.FieldsFId(fieldId);
            }
            
            object value = field.FormatDbToLh(dbFormatValue);

            switch (field.FieldType)
            {
                case FieldType.String:
                case FieldType.Memo:
                case FieldType.Time:
                    // Null becomes an empty string for String, Memo and Time, so these types never
                    // produce the error below.
                    value = value ?? string.Empty;
                    break;
            }

            // The error needs input that was given but could not be converted. For example, "abc"
            // for an integer field converts to null and returns the message. A null input for such
            // a field stores null instead.
            if (dbFormatValue != null && value == null)
            {
                return
                LangHelper.T(
                    "7041#\"Das Feld \"{0}\" in der Tabelle \"{1}\" vom Typ \"{2}\" ist nicht kompatibel mit dem Wert: \"{3}\"",
                    field.Name, field.Table.Name, field.FieldType, dbFormatValue);
            }

            // Storing through the int indexer applies the type check and raises PropertyChanged.
            this[fieldId] = value;

            if (!field.IsMultiLang)
                return string.Empty;

            // For a multi-language field, every other language's field receives a catalog value.
            // The loop skips the field just written, languages with no field in the definition
            // from Key, and null values.
            foreach (LHLangs lang in LangHelper.AllLanguages)
            {
                var sourceLang = LHLang.GetLangNo(LangHelper.ToString(lang));
                var destFid = def.FieldsFId(fieldId).GetLangFId(sourceLang);

                if (destFid == fieldId)
                    continue;

                var destField = def.FieldsFId(destFid);

                if (destField == null)
                    continue;

                if (value == null)
                    continue;

                var cr = LangHelper.GetLangFromFId(field.FId, field.CoreFId);
                // The catalog value is looked up through the destination's core field, with the
                // source language taken from the current language entry.
                var catalogValue = ReversibleChange.GetCatalogValue(def.FieldsFId(destField.CoreFId), value, null, null, cr, sourceLang);
                this[destFid] = catalogValue;
            }

            return string.Empty;
        }

        public FieldType GetFieldType(int fieldId)
        {
            return DefDb.FieldsFId(fieldId).FieldType;
        }

        /// <summary>
        /// Duplicates are allowed. The same record can be added twice and is then counted and
        /// printed twice.
        /// </summary>
        public void AddConstraint(StateTableImport constraint)
        {
            if (!IsConstraintValid(DefDb, constraint.DefDb))
            {
                throw new ConstraintComplianceException(DefDb, constraint.DefDb);
            }
            Constraints.Add(constraint);
        }

        public int CompareTo(StateTableKey other)
        {
            return StateTableKey.CompareTo(other);
        }

        /// <summary>
        /// Equality depends only on Key. Two imports with the same key are equal even when their
        /// field values differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as StateTableImport;
            return other != null && Key.Equals(other.Key);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        /// <summary>
        /// Writes the table number, then the optional source info, then one line per defined field
        /// that has an entry in Values. These lines follow DefDb.Fields order, with the name padded
        /// to 20 characters and the id to 4. Constraints follow recursively between separator
        /// lines.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DefDb.TableNo.ToString());
               
            if ( !string.IsNullOrEmpty(ImportSourceInfo))
                sb.AppendLine($"         ImportSourceInfo: {ImportSourceInfo}");

            sb.AppendLine(
                DefDb.Fields.Where(f => Values.ContainsKey(f.FId)).Aggregate("",
                    (current, f) =>
                        current + $"  {f.Name,20} {f.FId,4}: {Value(f.FId)}\r\n"));

            if (!Constraints.Any())
                return sb.ToString();

            sb.AppendLine("Angehängte\r\n====================");
            foreach (StateTableImport st in Constraints)
            {
                sb.Append(st);
            }
            sb.AppendLine("====================");
            return sb.ToString();
        }

        /// <summary>
        /// Returns "NULL" for a missing or null value and puts quotes around strings. A date
        /// becomes a short date string, or an empty string when the stored text does not parse. Any
        /// other value uses ToString.
        /// </summary>
        private string Value(int fId)
        {
            var val = this[fId];
            if (val == null)
                return "NULL";
            switch (DefDb.FieldsFId(fId).FieldType)
            {
                case FieldType.String:
                case FieldType.Memo:
                    return "\"" + val + "\"";
                case FieldType.Date:
                    DateTime date;
                    if (DateTime.TryParse(val.ToString(), out date))
                    {
                        return date.ToShortDateString();
                    }
                    return string.Empty;
                default:
                    return val.ToString();
            }
        }

        public string StringValue(FKenns fId)
        {
            return Value((int) fId);
        }

        /// <summary>
        /// Counts all objects in this statetable ant all of it's constraint objects
        /// </summary>
        public long Count
        {
            // The record itself is not counted, only its constraints at every depth. For example,
            // two constraints that each hold one constraint give 2 × (1 + 1) = 4. OTranses add
            // nothing.
            get { return Constraints.Sum(stateTableImport => 1 + stateTableImport.Count); }
        }

        public string ImportSourceInfo { get; set; }

        public ImportHeaderAttributes ImportSourceRecordAttributes => _importSourceRecordAttributes;

        #endregion

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #region Implementation of IRecord           
        /// <summary>
        /// Ignores both arguments. A stored DateTime is returned as is and a string is parsed. A
        /// missing or unparseable value gives the current time.
        /// </summary>
        public DateTime GetTimeStamp(ChangeRangeAdapter changeRange, IApiSession session)
        {
            object val;
            if (!Values.TryGetValue((int)FKenns.TimeStamp, out val))
            {
                return DateTime.Now;
            }
            if (val is DateTime)
            {
                return (DateTime)val;
            }
            var strVal = val as string;
            DateTime time;
            return (strVal != null && DateTime.TryParse(strVal, out time)) ? time : DateTime.Now;
        }

        /// <summary>
        /// These typed IRecord accessors ignore the change range, session and restrictions. Only
        /// Value returns data, because DbValue, DbValueBefore and ValueBefore give null.
        /// </summary>
        public T DbValue<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
        {
            return DbValue(field) as T;
        }
        public T DbValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
        {
            return DbValueBefore(field as Field) as T;
        }
        T IRecord.Value<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions)
        {
            return Value(field) as T;
        }
        T IRecord.ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions)
        {
            return ValueBefore(field) as T;
        }

        public object DbValue(IField field)
        {
            return null;
        }

        /// <summary>
        /// Resolves the field through the key's table number. It then follows the same conversion
        /// rules as ValueInt(IField).
        /// </summary>
        public int ValueInt(FKenns fId)
        {
            return ValueInt(Key.DefDbTableNo.Field((int) fId));
        }

        public object DbValueBefore(Field field)
        {
            return null;
        }

        public StateTableKey Key { get; private set; }

        public bool IsCreated { get { return true; } }

        public bool IsMirrorTrans { get { return false; } }

        /// <summary>
        /// Reads _defDb directly, so it gives Undefined until the definition has been loaded, for
        /// example after deserialization.
        /// </summary>
        public StateTableType Type
        {
            get
            {
                if (_defDb is DefDbObject) return StateTableType.Object;
                if (_defDb is DefDbObjCat) return StateTableType.Catalog;
                if (_defDb is DefDbTrans) return StateTableType.Trans;
                if (_defDb is DefDbUTrans) return StateTableType.UTrans;
                if (_defDb is DefDbOther) return StateTableType.Generic;
                return StateTableType.Undefined;
            }
        }

        /// <summary>
        /// The getter parses the value's text, so a missing or non-numeric id gives 0. The setter
        /// stores the int directly, with no type check and no PropertyChanged.
        /// </summary>
        public int MandantoryId
        {
            get
            {
                object mId;
                Values.TryGetValue((int)FKenns.MandatorId, out mId);
                int val;
                int.TryParse(mId?.ToString(), out val);
                return val;
            }
            set
            {
                Values[(int)FKenns.MandatorId] = value;
            }
        }

        public int GetMandantId(ChangeRangeAdapter changeRange, IApiSession session)
        {
            return MandantoryId;
        }

        public bool IsCardChange { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// An entry in Values wins even when it holds null. In that case LinkValues is not
        /// consulted and null comes back.
        /// </summary>
        public object Value(IField field)
        {
            object val;
            if (Values.TryGetValue(field.FId, out val))
            {
                return val;
            }

            if (!LinkValues.TryGetValue(field.FId, out val))
            {
                return null;
            }

            return val;
        }

        /// <summary>
        /// For string, the value's ToString is returned. Any other T is a direct cast or unboxing,
        /// so the stored type must match exactly, and a boxed int will not unbox as long.
        /// </summary>
        public T Value<T>(IField field)
        {
            return typeof (T) == typeof (string) ? (T) (object) Value(field).ToString() : (T) Value(field);
        }

        public T Value<T>(FKenns fId)
        {
            return Value<T>(Key.DefDbTableNo.Field((int) fId));
        }

        /// <summary>
        /// Accepts an int, a decimal truncated toward zero (3.9 gives 3, -3.9 gives -3) or a
        /// numeric string. Anything else, including null, long or double, gives 0.
        /// </summary>
        public int ValueInt(IField field)
        {
            var val = Value(field);
            int? val2 = val as int?;
            if (val2 != null)
                return val2.Value;

            decimal? dVal = val as decimal?;
            if (dVal != null)
                return (int)dVal.Value;

            var strVal = val as string;
            int intVal;
            if (strVal != null && int.TryParse(strVal, out intVal))
            {
                return intVal;
            }
            return 0;
        }

        public int ValueBeforeInt(IField field)
        {
            return 0;
        }

        public object ValueBefore(IField field)
        {
            return null;
        }

        public T ValueBefore<T>(IField field)
        {
            return default(T);
        }

        /// <summary>
        /// Ignores the change range and session, skips null entries and does no field or type
        /// check. PropertyChanged is raised only when a field id is added, not when one is
        /// overwritten.
        /// </summary>
        public void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values)
        {
            foreach (var fieldValue in values)
            {
                if (fieldValue == null)
                    continue;
                object fValue;
                if(Values.TryGetValue(fieldValue.FId, out fValue))
                {
                    Values[fieldValue.FId] = fieldValue.Value;
                }
                else
                {
                    Values.Add(fieldValue.FId, fieldValue.Value);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Values)));
                }
            }
        }

        /// <summary>
        /// A null value is ignored, so this cannot clear a field. Ids outside a known definition
        /// are skipped. No type check is made, and PropertyChanged is raised for every stored
        /// value.
        /// </summary>
        public void SetValue(int fid, object value)
        {
            if (value == null)
                return;

            if (null != DefDb && !DefDb.FieldIds.Contains(fid))
            {
                return;
            }
            
            object fValue;
            if (Values.TryGetValue(fid, out fValue))
            {
                Values[fid] = value;
            }
            else
            {
                Values.Add(fid, value);
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Values)));
        }

        /// <summary>
        /// Reads Values only. Unlike Value(IField), it never falls back to LinkValues.
        /// </summary>
        public object Value(FKenns fId)
        {
            object val;
            if( !Values.TryGetValue((int)fId, out val) )
            {
                return null;
            }
            return val;
        }

        #endregion

        #region fields for backward compatibility and convenience
        public int TableNo => Key.DefDbTableNo;

        /// <summary>
        /// The Guid properties below cast through Value&lt;T&gt;. The int properties use ValueInt
        /// and give 0 when nothing is stored.
        /// </summary>
        public Guid Guid => Value<Guid>(FKenns.Guid);

        public Guid PredecessorParentGuid => Value<Guid>(FKenns.OtransParentGuid);

        public int PredecessorParentTableNo => ValueInt(FKenns.OtransParentTableNo);

        public int PredecessorTableNo => ValueInt(FKenns.OtransTableNo);

        public Guid PredecessorGuid => Value<Guid>(FKenns.OtransGuid);

        public int PredecessorClient => ValueInt(FKenns.OtransMandatorId);

        public Guid SuccessorParentGuid => Value<Guid>(FKenns.ChildTransParentGuid);

        public int SuccessorParentTableNo => ValueInt(FKenns.ChildTransParentTableNo);

        public int SuccessorTableNo => ValueInt(FKenns.ChildTransTableNo);

        public Guid SuccessorGuid => Value<Guid>(FKenns.ChildTransGuid);

        public int SuccessorClient => ValueInt(FKenns.ChildTransMandatorId);

        /// <summary>
        /// Gives the current time when the value is missing or null. Otherwise the value is cast,
        /// so a string timestamp, which GetTimeStamp would parse, is not accepted here.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                if (!Values.ContainsKey((int)FKenns.TimeStamp) || Values[(int)FKenns.TimeStamp] == null)
                {
                    return DateTime.Now;
                }
                return Value<DateTime>(FKenns.TimeStamp);
            }
        }

        /// <summary>
        /// Any stored value other than null must be a DateTime for the cast to work.
        /// </summary>
        public DateTime CrTimeStamp
        {
            get
            {
                // CrTimeStamp 20899
                var val = Value(FKenns.CrTimeStamp);
                // ReSharper disable once PossibleNullReferenceException
                return val == null ? MinSqlDateTime : (DateTime) val;
            }
        }
        #endregion

        #region Implementation of IDebugValue

        /// <summary>
        /// The table type label follows the definition class. The record is always shown as new and
        /// never as marked for deletion, and Changed reflects IsCardChange.
        /// </summary>
        public IDebugViewModel GetDebugViewModel(object env)
        {
            var def = Key.DefDb(); 
            var sv = new DebugStateTableImportViewModel
            {
                TableNo = Key.DefDbTableNo,
                TableName = def.Name.ToString(),
                TableType = (def is DefDbObject ? LangHelper.T("1878#Objekt") :
                    def is DefDbObjCat ? LangHelper.T("1879#Katalog") :
                    def is DefDbTrans ? LangHelper.T("1880#Bewegung") :
                    def is DefDbUTrans ? LangHelper.T("2929#Unterbewegung") :
                    LangHelper.T("18#Andere")),
                New = true,
                Changed = IsCardChange,
                ToDelete = false,
                FieldValues = new List<SerializableFieldValueList>()
            };
            
            foreach (var field in def.Fields)
            {
                var vlu = Value<object>(field);
                var vlb = ValueBefore<object>(field);
                var dlu = DbValue<object>(null, field, null);
                var dlb = DbValueBefore<object>(null, field, null);
                // Value already falls back to LinkValues, so this substitution only matters when
                // Values holds an explicit null for the field.
                if (vlu == null)
                {
                    if (LinkValues.Any(kv => kv.Key == field.FId))
                    {
                        vlu = LinkValues[field.FId];
                    }
                }
                sv.FieldValues.Add(new SerializableFieldValueList(field.FId, field.Name ?? field.ColumnName, vlu, vlb, dlu, dlb));
            }
            sv.ImportSourceRecordAttributes = ImportSourceRecordAttributes.ToList().ToList();
            return sv;
        }

        /// <summary>
        /// Validates in the same way as the int indexer once the definition is loaded, and ignores
        /// ids the table does not define. It adds or overwrites the entry without raising
        /// PropertyChanged.
        /// </summary>
        public void SetLinkValue(int fId, object linkvalue)
        {
            if (_defDb == null)
            {
                LinkValues[fId] = linkvalue;
                return;
            }

            var field = DefDb.FieldsFId(fId);
            if (field == null)
                return;
            if (!FieldExtensions.IsValueCompliant(field, ref linkvalue))
                throw new TypeComplianceException(field, linkvalue);
            if (LinkValues.Any(kv => kv.Key == fId))
            {
                LinkValues[fId] = linkvalue;
                return;
            }
            LinkValues.Add(fId, linkvalue);
        }
        #endregion
    }
}
