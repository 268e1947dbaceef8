/*
 * Holds one selection run's output: query metadata, the row data as a serializable column-wise
 * table surrogate, and a field map that describes each result column. The column names are parsed
 * into UniqueLhFieldIdentifier values, and most lookups find a column by matching the end of its
 * name against an identifier's string form. FindUniqueOfRecord works out, for one row, a value
 * plus table and field number that identify the underlying record. It tries predecessor links, the
 * primary key, the guid column and, when OneMandatorResult is set, columns whose field is unique.
 * Merge appends a compatible result's rows, and Equals compares two results for unit tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Access.Section.Impl;
using CyroTix.DefLib.Access.Section.Impl.SectionElement;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Components.Impl.Field;
using CyroTix.Selection.Common.Server.Data;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Selection.Common.Output
{
	[Serializable]
	public class ExecutionResult : IEnumerable, IDisposable
	{
		/// <summary>
		/// Row data, column by column; column names double as encoded field identifiers for the
		/// lookups below.
		/// </summary>
		private DataTableSurrogate _dataTableSurrogate = new DataTableSurrogate();
		private FieldMapper _fieldmap = new FieldMapper();

		public SelectionComponentTypeInfo SelectionComponentTypeInfo { get; set; }

		public string Query { get; set; }

		public string QueryName { get; set; }

		public int TotalRecords { get; set; }

		public int TotalRecordsMaxRownumber { get; set; }

		/// <summary>
		/// A positive TotalRecordsMaxRownumber takes precedence: with 0 and TotalRecords 250 the
		/// bar shows 250, with 100 and 250 it shows 100.
		/// </summary>
		public int GetTotalRecordsForPagingbar {
			get {
				if (TotalRecordsMaxRownumber <= 0)
					return TotalRecords;
				return TotalRecordsMaxRownumber;
			}
		}

		public List<QueryParameter> QueryParameter { get; set; }

		public DataTableSurrogate DataTableSurrogate {
			get { return _dataTableSurrogate; }
			set { _dataTableSurrogate = value; }
		}

		public FieldMapper Fieldmap {
			get { return _fieldmap; }
			set { _fieldmap = value; }
		}

		public string ErrorMessage { get; set; }

		public bool ErrorMessageUnittestIgnore { get; set; }

		public Guid QueryId { get; set; }

		public bool ResultFromCache { get; set; }

		/// <summary>
		/// For each table number in the field map, collects its object definition and its catalog
		/// definition. Lookups that return null are dropped, and duplicates are removed within each
		/// list and again across the combined list.
		/// </summary>
		public List<DefViewObjCat> Objects {
			get {
				List<DefViewObjCat> objects = new List<DefViewObjCat>();
				DefViewWorld defViewWorld = DefUtils.ViewWorld(null);
				objects.AddRange(Fieldmap.Select(fieldMapEntry => defViewWorld.Objects(fieldMapEntry.TableNo)).Where(item => item != null).Distinct().Cast<DefViewObjCat>().ToList());
				objects.AddRange(Fieldmap.Select(fieldMapEntry => defViewWorld.Catalogs(fieldMapEntry.TableNo)).Where(item => item != null).Distinct().ToList());
				return objects.Distinct().ToList();
			}
		}

		public DefViewTrans Trans {
			get { return DefUtils.ViewWorld(null).Transes(SelectionComponentTypeInfo.GetTransTable()); }
		}

		public Guid ReaderRecordSetWrapperId { get; set; }

		public bool OneMandatorResult { get; set; }

		public ClientTransaction Transaction { get; set; }

		public List<FilterData> AddFilters { get; set; }

		public List<HavingFilter> AddHavings { get; set; }

		public IEnumerator GetEnumerator() {
			return null;
		}

		public void Dispose() {
		}

		/// <summary>
		/// A concrete kind searches from the first column of that kind. Lowest tries Otrans,
		/// Utrans, Trans and then ObjCat; Highest tries ObjCat and then Trans. The || chain stops
		/// at the first success, so the out values come from the last call made.
		/// </summary>
		public bool FindUniqueOfRecord(FindUniqueOfRecordDefTypes findUniqueOfRecordDefTypes, int rowIndex, out string searchvalue, out int searchdefdbno, out int searchfid, bool findPkField = false) {
			searchvalue = "";
			searchdefdbno = 0;
			searchfid = 0;
			int colIndex;
			switch (findUniqueOfRecordDefTypes) {
				case FindUniqueOfRecordDefTypes.ObjCat:
				case FindUniqueOfRecordDefTypes.Trans:
				case FindUniqueOfRecordDefTypes.Utrans:
				case FindUniqueOfRecordDefTypes.Otrans:
					colIndex = GetColIndex(findUniqueOfRecordDefTypes);
					break;
				case FindUniqueOfRecordDefTypes.Lowest:
					return (
						FindUniqueOfRecord(FindUniqueOfRecordDefTypes.Otrans, rowIndex, out searchvalue, out searchdefdbno, out searchfid, findPkField) || 
						FindUniqueOfRecord(FindUniqueOfRecordDefTypes.Utrans, rowIndex, out searchvalue, out searchdefdbno, out searchfid, findPkField) || 
						FindUniqueOfRecord(FindUniqueOfRecordDefTypes.Trans, rowIndex, out searchvalue, out searchdefdbno, out searchfid, findPkField) || 
						FindUniqueOfRecord(FindUniqueOfRecordDefTypes.ObjCat, rowIndex, out searchvalue, out searchdefdbno, out searchfid, findPkField)
					);
				case FindUniqueOfRecordDefTypes.Highest:
					return(
						FindUniqueOfRecord(FindUniqueOfRecordDefTypes.ObjCat, rowIndex, out searchvalue, out searchdefdbno, out searchfid, findPkField) || 
						FindUniqueOfRecord(FindUniqueOfRecordDefTypes.Trans, rowIndex, out searchvalue, out searchdefdbno, out searchfid, findPkField)
					);
				default:
					throw new ArgumentOutOfRangeException(nameof(findUniqueOfRecordDefTypes), findUniqueOfRecordDefTypes, null);
			}

			// -1 means no column of the requested kind exists, so the result is false with outs
			// left empty and zero.
			return colIndex != -1 && FindUniqueOfRecord(colIndex, rowIndex, out searchvalue, out searchdefdbno, out searchfid, findPkField);
		}

		/// <summary>
		/// Only columns whose FidOfCatalogField is 0 are considered, and the first match in column
		/// order is returned. The kind is classified by TransTableNr, then UTransOTransTableNr,
		/// then IsOTransField.
		/// </summary>
		private int GetColIndex(FindUniqueOfRecordDefTypes findUniqueOfRecordDefTypes) {
			for (int colIndex = 0; colIndex < DataTableSurrogate.ColumnCount; colIndex++) {
				UniqueLhFieldIdentifier ulfi = new UniqueLhFieldIdentifier(DataTableSurrogate.DataColumnSurrogates[colIndex].ColumnName);
				if (ulfi.FidOfCatalogField == 0) {
					switch (findUniqueOfRecordDefTypes) {
						case FindUniqueOfRecordDefTypes.ObjCat:
							if (ulfi.TransTableNr == 0)
								return colIndex;
							break;
						case FindUniqueOfRecordDefTypes.Trans:
							if (ulfi.TransTableNr != 0 && ulfi.UTransOTransTableNr == 0)
								return colIndex;
							break;
						case FindUniqueOfRecordDefTypes.Utrans:
							if (ulfi.TransTableNr != 0 && ulfi.UTransOTransTableNr != 0 && !ulfi.IsOTransField)
								return colIndex;
							break;
						case FindUniqueOfRecordDefTypes.Otrans:
							if (ulfi.TransTableNr != 0 && ulfi.UTransOTransTableNr != 0 && ulfi.IsOTransField)
								return colIndex;
							break;
						default:
							throw new ArgumentOutOfRangeException(nameof(findUniqueOfRecordDefTypes), findUniqueOfRecordDefTypes, null);
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Sources are tried in a fixed order: a predecessor link via CheckTransToTrans, the
		/// table's PK field (only with findPkField), and the guid column. Only when
		/// OneMandatorResult is set does it go on to the column itself if unique, then any other
		/// unique column. The first non-empty value wins, and its table and field numbers go to the
		/// outs.
		/// </summary>
		public bool FindUniqueOfRecord(int colIndex, int rowIndex, out string searchvalue, out int searchdefdbno, out int searchfid, bool findPkField = false) {
			searchvalue = "";
			searchdefdbno = 0;
			searchfid = 0;

			// Out-of-range indexes give false rather than throwing, with outs empty and zero.
			if(rowIndex < 0 || rowIndex >= DataTableSurrogate.RecordCount)
				return false;
			if(colIndex < 0 || colIndex >= DataTableSurrogate.ColumnCount)
				return false;

			UniqueLhFieldIdentifier colUlfi = new UniqueLhFieldIdentifier(DataTableSurrogate.DataColumnSurrogates[colIndex].ColumnName);

			// Reads from the first column whose name ends with this identifier; the value is null
			// when no column matches or the cell is null.
			string colvalue = FindValueInColumn(colUlfi, rowIndex);

			if(CheckTransToTrans(colUlfi, colvalue, out searchvalue, out searchdefdbno, out searchfid, findPkField))
				return true;

			if (findPkField) {
				if (!(colUlfi.DefDbBase() is DefLib.Access.Db.Impl.DefDbOther)) { //non fields dont have an DbDef
					// The clone's Fid is replaced by the PK field id of the same table, so the
					// read targets the PK column while colUlfi stays unchanged for later steps.
					UniqueLhFieldIdentifier pkUlfi = (UniqueLhFieldIdentifier) colUlfi.Clone();
					pkUlfi.Fid = pkUlfi.DefDbBase().PkField.FId;
					searchvalue = FindValueInColumn(pkUlfi, rowIndex);
					if (!string.IsNullOrEmpty(searchvalue)) {
						searchdefdbno = pkUlfi.DefDbBase().TableNo;
						searchfid = pkUlfi.Fid;
						return true;
					}
				}
			}

			// The guid identifier derived from this column is looked up like any other column, so
			// the step only succeeds if the result contains that guid column.
			UniqueLhFieldIdentifier guidUlfi = colUlfi.GetGuidUlfi();
			searchvalue = FindValueInColumn(guidUlfi, rowIndex);
			if(!string.IsNullOrEmpty(searchvalue)) {
				searchdefdbno = guidUlfi.DefDb().TableNo;
				searchfid = guidUlfi.Fid;
				return true;
			}

			// Without a single-mandator result, the unique-field fallbacks below are not used.
			if(!OneMandatorResult)
				return false;

			if (ColumnIsUniqueForRecord(colUlfi)) {
				searchvalue = FindValueInColumn(colUlfi, rowIndex);
				if(!string.IsNullOrEmpty(searchvalue)) {
					searchdefdbno = colUlfi.DefDb().TableNo;
					searchfid = colUlfi.Fid;
					return true;
				}
			}

			// Candidates are unique columns of the same main table, either on the same trans table
			// or on none (TransTableNr 0). Sorting descending puts trans-table columns ahead of
			// main-table ones, so e.g. trans 12 is tried before 0.
			foreach (UniqueLhFieldIdentifier ulfi in DataTableSurrogate.DataColumnSurrogates.Select(col => new UniqueLhFieldIdentifier(col.ColumnName)).Where(ulfi => ColumnIsUniqueForRecord(ulfi) && ulfi.MainTableNr == colUlfi.MainTableNr && (ulfi.TransTableNr == colUlfi.TransTableNr || ulfi.TransTableNr == 0)).OrderByDescending(ulfi => ulfi.TransTableNr).Distinct()) {
				searchvalue = FindValueInColumn(ulfi, rowIndex);
				if (!string.IsNullOrEmpty(searchvalue)) {
					searchdefdbno = ulfi.DefDb().TableNo;
					searchfid = ulfi.Fid;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if an ulfi is "CanBeUnique" and its column in the result is not aggregated in a way that loses uniqueness
		/// </summary>
		private bool ColumnIsUniqueForRecord(UniqueLhFieldIdentifier colUlfi) {
			// Columns from utrans or otrans tables never count as unique here.
			if (colUlfi.UTransOTransTableNr != 0)
				return false;
			if (!colUlfi.Field(true).IsUnique)
				return false;
			// The result column is found by name suffix, and its field map entry by exact alias;
			// either being absent counts as not unique.
			DataColumnSurrogate col = DataTableSurrogate.DataColumnSurrogates.FirstOrDefault(c => c.ColumnName.EndsWith(colUlfi.ToString()));
			if (col == null)
				return false;
			FieldMapEntry entry = Fieldmap.FirstOrDefault(fm => fm.ColumnNameAlias == col.ColumnName);
			if (entry == null)
				return false;
			// With these aggregates the column is treated as not unique for a record; with none
			// or any other aggregate it counts as unique.
			switch (entry.AggregateFunction) {
				case AggregateFunction.Hide:
				case AggregateFunction.Min:
				case AggregateFunction.Stdev:
					return false;
			}
			return true;
		}

		/// <summary>
		/// The first column in index order whose name ends with the identifier's string is used, so
		/// a shorter identifier can match a longer column name.
		/// </summary>
		private string FindValueInColumn(UniqueLhFieldIdentifier colUlfi, int rowNumber) {
			for(int colIndex = 0; colIndex < DataTableSurrogate.ColumnCount; colIndex++) {
				if(DataTableSurrogate.DataColumnSurrogates[colIndex].ColumnName.EndsWith(colUlfi.ToString())) {
					return DataTableSurrogate.DataColumnSurrogates[colIndex][rowNumber]?.ToString();
				}
			}
			return null;
		}


		/// <summary>
		/// Checks if the ulfi has field6 (zatPK/zatMia) that points to some other field.
		/// Gets the value from that field and depending on findPkField and OneMandatorResult searches for a field6 value overriding the given value
		/// </summary>
		private bool CheckTransToTrans(UniqueLhFieldIdentifier colUlfi, string colvalue, out string searchvalue, out int defdbno, out int searchfid, bool findPkField) {
			// Returns false with empty outs when the value is empty or the column's table is not a
			// trans table. The first check maps Fid to a predecessor table by subtracting
			// 21000000: Fid 21000042 selects predecessor 42. Without findPkField, searchfid
			// becomes 999 and the column value is returned as is, with that predecessor's table
			// number.
			searchvalue = "";
			defdbno = 0;
			searchfid = 0;
			if (string.IsNullOrEmpty(colvalue))
				return false;
			DefLib.Access.Db.Impl.DefDbTrans defDbTrans = colUlfi.DefDb() as DefLib.Access.Db.Impl.DefDbTrans;
			if (defDbTrans == null)
				return false;
			DefLib.Access.Db.Impl.DefDbTrans pred = defDbTrans.Predecessors.FirstOrDefault(p => p.TableNo == colUlfi.Fid - 21000000);
			if (pred != null) {
				searchfid = findPkField ? pred.PkField.FId : 999;
				if (searchfid == 999) {
					defdbno = pred.TableNo;
					searchvalue = colvalue;
					return true;
				}
			}
			// With findPkField set, or no match at 21000000, the 21000 offset is tried next, and
			// only for single-mandator results: Fid 21042 selects predecessor 42.
			if (!OneMandatorResult)
				return false;
			pred = defDbTrans.Predecessors.FirstOrDefault(p => p.TableNo == colUlfi.Fid - 21000);
			if (pred == null)
				return false;
			searchfid = findPkField ? pred.PkField.FId : 999;
			defdbno = pred.TableNo;
			// searchfid is 6 only when findPkField is set and the predecessor's PK field id is 6.
			if (searchfid == 6) { //we already have a foreignkey value here
				searchvalue = colvalue;
				return true;
			}

			// Remote call: fetches the predecessor record whose field 6 equals the column value,
			// then reads field searchfid from it. A null reply yields false.
			StateTableReader apiResult = CyroTix.Server.Network.Lib.Callable.CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IRecordApi>().GetRecordByFIdValue(pred.TableNo, 6, colvalue);

			if (apiResult == null)
				return false;

			searchvalue = apiResult.Value<object>(null, searchfid, null).ToString();

			return true;
		}

		/// <summary>
		/// Picks header columns among selected columns in three tiers. First come entries flagged
		/// IsHeaderInMobile; failing those, field 5 of the main table and field 6 of the trans
		/// table. As a last resort it takes the single selected column with the lowest
		/// VisibleIndex, and First throws if no column is selected.
		/// </summary>
		public FieldMapper FieldMapperIsHeaderInMobile() {
			FieldMapper headerInMobileFieldmap = new FieldMapper();
			foreach (FieldMapEntry TmpFd in Fieldmap.Where(f => f.IsSelectedColumn))
				if (TmpFd.IsHeaderInMobile)
					headerInMobileFieldmap.Add(TmpFd);
			if (headerInMobileFieldmap.Count > 0)
				return headerInMobileFieldmap;

			foreach (FieldMapEntry TmpFd in Fieldmap.Where(f => f.IsSelectedColumn))
				if ((TmpFd.FId == 5 && TmpFd.TableNo == SelectionComponentTypeInfo.GetMainTable())
				    || (TmpFd.FId == 6 && TmpFd.TableNo == SelectionComponentTypeInfo.GetTransTable()))
					headerInMobileFieldmap.Add(TmpFd);
			if (headerInMobileFieldmap.Count > 0)
				return headerInMobileFieldmap;

			headerInMobileFieldmap.Add(Fieldmap.Where(f => f.IsSelectedColumn).OrderBy(f => f.VisibleIndex).First());
			return headerInMobileFieldmap;

		}

		/// Diese Funktion fügt die übergebene Ergebnismenge in die Ergebnismenge (aktuelles Objekt) ein.
		/// Beide Ergebnisse müssen den gleichen Typ, gleiche Spaltennamen, Spaltenindexwerte und Datentypen haben
		/// und dürfen weder Forwardonly-Reader noch mit Parent-Paging erzeugt sein.
		public void Merge(ExecutionResult other) {
			// A null argument throws without a message. Column names are compared with
			// ColumnNamesEqual, so their first three underscore parts may differ.
			if(other == null)
				throw new InvalidOperationException();
			if(!SelectionComponentTypeInfo.Equals(other.SelectionComponentTypeInfo))
				throw new InvalidOperationException("SelectionComponentTypeInfos do not match!");
			if(ReaderRecordSetWrapperId != Guid.Empty || other.ReaderRecordSetWrapperId != Guid.Empty)
				throw new InvalidOperationException("Forwardonly readers cannot be merged!");
			if(TotalRecordsMaxRownumber > 0 || other.TotalRecordsMaxRownumber > 0)
				throw new InvalidOperationException("Results created with parent paging cannot be merged!");

			if(!DataTableSurrogate.DataColumnSurrogates.Length.Equals(other.DataTableSurrogate.DataColumnSurrogates.Length))
				throw new InvalidOperationException("Columns do not match!");
			for (int i = 0; i < DataTableSurrogate.DataColumnSurrogates.Length; i++) {
				if(!ColumnNamesEqual(DataTableSurrogate.DataColumnSurrogates[i].ColumnName, other.DataTableSurrogate.DataColumnSurrogates[i].ColumnName))
					throw new InvalidOperationException("Column names do not match!");
				if(!DataTableSurrogate.DataColumnSurrogates[i].ColumnIndex.Equals(other.DataTableSurrogate.DataColumnSurrogates[i].ColumnIndex))
					throw new InvalidOperationException("Column indexes do not match!");
				if (DataTableSurrogate.DataColumnSurrogates[i].DataType!=other.DataTableSurrogate.DataColumnSurrogates[i].DataType)
					throw new InvalidOperationException("Column datatypes do not match!");
			}

			// Both surrogates are turned into DataTables, the other's rows are merged into this
			// one, and a new surrogate is built from the merged table. TotalRecords is left as it
			// was.
			DataTable thisDt = DataTableSurrogate.ConvertToDataTable();
			thisDt.Merge(other.DataTableSurrogate.ConvertToDataTable());
			DataTableSurrogate = new DataTableSurrogate(thisDt, 0, -1);
		}

		/// <summary>
		/// Only for unittesting.
		/// </summary>
		public override bool Equals(object obj) {
			// Compares type info, both totals, row count and column count, then each column's
			// name, index and data type. Cell values are compared as strings, ignoring case under
			// the current culture, with null treated as empty.
			ExecutionResult other = obj as ExecutionResult;
			bool equal = other != null;
			equal = equal && SelectionComponentTypeInfo.Equals(other.SelectionComponentTypeInfo);
			equal = equal && TotalRecords.Equals(other.TotalRecords);
			equal = equal && TotalRecordsMaxRownumber.Equals(other.TotalRecordsMaxRownumber);
			equal = equal && DataTableSurrogate.RecordCount.Equals(other.DataTableSurrogate.RecordCount);
			equal = equal && DataTableSurrogate.DataColumnSurrogates.Length.Equals(other.DataTableSurrogate.DataColumnSurrogates.Length);
			if (!equal)
				return false;

			for (int i = 0; i < DataTableSurrogate.DataColumnSurrogates.Length; i++) {
				equal = equal && ColumnNamesEqual(DataTableSurrogate.DataColumnSurrogates[i].ColumnName, other.DataTableSurrogate.DataColumnSurrogates[i].ColumnName);
				equal = equal && DataTableSurrogate.DataColumnSurrogates[i].ColumnIndex.Equals(other.DataTableSurrogate.DataColumnSurrogates[i].ColumnIndex);
				equal = equal && DataTableSurrogate.DataColumnSurrogates[i].DataType == other.DataTableSurrogate.DataColumnSurrogates[i].DataType;

				// Relies on Fieldmap having an entry at every column index.
				if(Fieldmap[i].SortDirection.HasValue) { 
					//when the result is sorted we can just compare the chronological entries of the record sets
					for (int j = 0; j < DataTableSurrogate.RecordCount; j++) {
						equal = equal && String.Compare((DataTableSurrogate.DataColumnSurrogates[i][j]?.ToString()??""), (other.DataTableSurrogate.DataColumnSurrogates[i][j]?.ToString()??""), StringComparison.CurrentCultureIgnoreCase) == 0;
					}
				}else {

					// Unsorted columns are compared as collections: non-empty values of this
					// column are gathered, and each non-empty value of the other removes one
					// case-insensitive match. For example, this x,y and other Y,X leaves nothing,
					// so the column is equal, while this a,b,b against B,a,c leaves b and fails.
					List<string> thistable = new List<string>();
					for (int j = 0; j < DataTableSurrogate.RecordCount; j++) {
						string val = DataTableSurrogate.DataColumnSurrogates[i][j]?.ToString()??"";
						if(!string.IsNullOrEmpty(val))
							thistable.Add(val);
					}
					//if not sorted all row entries of a column need to match the rows of the other column but are not chronological therefore we search for each entry in the corresponding collecion 
					for (int j = 0; j < DataTableSurrogate.RecordCount; j++) {
						string otherval = other.DataTableSurrogate.DataColumnSurrogates[i][j]?.ToString()??"";
						if(!string.IsNullOrEmpty(otherval)) {
							string find = thistable.FirstOrDefault(v => string.Compare(v, otherval, StringComparison.CurrentCultureIgnoreCase) == 0);
							if (find != null) {
								thistable.Remove(find);
							}
						}
					}
					equal = equal && thistable.Count == 0;
				}
			}

			return equal;
		}

		/// <summary>
		/// Names are split on '_' and must have the same number of parts. Parts from index 3 on are
		/// compared case-sensitively, and the first three are ignored: "a_b_c_d" equals "x_y_z_d",
		/// but "a_b_c_d" and "a_b_c_D" differ.
		/// </summary>
		private static bool ColumnNamesEqual(string name1, string name2) {
			string[] names1 = name1.Split('_');
			string[] names2 = name2.Split('_');
			if(names1.Length != names2.Length)
				return false;
			for (int i = 3; i < names1.Length; i++) {
				if(names1[i] != names2[i])
					return false;
			}
			return true;
		}

		public override int GetHashCode() {
			return 0;
		}
	}
}
