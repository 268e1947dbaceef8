using System;
using System.Globalization;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Selection.Common.Components
{
	/// <summary>
	/// Identifies which tables a selection component (selection, fieldset, outputset, filterset) belongs to.
	/// Main table 0 is a combined selection, 999999 the pseudo table over all objects.
	/// ToString gives "type:main:trans"; the string constructor reads it back.
	/// </summary>
	[Serializable]
	public class SelectionComponentTypeInfo : ICloneable
	{
		/// <summary>Table number of the pseudo table over all objects and catalogs.</summary>
		public const int AllObjectsTableNo = 999999;

		private readonly SelectionComponentType _type;
		private readonly int _mainTable;
		private readonly int _transTable;

		public SelectionComponentTypeInfo(int mainTable, int transTable)
		{
			_mainTable = mainTable;
			_transTable = transTable;
			_type = mainTable == AllObjectsTableNo ? SelectionComponentType.SelectionAllObjects
				: mainTable == 0 ? SelectionComponentType.CombiSelection
				: SelectionComponentType.Matrix;
		}

		public SelectionComponentTypeInfo(SelectionComponentType type)
		{
			_type = type;
			_mainTable = type == SelectionComponentType.SelectionAllObjects ? AllObjectsTableNo : 0;
		}

		/// <summary>Reads the form written by ToString ("type:main:trans").</summary>
		public SelectionComponentTypeInfo(string value)
		{
			var parts = value.Split(':');
			if (parts.Length != 3)
				throw new FormatException("Invalid SelectionComponentTypeInfo: " + value);
			_type = (SelectionComponentType)Enum.Parse(typeof(SelectionComponentType), parts[0]);
			_mainTable = int.Parse(parts[1], CultureInfo.InvariantCulture);
			_transTable = int.Parse(parts[2], CultureInfo.InvariantCulture);
		}

		public SelectionComponentType GetSelectionComponentType() { return _type; }

		public int GetMainTable() { return _mainTable; }

		public int GetTransTable() { return _transTable; }

		/// <summary>
		/// Display name of the type: the table names (main / join) for a table selection, else the name of the kind.
		/// </summary>
		public string GetSeltypeName()
		{
			switch (_type)
			{
				case SelectionComponentType.FreeSqlSelection: return LangHelper.T("Freie SQL-Selektion");
				case SelectionComponentType.CombiSelection: return LangHelper.T("Kombinierte Selektion");
				case SelectionComponentType.SelectionAllObjects: return LangHelper.T("5404#Alle Objekte und Kataloge");
			}
			var name = TableName(_mainTable);
			return _transTable == 0 ? name : name + " / " + TableName(_transTable);
		}

		private static string TableName(int tableNo)
		{
			var view = DefUtils.ViewWorld().Tables(tableNo);
			return view != null ? view.Name.ToString() : tableNo.ToString(CultureInfo.InvariantCulture);
		}

		public object Clone() { return new SelectionComponentTypeInfo(ToString()); }

		public override bool Equals(object obj)
		{
			var other = obj as SelectionComponentTypeInfo;
			return other != null && other._type == _type && other._mainTable == _mainTable && other._transTable == _transTable;
		}

		public override int GetHashCode() { return ((int)_type * 397 ^ _mainTable) * 397 ^ _transTable; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", _type, _mainTable, _transTable);
		}
	}
}
