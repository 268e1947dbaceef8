/*
 * Adds to the field id the underlying database Field, a multilingual name and tooltip, a catalog
 * source field id and a DisplayTypes value.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
	/// <summary>
	/// Eine Spalte eines Berichtes.
	/// </summary>
	public interface IViewField : IFieldBase {
		Field DbField { get; }

		MultiLangString Name { get; }

		MultiLangString Tooltip { get; }

		int CatalogSourceFId { get; }

		DisplayTypes DisplayType { get; }
	}
}
