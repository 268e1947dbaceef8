namespace CyroTix.DefLib.Access.FieldIdentifier {
	/// <summary>
	/// Selectable field in the field picker: its caption, an icon key and the identifier that
	/// names the field across tables.
	/// </summary>
	public interface ISelectionFieldWrapper
	{
		string Name { get; }

		/// <summary>
		/// Key of the icon to show; null when the field has none.
		/// </summary>
		string Icon { get; }

		UniqueLhFieldIdentifier FieldIdentifier { get; }
	}
}
