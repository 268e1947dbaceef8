/*
 * A read-only multilingual pair made of a name and a tooltip text.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View {
	public interface ILabel {
		MultiLangString Name { get; }

		MultiLangString Tooltip { get; }
	}
}
