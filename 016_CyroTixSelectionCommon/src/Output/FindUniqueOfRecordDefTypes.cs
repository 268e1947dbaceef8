namespace CyroTix.Selection.Common.Output
{
	/// <summary>
	/// Which level of a result row ExecutionResult.FindUniqueOfRecord looks for: the object/catalog, the
	/// transaction, the u- or o-transaction column, or the most (Lowest) or least (Highest) specific one found.
	/// </summary>
	public enum FindUniqueOfRecordDefTypes
	{
		ObjCat,
		Trans,
		Utrans,
		Otrans,
		Lowest,
		Highest
	}
}
