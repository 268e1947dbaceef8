/*
 * Describes a database field: its FieldType, owning DefDb table, multilingual name, and related
 * field ids for language, currency and core.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Currency;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db
{
	public interface IField : IFieldBase
	{
		FieldType FieldType { get; }

		DefDb Table { get; }

		MultiLangString Name { get; }

		int GetLangFId();

		int GetCurrencyFId(LHCurrencies currency);

		int CoreFId { get; }
	}
}
