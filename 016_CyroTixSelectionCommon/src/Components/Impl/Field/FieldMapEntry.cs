/*
 * Describes one column of a field map: its database column name, display label and data type, plus
 * presentation settings such as alias, sort, width, visibility and aggregation. Only SortDirection
 * and Width raise PropertyChanged when set, so bindings see changes to those two alone and the
 * other properties change silently. TableLabel, IsOTransField and GetField each build a fresh
 * UniqueLhFieldIdentifier from ColumnName on every call, so they always follow the current
 * ColumnName.
 */
using System;
using System.ComponentModel;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Enum;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Selection.Common.Components.Impl.Field
{
    [Serializable] public class FieldMapEntry : ICloneable, INotifyPropertyChanged
    {
        private ListSortDirection? _sortDirection;
        private string _columnNameAlias;
        private double _width;

	    public FieldMapEntry() { }

		public FieldMapEntry( string columnName, string label, FieldType fieldtype)
		{
			this.ColumnName = columnName;
			this.Label = label;
			this.DataType = fieldtype;
		}

		public bool ReturnAliasOnly { get; set; }
		public string Label { get; set; }
		public string ColumnName { get; set; }
		/// <summary>
		/// Falls back to ColumnName while no alias is set, so with ColumnName "KD" and no alias
		/// this returns "KD"; assigning null brings back that fallback.
		/// </summary>
		public string ColumnNameAlias
		{
			get
			{
				return (_columnNameAlias ?? this.ColumnName);
			}
			set
			{
				_columnNameAlias = value;
			}
		}

		public FieldType DataType { get; set; }
		public FormatFunction FormatFunction { get; set; }
		public bool IsSelectedColumn { get; set; }
		public AggregateFunction AggregateFunction { get; set; }
		public AggregateFunction PivotFunction { get; set; }

		public ListSortDirection? SortDirection
		{
			get { return _sortDirection; }
			set
			{
				_sortDirection = value;
				this.OnPropertyChanged( "SortDirection" );
			}
		}
		public int SortPriority { get; set; }
		public bool CalendarVisible { get; set; }
        public bool MonitorlistInvisible { get; set; }
	    public bool IsHeaderInMobile { get; set; }
		public int TextWrapping { get; set; }
	    public string DataLanguage { get; set; }
	    public int DataCurrency { get; set; }
	    public ChartAxis ChartAxis { get; set; }
		public string TableLabel
		{
			get
			{
				var identifier = new UniqueLhFieldIdentifier(this.ColumnName);
				return identifier.FieldTableName;
			}
		}

		public bool IsOTransField
		{
			get
			{
				var identifier = new UniqueLhFieldIdentifier(this.ColumnName);
				return identifier.IsOTransField;
			}
		}

		public int VisibleIndex { get; set; }
		public double Width
		{
			get { return _width; }
			set
			{
				_width = value;
				this.OnPropertyChanged("Width");
			}
		}
		public int FId { get; set; }
		public int TableNo { get; set; }
        public bool IsUnvisible { get; set; }

		/// <summary>
		/// NonSerialized on the backing field keeps subscribers out of the serialized entry.
		/// </summary>
		[field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
		{
			if( this.PropertyChanged != null )
				this.PropertyChanged( this, new PropertyChangedEventArgs( name ) );
		}

		/// <summary>
		/// Copies only ColumnName, Label and DataType through the three-argument constructor, so
		/// alias, sort, width, visibility and the other settings start at their defaults in the
		/// copy.
		/// </summary>
		public object Clone()
		{
			return new FieldMapEntry( this.ColumnName, this.Label, this.DataType );
		}

		public override string ToString()
		{
			return this.ColumnName + " :: " + this.Label;
		}

		public CyroTix.DefLib.Access.Db.Field GetField()
		{
			var identifier = new UniqueLhFieldIdentifier(this.ColumnName);
			return identifier.Field(true);
		}
	}
}
