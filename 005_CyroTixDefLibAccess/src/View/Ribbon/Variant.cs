/*
 * Read-only view of a core ribbon variant for property grids. Priority and Size read through to
 * the core object, and ToString joins them: priority 3 gives "3: " followed by the size's enum
 * name.
 */
using System.ComponentModel;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.View.Ribbon
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Variant
	{
		private Core.View.Ribbon.Variant VariantBase { get; }

		public Variant(Core.View.Ribbon.Variant variant)
		{
			VariantBase = variant;
		}

		public int Priority => VariantBase.Priority;

		[TypeConverter(typeof(EnumConverter))]
		public VariantSizes Size => VariantBase.Size;

		public override string ToString()
		{
			return Priority + ": " + Size;
		}
	}
}
