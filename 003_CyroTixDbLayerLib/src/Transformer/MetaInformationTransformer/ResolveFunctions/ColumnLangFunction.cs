/*
 * Resolves the ColumnLang meta function into a column reference that follows the session's data
 * language and active currency. Eval maps two to five arguments onto CallFunction, which requires
 * the field to exist. CallFunction picks the column in priority order: a language column for
 * multilingual fields, then a currency-specific column, then the field's own column.
 */
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using Structure = CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public sealed class ColumnLangFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public ColumnLangFunction(string name)
            : base(name)
        {
        }

        public override Node Eval(SqlFunction lhSqlFunction) {
            switch (lhSqlFunction.ArgumentsCount) {
                case 2:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], null, null, null);
                case 3:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], null, null);
                case 4:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], lhSqlFunction[3], null);
                case 5:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], lhSqlFunction[3], lhSqlFunction[4]);
                default:
                    throw new MetaInformationException("Die ColumnLang-Funktion erfordert mindestens 2 und max 5 Argummente");
            }
        }

        /// <summary>
        /// Uses the same "null" handling and lookup as the Column function, but with no fallback to
        /// special field numbers, so any unknown field throws ColumnNotExistsException.
        /// </summary>
        Node CallFunction(string tblNr, string fk, string tblAlias = null, string columnAlias = null, string asNeeded = null) {
            if (tblAlias == "null")
                tblAlias = null;

            if (columnAlias == "null")
                columnAlias = null;

            int tableNumber = int.Parse(tblNr);
            int fieldNumber = int.Parse(fk);

            DefDb table;
            if (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNumber, out table) == false)
                throw new DefNotExistsException(tableNumber);

            Field field = table.FieldsFId(fieldNumber);
            if (field == null)
                throw new ColumnNotExistsException(table.TableNo, fieldNumber);

            // The language column name is L, then the field's CoreFId, then the data language
            // number; for example, CoreFId 17 with language 2 gives L172. An empty language number
            // falls through to the later cases.
            if (field.IsMultiLang && !string.IsNullOrEmpty(LangHelper.DataLangNo))
                return Structure.Structure.CreateFieldExprNode("L" + field.CoreFId + LangHelper.DataLangNo, tblAlias ?? table.DbTable, columnAlias);

            // The thread's security token decides the currency. Only Currency fields are
            // redirected, and only when the active currency differs from the main one. If the
            // table has no field for that currency's id, the base column is used.
            SecurityToken token = SecurityToken.FromThread();
            if (field.FieldType == FieldType.Currency && token.MainCurrency != token.ActiveCurrency) {
                Field currencyField = table.FieldsFId(field.GetCurrencyFId(token.ActiveCurrency));
                if (currencyField != null) {
                    return Structure.Structure.CreateFieldExprNode(currencyField.ColumnName, tblAlias ?? table.DbTable, columnAlias);
                }
            }

            return Structure.Structure.CreateFieldExprNode(field.ColumnName, tblAlias ?? table.DbTable, columnAlias);
        }
    }
}
