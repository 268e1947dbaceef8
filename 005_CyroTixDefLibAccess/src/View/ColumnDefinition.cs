/*
 * Immutable copy of a core column definition's minimum width, maximum width, type and width,
 * marked for the framework serializer.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Serialization.Information;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
	[LanronoSerializable]
	public class ColumnDefinition
	{
		public int MinWidth { get; }
    public int MaxWidth { get; }
		public RowColType RowColType { get; }
		public int Width { get; }

		public ColumnDefinition(Core.View.ColumnDefinition columnDefinition)
		{
			this.MinWidth = columnDefinition.MinWidth;
			this.MaxWidth = columnDefinition.MaxWidth;
			this.RowColType = columnDefinition.RowColType;
			this.Width = columnDefinition.Width;
		}
	}
}
