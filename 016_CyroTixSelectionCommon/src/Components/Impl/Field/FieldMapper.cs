using System;
using System.Collections.Generic;

namespace CyroTix.Selection.Common.Components.Impl.Field
{
	/// <summary>The result columns of a selection, in column order.</summary>
	[Serializable]
	public class FieldMapper : List<FieldMapEntry>
	{
	}
}
