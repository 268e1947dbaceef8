/*
 * Pairs the field id inherited from IFieldBase with a CardItemUnit exposed through Unit.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Impl;

namespace CyroTix.DefLib.Access.View {
	public interface IValue : IFieldBase {
		CardItemUnit Unit { get; }
	}
}
