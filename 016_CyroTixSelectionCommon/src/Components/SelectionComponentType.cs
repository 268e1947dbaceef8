namespace CyroTix.Selection.Common.Components
{
	/// <summary>
	/// Kind of a selection component: a table selection (main table with optional join table),
	/// the pseudo table over all objects (999999), a combined selection (main table 0) or a free SQL selection.
	/// </summary>
	public enum SelectionComponentType
	{
		Matrix = 0,
		SelectionAllObjects = 1,
		CombiSelection = 2,
		FreeSqlSelection = 3
	}
}
