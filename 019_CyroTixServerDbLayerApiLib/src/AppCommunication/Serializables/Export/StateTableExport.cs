/*
 * Builds a serializable in-memory tree of table rows for export. Each StateTableExport holds one
 * row's values in a flat array. ColumDescrs entries map a table number and field id to an ordinal,
 * and that ordinal is the index into the array. Child rows are grouped by table number, and
 * AddDescendants grows the tree by two levels, trans then utrans, reusing rows that have the same
 * unique id. The IRecord members answer every read from the stored array and ignore the
 * change-range, session and restriction arguments. The table definitions are not serialized and
 * are resolved again from the stored table numbers on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Export
{
	/// <summary>
	/// Describes one exported column. Ordinal is the index into StateTableExport.Values. The
	/// descriptors kept inside a row carry a null Value; only GetAllColumns returns copies with the
	/// values filled in.
	/// </summary>
	[Serializable]
	public class ExportColumnPresenter
	{
		public int Fid { get; private set; }
		public int Tablno { get; private set; }
		public int Ordinal { get; private set; }
		public FieldType FieldType { get; private set; }
		public object Value { get; private set; }
		public ExportColumnPresenter(int fid, int tablno, int ordinal, FieldType fieldType, object value)
		{
			Fid = fid;
			Tablno = tablno;
			Ordinal = ordinal;
			FieldType = fieldType;
			Value = value;
		}
	}

	[Serializable]
	// ReSharper disable once RedundantExtendsListEntry
	public class StateTableExport : IRecord, IComparable<StateTableKey>, IDebugValue
	{
		// ReSharper disable once InconsistentNaming
		private readonly int _defDbTableNo;
		/// <summary>
		/// Marked NonSerialized, so after deserialization this field is null and the DefDb getter
		/// resolves it again from _defDbTableNo.
		/// </summary>
		[NonSerialized]
		private DefDb _defDb;
		public DefDb DefDb => _defDb ?? (_defDb = _defDbTableNo.DefDb());

		// ReSharper disable once InconsistentNaming
		private readonly int _defDbObjCatTableNo;
		[NonSerialized]
		private DefDbObjCat _defDbObjCat;
		/// <summary>
		/// The 'as' cast yields null when the resolved definition is not a catalog.
		/// </summary>
		public DefDbObjCat DefDbObjCat => _defDbObjCat ?? (_defDbObjCat = _defDbObjCatTableNo.DefDb() as DefDbObjCat);

		public int MandantId { get; private set; }
		public string UserName { get; private set; }
		/// <summary>
		/// Has one slot per entry in ColumDescrs, addressed by that entry's Ordinal.
		/// </summary>
		public object[] Values { get; set; }
		public List<ExportColumnPresenter> ColumDescrs { get; set; }
		/// <summary>
		/// Keys are child table numbers. Each list holds rows of that table, with no two sharing a
		/// unique id when they are added through AddDescendants.
		/// </summary>
		public Dictionary<int, List<StateTableExport>> Children { get; private set; }
		public bool ExportDmsDocuments { get; set; }
		public ClientTransaction Transaction { get; private set; }
		public Dictionary<string, string> Attributes { get; private set; }
		/// <summary>
		/// Recursively appends each child's combined key after "_", depth-first, in dictionary
		/// order. For example, root key A with trans child B, which has utrans child C, yields
		/// "A_B_C".
		/// </summary>
		public string GetKeyWithChildrenKeys
		{
			get
			{
				string s = Key.ToString();
				foreach (KeyValuePair<int, List<StateTableExport>> kvp in Children)
				{
					foreach (StateTableExport i in kvp.Value)
					{
						s += "_" + i.GetKeyWithChildrenKeys;
					}
				}
				return s;
			}
		}

		// list of "linkinfos" which describe predecessor/successor links
		private readonly IList<Dictionary<string, object>> _predSuccessorLinkInfos = new List<Dictionary<string, object>>();

		public IList<Dictionary<string, object>> PredSuccessorLinkInfos
		{
			get { return _predSuccessorLinkInfos; }
		}

		/// <summary>
		/// Sorts the incoming columns by Ordinal and renumbers them 0..n-1, so incoming ordinals 3,
		/// 7 and 9 become 0, 1 and 2. Values are moved into Values, and the stored descriptors keep
		/// a null value.
		/// </summary>
		public StateTableExport(int defDbTableNo, int defDbObjCatTableNo, string userName,
			List<ExportColumnPresenter> values, bool exportDmsDocuments, ClientTransaction transaction)
		{
			_defDbTableNo = defDbTableNo;
			_defDbObjCatTableNo = defDbObjCatTableNo;
			UserName = userName;
			Children = new Dictionary<int, List<StateTableExport>>();
			ExportDmsDocuments = exportDmsDocuments;
			Transaction = transaction;
			Attributes = new Dictionary<string, string>();
			Values = new object[values.Count];
			ColumDescrs = new List<ExportColumnPresenter>();
			int i = 0;
			foreach (ExportColumnPresenter p in values.OrderBy(t => t.Ordinal))
			{
				Values[i] = p.Value;
				ColumDescrs.Add(new ExportColumnPresenter(p.Fid, p.Tablno, i, p.FieldType, null));
				i++;
			}

			// When the mandator field is absent, MandantId stays 0. A value whose text is not an
			// integer also gives 0.
			object mandantIdVal = Value((int)FKenns.MandatorId);
			if (mandantIdVal != null)
			{
				int result;
				MandantId = int.TryParse(mandantIdVal.ToString(), out result) ? result : 0;
			}

			// Requires a Guid under the unique-id field: a missing value unboxes null and throws,
			// and a non-Guid value throws InvalidCastException.
			Key = new StateTableKey(DefDb, DefDbObjCat, (Guid)Value((int)FKenns.UniqueId));
		}

		/// <summary>
		/// Builds an empty row from the table definition: one column per named field, numbered in
		/// definition order, with all values null. A fresh Guid is then stored as the unique id. If
		/// the definition has no named unique-id field, SetValue writes nothing and the cast below
		/// throws.
		/// </summary>
		public StateTableExport(int defDbTableNo, string userName)
		{
			_defDbTableNo = defDbTableNo;
			UserName = userName;
			Children = new Dictionary<int, List<StateTableExport>>();
			int i = 0;
			ColumDescrs = new List<ExportColumnPresenter>();
			foreach (var field in DefDb.Fields.Where(field => null != field.Name))
			{
				ColumDescrs.Add(new ExportColumnPresenter(field.FId, DefDb.TableNo, i++, field.FieldType, null));
			}
			Values = new object[i];

			SetValue((int)FKenns.UniqueId, Guid.NewGuid());
			Key = new StateTableKey(DefDb, DefDbObjCat, (Guid)Value((int)FKenns.UniqueId));
		}

		/// <summary>
		/// Returns how many rows were newly created, 0 to 2. A first call with both guids returns
		/// 2, repeating it returns 0, and the same trans guid with a new utrans guid returns 1.
		/// Without a trans guid nothing is added, even when a utrans guid is given.
		/// </summary>
		public int AddDescendants(
			DefDb transDef, DefDb uTransDef, Guid? actTransGuid, Guid? actUtransGuid,
			List<ExportColumnPresenter> transvalues, List<ExportColumnPresenter> utransvalues, bool exportDmsDocuments)
		{
			int entryCount = 0;

			if (actTransGuid.HasValue)
			{
				if (!Children.ContainsKey(transDef.TableNo))
				{
					Children.Add(transDef.TableNo, new List<StateTableExport>());
				}
				var transTable = Children[transDef.TableNo].FirstOrDefault(ste => ste.Key.UniqueId == actTransGuid);
				if (transTable == null)
				{
					// The trans child records this row's table as its catalog table. The utrans
					// child below gets 0 and has DMS export turned off.
					transTable = new StateTableExport(transDef.TableNo, DefDb.TableNo, UserName, transvalues, exportDmsDocuments, Transaction);
					Children[transDef.TableNo].Add(transTable);
					entryCount++;
				}

				if (actUtransGuid.HasValue)
				{
					if (!transTable.Children.ContainsKey(uTransDef.TableNo))
					{
						transTable.Children.Add(uTransDef.TableNo, new List<StateTableExport>());
					}
					var uTransTable = transTable.Children[uTransDef.TableNo].FirstOrDefault(ste => ste.Key.UniqueId == actUtransGuid);
					if (uTransTable == null)
					{
						uTransTable = new StateTableExport(uTransDef.TableNo, 0, UserName, utransvalues, false, Transaction);
						transTable.Children[uTransDef.TableNo].Add(uTransTable);
						entryCount++;
					}
				}
			}

			return entryCount;
		}

		/// <summary>
		/// Writes only to columns of this row's own table. An unknown field id is ignored without
		/// error.
		/// </summary>
		public void SetValue(int fkenn, object value)
		{
			int index = GetValueIndexFromColumDescrs(DefDb.TableNo, fkenn);
			if (index > -1)
			{
				Values[index] = value;
				return;
			}
		}

		/// <summary>
		/// Returns null both for fields of another table and for unknown fields, so a null result
		/// cannot be told apart from a stored null.
		/// </summary>
		public object Value(IField field)
		{
			if (field.Table.TableNo != DefDb.TableNo)
			{
				return null;
			}
			int index = GetValueIndexFromColumDescrs(field.Table.TableNo, field.FId);
			return index > -1 ? Values[index] : null;
		}

		public object Value(int fid)
		{
			int index = GetValueIndexFromColumDescrs(DefDb.TableNo, fid);
			return index > -1 ? Values[index] : null;
		}

		public string ValueString(int fid)
		{
			object o = Value(fid);
			return o == null ? "" : o.ToString();
		}

		/// <summary>
		/// Performs a linear search in which the first match wins. Returns -1 when no column
		/// matches, otherwise the ordinal, which is the index into Values.
		/// </summary>
		public int GetValueIndexFromColumDescrs(int tableno, int fid)
		{
			ExportColumnPresenter p = ColumDescrs.FirstOrDefault(t => t.Fid == fid && t.Tablno == tableno);
			if (p == null) return -1;
			return p.Ordinal;
		}

		/// <summary>
		/// The result follows ColumDescrs order, with each copy carrying its current value.
		/// </summary>
		public List<ExportColumnPresenter> GetAllColumns()
		{
			List<ExportColumnPresenter> result = new List<ExportColumnPresenter>();
			foreach (ExportColumnPresenter p in ColumDescrs)
			{
				object value = Values[GetValueIndexFromColumDescrs(p.Tablno, p.Fid)];
				result.Add(new ExportColumnPresenter(p.Fid, p.Tablno, p.Ordinal, p.FieldType, value));
			}

			return result;
		}

		/// <summary>
		/// Returns false for an unknown field, even when comparevalue is null. Null and DBNull
		/// count as equal to each other. Otherwise object.Equals is used, so the boxed types must
		/// match: a stored int 5 against a long 5 gives false.
		/// </summary>
		public bool ValueEquals(int fid, object comparevalue)
		{
			int index = GetValueIndexFromColumDescrs(DefDb.TableNo, fid);
			if (index == -1)
			{
				return false;
			}
			var thisvalue = Value(fid);
			if (thisvalue == null || thisvalue == DBNull.Value)
			{
				return comparevalue == null || comparevalue == DBNull.Value;
			}
			return thisvalue.Equals(comparevalue);
		}

		/// <summary>
		/// Appends the dictionaries by reference, without checking for duplicates.
		/// </summary>
		public void AddPredSuccessorLinkInfos(IList<Dictionary<string, object>> linkinfos)
		{
			foreach (Dictionary<string, object> dict in linkinfos)
			{
				_predSuccessorLinkInfos.Add(dict);
			}
		}

		// this method relies on all StateTableExport entries in the complete predsuccessorlinks
		// set to carry a guid field which holds a unique value for the complete predsuccessorlinks set
		public void RemovePredSuccessorLinkInfo(Guid linkinfoId)
		{
			// Removes at most the first matching entry. Entries without the key are skipped.
			// Entries whose value is not a Guid compare as Guid.Empty, so a call with Guid.Empty
			// removes the first such entry.
			int indexToRemove = -1;
			for (int i = 0; i < _predSuccessorLinkInfos.Count; i++)
			{
				if (_predSuccessorLinkInfos.ElementAt(i).ContainsKey("predsuccessorid"))
				{
					Guid predSucId = _predSuccessorLinkInfos.ElementAt(i)["predsuccessorid"] is Guid ? (Guid)_predSuccessorLinkInfos.ElementAt(i)["predsuccessorid"] : Guid.Empty;
					if (predSucId == linkinfoId)
					{
						indexToRemove = i;
						break;
					}
				}
			}

			if (indexToRemove > -1)
			{
				_predSuccessorLinkInfos.RemoveAt(indexToRemove);
			}
		}
		#region implement IRecord

		#region implement IComparable

		/// <summary>
		/// Any call throws, so these records cannot be ordered through this interface.
		/// </summary>
		public int CompareTo(StateTableKey other)
		{
			throw new NotSupportedException();
		}

		#endregion

		/// <summary>
		/// This method and the three below return the same current stored value, so "before" and
		/// current reads are identical. The 'as T' cast gives null when the value is not a T, for
		/// example a boxed int requested as string.
		/// </summary>
		public T DbValue<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
		{
			return Value(field) as T;
		}

		public T DbValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : class
		{
			return Value(field) as T;
		}

		public T Value<T>(ChangeRangeAdapter changeRange, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class
		{
			return Value(field) as T;
		}

		public T ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class
		{
			return Value(field) as T;
		}

		public StateTableKey Key { get; private set; }

		/// <summary>
		/// Export rows always report that they are not newly created and not mirror transactions.
		/// </summary>
		public bool IsCreated => false;

		public virtual bool IsMirrorTrans => false;

		/// <summary>
		/// The type checks run in order, and the first matching definition type wins.
		/// </summary>
		public StateTableType Type
		{
			get
			{
				if (DefDb is DefDbObject)
				{
					return StateTableType.Object;
				}
				if (DefDb is DefDbObjCat)
				{
					return StateTableType.Catalog;
				}
				if (DefDb is DefDbTrans)
				{
					return StateTableType.Trans;
				}
				if (DefDb is DefDbUTrans)
				{
					return StateTableType.UTrans;
				}
				if (DefDb is DefDbOther)
				{
					return StateTableType.Generic;
				}
				return StateTableType.Undefined;
			}
		}
		#endregion

		/// <summary>
		/// Returns the value parsed in the first constructor. Rows built by the second constructor
		/// return 0.
		/// </summary>
		public int GetMandantId(ChangeRangeAdapter changeRange, IApiSession session)
		{
			return MandantId;
		}

		/// <summary>
		/// Always returns null; no copy is made.
		/// </summary>
		public IRecord Copy(IApiSession session, LockPriority lockPriority,
			ChangeRangeAdapter changeRange = null, RestrictionSet restrictionOptions = null)
		{
			return null;
		}

		/// <summary>
		/// Skips null entries and values for other tables, then stores each value in its column if
		/// that column exists. For multi-language fields, it also fills each installed language's
		/// sibling column with the catalog value computed for that language.
		/// </summary>
		public void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values)
		{
			DefDb def = Key.DefDb();
			foreach (FieldValue fv in values)
			{
				if (fv == null || fv.DefDbTableNo != DefDb.TableNo)
				{
					continue;
				}
				var field = def.FieldsFId(fv.FId);
				var fid = fv.FId;

				int fieldIndex = GetValueIndexFromColumDescrs(fv.DefDbTableNo, fid);
				if (fieldIndex > -1)
				{
					Values[fieldIndex] = fv.Value;
				}

				if (field.IsMultiLang)
				{
					// The language list is fetched from the admin API for each multi-language
					// value, using the install id from the current thread's security token.
					var installIdLangs = CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.FromThread().InstallId);
					foreach (var langString in installIdLangs)
					{
						var langNo = LHLang.GetLangNo(langString);
						var langFId = def.FieldsFId(fv.FId).GetLangFId(langNo);
						// The language whose column is the field itself is skipped. Language
						// columns missing from ColumDescrs are not written.
						if (langFId != fid)
						{
							var langField = def.FieldsFId(langFId);
							if (langField != null && fv.Value != null)
							{
								string fieldTypeFromFId = LangHelper.GetLangFromFId(field.FId, field.CoreFId);
								var langFValue = ReversibleChange.GetCatalogValue(def.FieldsFId(langField.CoreFId), fv.Value, changeRange, session, fieldTypeFromFId, langNo);
								int index = GetValueIndexFromColumDescrs(fv.DefDbTableNo, langFId);
								if (index > -1)
								{
									Values[index] = langFValue;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the current local time on each call; no timestamp is stored.
		/// </summary>
		public DateTime GetTimeStamp(ChangeRangeAdapter changeRange, IApiSession session)
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Builds the debug model recursively over Children in dictionary order. Each field's value
		/// fills all four value slots of its entry.
		/// </summary>
		public IDebugViewModel GetDebugViewModel(object env)
		{
			var def = Key.DefDb();
			DebugStateTableExportViewModel model = new DebugStateTableExportViewModel
			{
				TableNo = Key.DefDbTableNo,
				TableName = def.Name.ToString(),
				TableType =	def is DefDbObject ? LangHelper.T("1878#Objekt") :
								def is DefDbObjCat ? LangHelper.T("1879#Katalog") :
								def is DefDbTrans ? LangHelper.T("1880#Bewegung") :
								def is DefDbUTrans ? LangHelper.T("2929#Unterbewegung") : LangHelper.T("18#Andere"),
				FieldValues = new List<SerializableFieldValueList>(),
				Children = new List<DebugStateTableExportViewModel>(),
				ExportDmsDocuments = ExportDmsDocuments,
				Transaction = Transaction == null ? "" : Transaction.TransactionId.ToString(),
			};

			// Lists every field of the definition, including unnamed ones. Fields without a column
			// descriptor show null, and their display name falls back to the column name.
			foreach (Field f in def.Fields)
			{
				object o = Value(f);
				model.FieldValues.Add(new SerializableFieldValueList(f.FId, f.Name != null ? f.Name : f.ColumnName, o, o, o, o));
			}

			foreach (var kvp in Children)
			{
				foreach (var ste in kvp.Value)
				{
					model.Children.Add((DebugStateTableExportViewModel)ste.GetDebugViewModel(env));
				}
			}

			return model;
		}
	}
}
