namespace CyroTix.DefLib.Access.FieldIdentifier {
	/// <summary>
	/// Node of the field picker tree that may hold child tables or fields.
	/// </summary>
	public interface ISelectionWrapperChildrenContainer
	{
		/// <summary>
		/// True when the node can be expanded.
		/// </summary>
		bool HasChildren { get; }
	}
}
