/*
 * SelectionViewWrapperBase is the abstract root for wrappers around a SelectionView: subclasses
 * must supply the name, icon and join tables, and may override the table-kind flags, child tables
 * and fields, table identifier and number, which default to false, empty arrays, a (0, 0)
 * identifier and 0. SelectionViewWrapperFactory picks the concrete wrapper for a
 * SelectionComponentTypeInfo.
 */
using System.ComponentModel;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.Selection.Common.Components;

namespace CyroTix.Selection.Common.Wrappers
{
	public abstract class SelectionViewWrapperBase : INotifyPropertyChanged, ISelectionWrapperChildrenContainer
	{
		public abstract string Name { get; }
		public abstract string Icon { get; }
		public abstract SelectionViewWrapper[] JoinTables { get; }
		public SelectionViewWrapperBase Parent { get; protected set; }
		public SelectionView InnerTable { get; protected internal set; }
		public string NamePlural { get; protected set; }
		public virtual bool IsObj { get { return false; } }
		public virtual bool IsCat { get { return false; } }
		public virtual bool IsUtr { get { return false; } }
		public virtual bool IsTr { get { return false; } }
		public virtual bool IsOtr { get { return false; } }
		/// <summary>
		/// A new empty array is returned on each call.
		/// </summary>
		public virtual SelectionViewWrapper[] ChildrenTables { get { return new SelectionViewWrapper[0]; } }
		/// <summary>
		/// Reports true whatever ChildrenTables and ChildrenFields hold.
		/// </summary>
		public bool HasChildren { get { return true; } }
		public virtual SelectionFieldWrapper[] ChildrenFields { get { return new SelectionFieldWrapper[0]; } }
		public virtual UniqueLhFieldIdentifier TableIdentifier { get { return new UniqueLhFieldIdentifier(0, 0); } }
		public virtual int TblNr { get { return 0; } }

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public static class SelectionViewWrapperFactory
	{
		public static SelectionViewWrapperBase Create(SelectionComponentTypeInfo selectionComponentTypeInfo)
		{
			// SelectionAllObjects gets its own wrapper; every other type builds a
			// SelectionViewWrapper on the main table, with null, "", 0 and false for the remaining
			// arguments.
			if(selectionComponentTypeInfo.GetSelectionComponentType() == SelectionComponentType.SelectionAllObjects)
			{
				return new SelectionOverAllObjectsWrapper();
			}
			return new SelectionViewWrapper(selectionComponentTypeInfo.GetMainTable(), null, "", 0, false);
		}
	}
}
