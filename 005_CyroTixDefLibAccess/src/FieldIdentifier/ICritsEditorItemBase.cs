/*
 * Gives an item a UniqueLhFieldIdentifier that callers can both read and replace.
 */
namespace CyroTix.DefLib.Access.FieldIdentifier {
	public interface ICritsEditorItemBase
	{
		UniqueLhFieldIdentifier FieldIdentifier { get; set; }
	}
}
