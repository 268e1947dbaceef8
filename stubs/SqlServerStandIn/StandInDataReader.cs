// Stand-in for SQL Server (which can't be had on this machine): results typed as SQL Server's provider gives them.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace CyroTix.Stubs.SqlServerStandIn
{
	/// <summary>
	/// Reads SQLite's results as the .NET types of the declared SQL Server column types (uniqueidentifier -> Guid,
	/// datetime -> DateTime, bit -> bool, int -> int ...). A column without a declared type (an expression) takes
	/// its type from its first value.
	/// </summary>
	public sealed class StandInDataReader : DbDataReader
	{
		private readonly SqliteDataReader _inner;
		private readonly SqliteCommand _command;
		private readonly StandInConnection _closeWith;
		private Type[] _types;
		private string[] _typeNames;
		private bool _peeked;
		private bool _peekResult;

		internal StandInDataReader(SqliteDataReader inner, SqliteCommand command, StandInConnection closeWith)
		{
			_inner = inner;
			_command = command;
			_closeWith = closeWith;
		}

		public override int Depth => 0;

		public override int FieldCount => _inner.FieldCount;

		public override bool HasRows => _inner.HasRows;

		public override bool IsClosed => _inner.IsClosed;

		public override int RecordsAffected => _inner.RecordsAffected;

		public override object this[int ordinal] => GetValue(ordinal);

		public override object this[string name] => GetValue(GetOrdinal(name));

		/// <summary>Works out the columns' types, reading the first row ahead where a column has no declared type.</summary>
		private void EnsureTypes()
		{
			if (_types != null)
				return;
			var n = _inner.FieldCount;
			var types = new Type[n];
			var names = new string[n];
			var storage = new string[n];
			for (var i = 0; i < n; i++)
			{
				// SQLite names the storage class (INTEGER, TEXT, REAL, BLOB) where a column has no declared type; the
				// stand-in declares no column so but an IDENTITY column (INTEGER, an int)
				var declared = _inner.GetDataTypeName(i);
				if (declared == "INTEGER" || declared == "TEXT" || declared == "REAL" || declared == "BLOB")
					storage[i] = declared;
				else
				{
					types[i] = SqlValues.TypeOfDeclared(declared);
					names[i] = types[i] == null ? null : declared.Split('(')[0].Trim().ToLowerInvariant();
				}
			}
			for (var i = 0; i < n; i++)
			{
				if (types[i] != null)
					continue;
				if (!_peeked)
				{
					_peekResult = _inner.Read();
					_peeked = true;
				}
				types[i] = _peekResult && !_inner.IsDBNull(i) ? SqlValues.TypeOfValue(_inner.GetValue(i)) : storage[i] == "INTEGER" ? typeof(int) : typeof(string);
				names[i] = NameOf(types[i]);
			}
			_types = types;
			_typeNames = names;
		}

		private static string NameOf(Type type)
		{
			if (type == typeof(Guid)) return "uniqueidentifier";
			if (type == typeof(DateTime)) return "datetime";
			if (type == typeof(int)) return "int";
			if (type == typeof(long)) return "bigint";
			if (type == typeof(double)) return "float";
			if (type == typeof(byte[])) return "varbinary";
			return "nvarchar";
		}

		public override bool Read()
		{
			EnsureTypes();
			if (_peeked)
			{
				_peeked = false;
				return _peekResult;
			}
			return _inner.Read();
		}

		public override bool NextResult()
		{
			_types = null;
			_peeked = false;
			return _inner.NextResult();
		}

		public override Type GetFieldType(int ordinal)
		{
			EnsureTypes();
			return _types[ordinal];
		}

		public override string GetDataTypeName(int ordinal)
		{
			EnsureTypes();
			return _typeNames[ordinal];
		}

		public override string GetName(int ordinal) => _inner.GetName(ordinal);

		public override int GetOrdinal(string name) => _inner.GetOrdinal(name);

		public override object GetValue(int ordinal)
		{
			EnsureTypes();
			return SqlValues.FromStorage(_inner.GetValue(ordinal), _types[ordinal]);
		}

		public override int GetValues(object[] values)
		{
			var n = Math.Min(values.Length, FieldCount);
			for (var i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}

		public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);

		private T Get<T>(int ordinal)
		{
			var value = GetValue(ordinal);
			if (value is DBNull)
				throw new InvalidCastException("Data is Null. This method or property cannot be called on Null values.");
			return value is T t ? t : (T)SqlValues.FromStorage(value, typeof(T));
		}

		public override bool GetBoolean(int ordinal) => Get<bool>(ordinal);

		public override byte GetByte(int ordinal) => Get<byte>(ordinal);

		/// <summary>
		/// This stub gives the first character, unlike SqlClient's SqlDataReader, whose GetChar
		/// throws NotSupportedException.
		/// </summary>
		public override char GetChar(int ordinal) => Get<string>(ordinal)[0];

		public override DateTime GetDateTime(int ordinal) => Get<DateTime>(ordinal);

		public override decimal GetDecimal(int ordinal) => Get<decimal>(ordinal);

		public override double GetDouble(int ordinal) => Get<double>(ordinal);

		public override float GetFloat(int ordinal) => Get<float>(ordinal);

		public override Guid GetGuid(int ordinal) => Get<Guid>(ordinal);

		public override short GetInt16(int ordinal) => Get<short>(ordinal);

		public override int GetInt32(int ordinal) => Get<int>(ordinal);

		public override long GetInt64(int ordinal) => Get<long>(ordinal);

		public override string GetString(int ordinal) => Get<string>(ordinal);

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			var bytes = Get<byte[]>(ordinal);
			if (buffer == null)
				return bytes.Length;
			var n = (int)Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
			Array.Copy(bytes, dataOffset, buffer, bufferOffset, n);
			return n;
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			var chars = Get<string>(ordinal).ToCharArray();
			if (buffer == null)
				return chars.Length;
			var n = (int)Math.Max(0, Math.Min(length, chars.Length - dataOffset));
			Array.Copy(chars, dataOffset, buffer, bufferOffset, n);
			return n;
		}

		public override Stream GetStream(int ordinal) => new MemoryStream(Get<byte[]>(ordinal), false);

		public override IEnumerator GetEnumerator() => new DbEnumerator(this, _closeWith != null);

		/// <summary>
		/// The schema DataTable.Load and DataSet filling read: names and the SQL Server types; no key or uniqueness
		/// (as SqlClient without KeyInfo), every column nullable, no size limit.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			EnsureTypes();
			var table = new DataTable("SchemaTable");
			table.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
			table.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
			table.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
			table.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
			table.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
			table.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
			table.Columns.Add("DataTypeName", typeof(string));
			table.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
			table.Columns.Add(SchemaTableColumn.IsLong, typeof(bool));
			table.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsHidden, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsAliased, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsExpression, typeof(bool));
			table.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));
			table.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
			table.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
			table.Columns.Add(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));
			for (var i = 0; i < FieldCount; i++)
			{
				var row = table.NewRow();
				row[SchemaTableColumn.ColumnName] = GetName(i);
				row[SchemaTableColumn.ColumnOrdinal] = i;
				// ColumnSize is always -1 and AllowDBNull always true here, unlike SqlClient,
				// which reports each column's declared size and nullability.
				row[SchemaTableColumn.ColumnSize] = -1;
				row[SchemaTableColumn.DataType] = _types[i];
				row["DataTypeName"] = _typeNames[i];
				row[SchemaTableColumn.ProviderType] = 0;
				row[SchemaTableColumn.IsLong] = false;
				row[SchemaTableColumn.AllowDBNull] = true;
				row[SchemaTableOptionalColumn.IsReadOnly] = false;
				row[SchemaTableOptionalColumn.IsRowVersion] = false;
				row[SchemaTableColumn.IsUnique] = false;
				row[SchemaTableColumn.IsKey] = false;
				row[SchemaTableOptionalColumn.IsAutoIncrement] = false;
				row[SchemaTableOptionalColumn.IsHidden] = false;
				row[SchemaTableColumn.IsAliased] = false;
				row[SchemaTableColumn.IsExpression] = false;
				row[SchemaTableColumn.BaseColumnName] = GetName(i);
				table.Rows.Add(row);
			}
			return table;
		}

		public override void Close()
		{
			if (_inner.IsClosed)
				return;
			_inner.Close();
			_command.Dispose();
			_closeWith?.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}
	}
}
