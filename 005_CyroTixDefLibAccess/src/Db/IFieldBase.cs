/*
 * The shared base of IField, IViewField and IValue: one integer field id.
 */
namespace CyroTix.DefLib.Access.Db
{
	public interface IFieldBase
	{
		int FId { get; }
	}
}
