/*
 * The minimal contract for mobile view elements, which need only a multilingual Name.
 */
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Mobile
{
	public interface IMobileElement
	{
		MultiLangString Name { get; }
	}
}
