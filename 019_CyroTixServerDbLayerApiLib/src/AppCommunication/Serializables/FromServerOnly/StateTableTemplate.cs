/*
 * Holds the field values of one record of a table definition in a dictionary keyed by field id,
 * with no change history, so the record can be sent from the server and read without a PDF
 * template. The Guid constructor builds a StateTableKey from the definition and a Guid, then
 * stores that Guid in the unique-id field. SetValueImplicit, also reached through Check, writes
 * further values and copies each multilanguage value into the field of every installed language.
 * All readers and writers lock the same dictionary, and the "before" readers always return null.
 * Equality, hashing and ordering depend only on the key.
 */
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;
using System;
using System.Collections.Generic;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Serialization;
using CyroTix.DefLib.Access.Db;
using Field = CyroTix.DefLib.Access.Db.Field;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{//2021-07-14-check

	/// <summary>
	///  Wird für Templates verwendet, die anderewertig ausgewertet werden sollen als durch ein PDFTemplate.
	/// Z.B. CSV-Import.
	/// </summary>
	[Serializable]//2013-03-07
	public partial class StateTableTemplate : IRecord, IComparable<StateTableKey>, IDebugValue, ISyncWithWebClient // 2017-01-16, Interface-Implementierung auch angegeben
	{
		/// <summary>
		/// Raised at the end of each SetValueImplicit call, including the one in the Guid
		/// constructor, so a new template starts flagged. Only ResetSyncWithWebClientFlag or the
		/// property setter clear it.
		/// </summary>
		private bool _syncWithWebClient = false;
		public bool IsCardChange { get; set; } = false;
		/// <summary>
		/// Excluded from serialization, so a deserialized template comes back with no callback.
		/// </summary>
		[NonSerialized]
		private Action _isCardChangeChangedAction = null;
		public Action IsCardChangeChangedAction { get => _isCardChangeChangedAction; set => _isCardChangeChangedAction = value; }
		public StateTableTemplate(DefDb defDb, Guid? guid = null) : this(defDb, null, guid)// 2017-07-25 Standardwert gesetzt
		{
		}
		/// <summary>
		/// Maps field id to raw value and is also the lock object for every access. No shown code
		/// removes entries, so IsFieldChanged stays true once any value, including the unique id,
		/// is stored.
		/// </summary>
		private readonly Dictionary<int, object> _data = new Dictionary<int, object>();//2018-10-10
		public List<FieldCheckMessage> FieldErrors = new List<FieldCheckMessage>();//2018-11-08

		public StateTableTemplate(DefDb defDb, DefDbObjCat defParent, Guid? guid = null)//2017-07-25 es gibt die Möglichkeit Guid auf NULL zu setzen
		{
			// A null or empty Guid is replaced by a new random one. Two templates built with
			// Guid.Empty therefore never get equal keys.
			var g = (guid != null && guid != Guid.Empty) ? guid.Value : Guid.NewGuid();
			Key = new StateTableKey(defDb, defParent, g);
			// Key must already be set here, because SetValueImplicit reads Key.DefDb() to resolve
			// the field.
			SetValueImplicit(null, null, new FieldValue(defDb.FieldsFId(FKenns.UniqueId), g));
		}

		/// <summary>
		/// Key stays null here, so members that read Key must not be called until Key has been
		/// assigned.
		/// </summary>
		public StateTableTemplate()
		{

		}


		/// <summary>
		/// Only the keys are compared, and field values are ignored. A template can equal another
		/// template or a bare StateTableKey with the same key.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is StateTableTemplate t)
				return Key.Equals(t.Key); //...Tables can be in different sessions

			if (obj is StateTableKey k)
				return Key.Equals(k);

			return false;
		}

		public static bool operator == (StateTableTemplate stt1, StateTableTemplate stt2)
		{
			// Checking stt1 for null first avoids calling Equals on null. A non-null stt1 against
			// a null stt2 reaches Equals, which returns false.
			if (stt1 is null)
				return stt2 is null;

			return stt1.Equals(stt2);
		}

		public static bool operator !=(StateTableTemplate stt1, StateTableTemplate stt2)
		{
			return !(stt1 == stt2);
		}

		public override int GetHashCode()
		{
			return Key.GetHashCode();
		}

		public int CompareTo(StateTableKey other)
		{
			return Key.CompareTo(other);
		}

		/// <summary>
		/// A stored DateTime is returned as it is, and a string is parsed with the current culture.
		/// If the field is missing, has another type or does not parse, the current local time is
		/// returned, so repeated calls can differ.
		/// </summary>
		public DateTime GetTimeStamp(ChangeRangeAdapter changeRange, IApiSession session)
		{
			lock (_data)
			{
				if (_data.TryGetValue((int)FKenns.TimeStamp, out object dateTime))
				{
					if (dateTime is DateTime p)
						return p;
					if (dateTime is string s && DateTime.TryParse(s, out DateTime d))
						return d;
				}
			}
			return DateTime.Now;
		}

		/// <summary>
		/// Reads the same dictionary as Value, so stored and current values are the same here.
		/// Because of `as T`, a stored value of another type yields null instead of throwing.
		/// </summary>
		public T DbValue<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
		{
			lock (_data)
			{
				if (_data.TryGetValue(field.FId, out object v))
				{
					return v as T;
				}
			}
			return null;
		}

		public T DbValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
		{//Zu negative FKenns sind für Generische Tabellen immer undef (könnten sonst mlt gelesen werden).
			return null;
		}

		public T? DbValueTypeBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : struct
		{
			return null;
		}

		/// <summary>
		/// Current value of a value-type field, null when the field has no value.
		/// </summary>
		public T? ValueType<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : struct
		{
			// The boxed value is unboxed to T?, and null stays null. A boxed value of another type
			// throws InvalidCastException: a stored long read as int throws.
			return (T?)this.Value<object>(cr, field, session);
		}

		/// <summary>
		/// Mandant of the template, read from field 550; 0 when that field has no value (as StateTableReader).
		/// </summary>
		public int GetMandantId(ChangeRangeAdapter changeRange, IApiSession session)
		{
			return this.ValueType<int>(changeRange, DefUtils.Field(this.Key.DefDbTableNo, FKenns.MandatorId), session) ?? 0;
		}

		public T Value<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class
		{
			lock (_data)
			{
				if (_data.TryGetValue(field.FId, out object v))
				{
					return v as T;
				}
			}
			return null;
		}

		public T ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class
		{//Nur die D-Felder werden Versioniert. 
			return null;
		}

		public T? ValueBeforeType<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : struct //2020-12-17
		{//Nur die D-Felder werden Versioniert. 
			return null;
		}

		public StateTableKey Key { get; protected set; }

		public bool IsCreated => true;

		public virtual bool IsMirrorTrans => false;

		/// <summary>
		/// Gibt den Buchungstyp, im Sinne einer Änderungsmatrix der StateTable an.
		/// </summary>
		public StateTableType Type
		{
			get
			{
				var defDb = DefUtils.DefDb(Key.DefDbTableNo);
				if (defDb is DefDbObject)//2016-01-02
					return StateTableType.Object;//2016-01-02
				if (defDb is DefDbObjCat)//2016-01-02
					return StateTableType.Catalog;
				if (defDb is DefDbTrans)
					return StateTableType.Trans;
				if (defDb is DefDbUTrans)
					return StateTableType.UTrans;
				if (defDb is DefDbOther)//2016-01-02
					return StateTableType.Generic;
				return StateTableType.Undefined;
			}
		}

		public bool IsFieldChanged
		{
			get
			{
				lock (_data)
					return _data.Count > 0;
			}
		}

		/// <summary>
		/// The list is copied under the lock, so callers enumerate a snapshot after the lock is
		/// released. The unique id is left out, and entries are built from table number and field
		/// id rather than from a resolved field object.
		/// </summary>
		public IEnumerable<FieldValue> ModifiedFields
		{
			get
			{
				var list = new List<FieldValue>();
				lock (_data)
				{
					foreach (var v in _data)
					{
						if (v.Key == (int)FKenns.UniqueId)
							continue;
						list.Add(new FieldValue(Key.DefDb().TableNo, v.Key, v.Value));
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Same snapshot as ModifiedFields, but each entry carries the field resolved through
		/// IFieldsFId.
		/// </summary>
		public IEnumerable<FieldValue> FieldsWithoutCheck
        {
			get 
            {
				var list = new List<FieldValue>();
				lock (_data)
				{
					foreach (var v in _data)
					{
						if (v.Key == (int)FKenns.UniqueId)
							continue;
						list.Add(new FieldValue(Key.DefDb().IFieldsFId(v.Key), v.Value));
					}
				}
				return list;
			}
        }

		public void Check(params FieldValue[] values)
		{
			SetValueImplicit(null, null, values);
		}

		/// <summary>
		/// Setzt den Wert eines Feldes in dieser Tabelle auf den angegebenen Wert.
		/// Wurde in der Tabelle der Wert zuvor verändert, wird der Wert durch diese Funktion überschrieben.
		/// 
		/// </summary>
		/// <param name="changeRange"></param>
		/// <param name="session"></param>
		/// <param name="values">Parameterliste bestehend aus Paaren von FKenns
		/// und dem zugehörigen zum Feldtyp passenden Datenobjekt.</param>
		public void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values)
        {
			var db = Key.DefDb();
			// Null entries and ids that the table definition does not know are skipped silently.
			foreach (var v in values)
            {
				if (v == null)
					continue;
				var field = db.FieldsFId(v.FId);
				if (field == null)
					continue;
				// For each language of the current install, the language-specific field id is
				// computed. The loop skips the id being set, language fields the definition lacks
				// and null values; otherwise it stores the converted value under that language
				// field.
				if(field.IsMultiLang)// 2019-06-06 Sprachen abarbeiten
                {
					foreach (var lang in CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.FromThread().InstallId))
                    {
						var langno = LHLang.GetLangNo(lang);
						var langfld = field.GetLangFId(langno);
						if (langfld == v.FId)
							continue;
						//Feldwert in die C-Ebene übernehmen.
						var langfield = db.FieldsFId(langfld);
						if (langfield == null)
							continue;
						// A null value therefore never reaches the language fields, though the
						// field itself still receives null below.
						if (v.Value is null)
							continue;
						{
							var dbname = LangHelper.GetLangFromFId(field.FId, field.CoreFId);
							var conversion = ReversibleChange.GetCatalogValue(db.FieldsFId(langfield.CoreFId), v.Value
								, changeRange, session, dbname, langno);
							// The lock is taken per write rather than around the whole call, so a
							// reader can see part of a value set applied.
							lock (_data) _data[langfld] = conversion;
						}
					}
                }
				// Written after the language copies, so the value given for this id always wins,
				// even if a language copy targeted the same id.
				lock (_data) _data[v.FId] = v.Value;// Das Feld selber überschreiben
            }
			// Raised even when every value was skipped.
			_syncWithWebClient = true;
		}

		/// <summary>
		/// env may be any object. Without an app context, cr is null and New is false. The "before"
		/// columns are always null, and the value and database columns show the same data.
		/// </summary>
		public IDebugViewModel GetDebugViewModel(object env)
		{
			var def = Key.DefDb();
			var appContext = env as ZalroNor.Context.IAppContext;
			var cr = appContext?.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			var session = appContext?.Find<IApiSession>(RuleArgNames.Session);
			var viewModel = new DebugIRecordViewModel
			{
				TableNo = Key.DefDbTableNo,
				TableName = def.Name.ToString(),
				TableType = def is DefDbObject ? LangHelper.T("1878#Objekt")
					: def is DefDbObjCat ? LangHelper.T("1879#Katalog")
					: def is DefDbTrans ? LangHelper.T("1880#Bewegung")
					: def is DefDbUTrans ? LangHelper.T("2929#Unterbewegung") : LangHelper.T("18#Andere"),
				New = cr != null && cr.WasRecordCreated(this, session),
				Changed = IsCardChange,
				ToDelete = false,
				FieldValues = new List<SerializableFieldValueList>()
			};
			foreach (var f in def.Fields)
			{
				// Passing null for change range and session is accepted because these readers
				// ignore both.
				var value = Value<object>(null, f, null);
				var valueBefore = ValueBefore<object>(null, f, null);
				var dbValue = DbValue<object>(null, f, null);
				var dbValueBefore = DbValueBefore<object>(null, f, null);
				viewModel.FieldValues.Add(new SerializableFieldValueList(f.FId, f.Name != null ? (string)f.Name : f.ColumnName, value, valueBefore, dbValue, dbValueBefore));
			}
			return viewModel;
		}

		/// <summary>
		/// Same number as GetHashCode, derived from the key alone.
		/// </summary>
		public int HashCode => Key.GetHashCode();

		public void ResetSyncWithWebClientFlag()
		{
			_syncWithWebClient = false;
		}

		public bool SyncWithWebClient { get => _syncWithWebClient; set => _syncWithWebClient = value; } // 2021-07-14-check
	}
}
