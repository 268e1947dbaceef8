using System.Linq;

namespace CyroTix.Selection.Common.Components.Impl.Field
{
	/// <summary>Lookups in a selection's result columns.</summary>
	public static class FieldMapperExtensions
	{
		/// <summary>
		/// The entry of the result column with this name (the column's alias, which is its name
		/// while no alias is set); null when the selection has no such column.
		/// </summary>
		public static FieldMapEntry GetEntryByColumnName(this FieldMapper fieldMapper, string columnName)
		{
			return fieldMapper?.FirstOrDefault(entry => entry.ColumnNameAlias == columnName);
		}
	}
}
