// Stand-in for SQL Server (which can't be had on this machine): the parameters of its commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace CyroTix.Stubs.SqlServerStandIn
{
	/// <summary>An <c>@name</c> parameter; its value is stored the way the stand-in stores values of its type (<see cref="SqlValues"/>).</summary>
	public sealed class StandInParameter : DbParameter
	{
		private DbType? _dbType;
		private string _name = "";

		public override DbType DbType
		{
			get => _dbType ?? DbTypeOf(Value);
			set => _dbType = value;
		}

		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

		public override bool IsNullable { get; set; }

		public override string ParameterName
		{
			get => _name;
			set => _name = value ?? "";
		}

		public override int Size { get; set; }

		public override string SourceColumn { get; set; } = "";

		public override bool SourceColumnNullMapping { get; set; }

		public override object Value { get; set; }

		public override void ResetDbType() => _dbType = null;

		private static DbType DbTypeOf(object value)
		{
			switch (value)
			{
				case Guid _: return DbType.Guid;
				case DateTime _: return DbType.DateTime;
				case bool _: return DbType.Boolean;
				case int _: return DbType.Int32;
				case long _: return DbType.Int64;
				case short _: return DbType.Int16;
				case byte _: return DbType.Byte;
				case decimal _: return DbType.Decimal;
				case double _: return DbType.Double;
				case float _: return DbType.Single;
				case byte[] _: return DbType.Binary;
				default: return DbType.String;
			}
		}

		/// <summary>The value as stored: by its DbType where one was set (a Guid given as text is a uniqueidentifier), else by its .NET type.</summary>
		internal object StorageValue()
		{
			var value = Value;
			if (value == null || value is DBNull || _dbType == null)
				return SqlValues.ToStorage(value);
			switch (_dbType.Value)
			{
				case DbType.Guid when value is string s:
					return SqlValues.ToStorage(Guid.Parse(s));
				case DbType.DateTime:
				case DbType.DateTime2:
				case DbType.Date:
				case DbType.DateTimeOffset:
					if (value is string d)
						return SqlValues.ToStorage(SqlValues.ToDateTime(d));
					break;
				case DbType.Boolean when !(value is bool):
					return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1L : 0L;
				case DbType.String:
				case DbType.AnsiString:
				case DbType.StringFixedLength:
				case DbType.AnsiStringFixedLength:
					if (value is Guid || value is DateTime || value is bool)
						return Convert.ToString(value, CultureInfo.InvariantCulture);
					break;
			}
			return SqlValues.ToStorage(value);
		}
	}

	/// <summary>The parameters of a <see cref="StandInCommand"/>.</summary>
	public sealed class StandInParameterCollection : DbParameterCollection
	{
		private readonly List<StandInParameter> _items = new List<StandInParameter>();

		public override int Count => _items.Count;

		public override object SyncRoot => ((ICollection)_items).SyncRoot;

		public override int Add(object value)
		{
			// A null is added in this stub, unlike SqlParameterCollection, which throws
			// ArgumentNullException.
			_items.Add((StandInParameter)value);
			return _items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (var value in values)
				Add(value);
		}

		public override void Clear() => _items.Clear();

		public override bool Contains(object value) => _items.Contains(value as StandInParameter);

		public override bool Contains(string value) => IndexOf(value) >= 0;

		public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

		public override IEnumerator GetEnumerator() => _items.GetEnumerator();

		public override int IndexOf(object value) => _items.IndexOf(value as StandInParameter);

		public override int IndexOf(string parameterName)
		{
			var name = (parameterName ?? "").TrimStart('@');
			return _items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value) => _items.Insert(index, (StandInParameter)value);

		public override void Remove(object value) => _items.Remove(value as StandInParameter);

		public override void RemoveAt(int index) => _items.RemoveAt(index);

		public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOf(parameterName));

		protected override DbParameter GetParameter(int index) => _items[index];

		protected override DbParameter GetParameter(string parameterName)
		{
			var index = IndexOf(parameterName);
			if (index < 0)
				throw new IndexOutOfRangeException($"An SqlParameter with ParameterName '{parameterName}' is not contained by this SqlParameterCollection.");
			return _items[index];
		}

		protected override void SetParameter(int index, DbParameter value) => _items[index] = (StandInParameter)value;

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			var index = IndexOf(parameterName);
			// An unknown name adds the parameter in this stub, unlike SqlParameterCollection,
			// which throws IndexOutOfRangeException.
			if (index < 0)
				Add(value);
			else
				_items[index] = (StandInParameter)value;
		}
	}

	/// <summary>Fills a DataSet from a stand-in command (<see cref="DbDataAdapter"/>'s own filling over the stand-in's reader).</summary>
	public sealed class StandInDataAdapter : DbDataAdapter
	{
	}
}
