/*
 * Holds what a filter condition is compared against, which is one of three kinds: a literal string
 * value, another field, or another filter referenced by Guid. The CompareField and CompareFilter
 * setters keep those kinds exclusive by clearing the others once their own kind becomes active,
 * while setting CompareValue clears nothing. Setters raise PropertyChanged only when the new value
 * differs, and Equals and GetHashCode both treat a null value like an empty one.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using CyroTix.DbLayer.Lib;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.Selection.Common.Server.Data;
using CyroTix.Toolkit.PersonnelFunction;

namespace CyroTix.Selection.Common.Components.Impl
{
	[Serializable]
	[DebuggerDisplay("FilterComparisonObject: CompareValue='{CompareValue}', CompareField={CompareField}, UseCompareField={UseCompareField}, CompareFilter={CompareFilter}, UseCompareFilter={UseCompareFilter}")]
	public class FilterComparisonObject : INotifyPropertyChanged, ICloneable
	{
		private string _compareValue;
		private UniqueLhFieldIdentifier _compareField = new UniqueLhFieldIdentifier();
		private Guid _compareFilter = Guid.Empty;

		public FilterComparisonObject() { }

		public FilterComparisonObject( string compareValue )
		{
			this.CompareValue = compareValue;
			this.CompareField = new UniqueLhFieldIdentifier();
			this.CompareFilter = Guid.Empty;
		}

		public FilterComparisonObject( UniqueLhFieldIdentifier compareField )
		{
			this.CompareValue = null;
			this.CompareField = compareField;
			this.CompareFilter = Guid.Empty;
		}

		public FilterComparisonObject( Guid compareFilter )
		{
			this.CompareValue = null;
			this.CompareField = new UniqueLhFieldIdentifier();
			this.CompareFilter = compareFilter;
		}

		public string CompareValue
		{
			get { return _compareValue; }
			set
			{
				if( value == _compareValue )
					return;
				_compareValue = value;
				this.OnPropertyChanged( "CompareValue" );
			}
		}

		public UniqueLhFieldIdentifier CompareField
		{
			get { return _compareField; }
			set
			{
				if( value == _compareField )
					return;
				_compareField = value;
				this.OnPropertyChanged( "CompareField" );
				// Only a field whose MainTableNr is nonzero counts as in use, so assigning null or
				// a zero-table identifier leaves any value or filter in place.
				if( this.UseCompareField )
				{
					this.CompareValue = null;
					this.CompareFilter = Guid.Empty;
				}
			}
		}

		public bool UseCompareField
		{
			get { return this.CompareField != null && this.CompareField.MainTableNr != 0; }
		}

		public Guid CompareFilter
		{
			get { return _compareFilter; }
			set
			{
				if( value == _compareFilter )
					return;
				_compareFilter = value;
				this.OnPropertyChanged( "CompareFilter" );
				// A non-empty Guid makes the filter the active kind, so the literal value is
				// dropped and the field is replaced by a fresh identifier, each setter raising its
				// own change event if its value changes.
				if( this.UseCompareFilter )
				{
					this.CompareValue = null;
					this.CompareField = new UniqueLhFieldIdentifier();
				}
			}
		}

		public bool UseCompareFilter
		{
			get { return this.CompareFilter != Guid.Empty; }
		}

		[XmlIgnore]
		public FiltersetData SubSelectFiltersetData { get; set; }

		public void LoadSubSelectFilterData( CompareOperators compop, PersonnelFunction personnelFunction )
		{
		}

		public bool HasSomethingToCompareWith()
		{
			return this.UseCompareField || this.UseCompareFilter || !string.IsNullOrEmpty( this.CompareValue );
		}

		/// <summary>
		/// A null template yields an object comparing against the empty string, which
		/// HasSomethingToCompareWith reports as having nothing to compare with.
		/// </summary>
		public static FilterComparisonObject Create( FilterComparisonObject template )
		{
			if( template == null )
				return new FilterComparisonObject( "" );
			return (FilterComparisonObject)template.Clone();
		}

		[field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged( string prop )
		{
			if( this.PropertyChanged != null )
				this.PropertyChanged( this, new PropertyChangedEventArgs( prop ) );
		}

		public override bool Equals( object obj )
		{
			var other = obj as FilterComparisonObject;
			bool equal = other != null;
			// Null and empty values count as equal, so an object built with "" equals one whose
			// value is null when field and filter also match.
			if( string.IsNullOrEmpty( this.CompareValue ) )
				equal = equal && string.IsNullOrEmpty( other.CompareValue );
			else
				equal = equal && this.CompareValue.Equals( other.CompareValue );
			equal = equal && ((object)this.CompareField).Equals( other.CompareField );
			equal = equal && this.CompareFilter.Equals( other.CompareFilter );
			return equal;
		}

		public override int GetHashCode()
		{
			// Null is hashed like the empty string to stay consistent with Equals, which treats
			// the two alike.
			int valueHash = this.CompareValue == null ? "".GetHashCode() : this.CompareValue.GetHashCode();
			return valueHash ^ ((object)this.CompareField).GetHashCode() ^ this.CompareFilter.GetHashCode();
		}

		public object Clone()
		{
			// The copy shares the same CompareField and SubSelectFiltersetData instances instead
			// of copying them; initializer order matters because CompareFilter, set last, resets
			// the field when it is non-empty.
			return new FilterComparisonObject
			{
				CompareField = this.CompareField,
				CompareValue = this.CompareValue,
				CompareFilter = this.CompareFilter,
				SubSelectFiltersetData = this.SubSelectFiltersetData
			};
		}

		public override string ToString()
		{
			// When more than one kind is set, the field is shown first, then the filter, then the
			// value.
			if( this.UseCompareField )
				return string.Format( "CompareField: {0}", this.CompareField );
			if( this.UseCompareFilter )
				return string.Format( "CompareFilter: {0}", this.CompareFilter );
			return "CompareValue: '" + this.CompareValue + "'";
		}
	}
}
