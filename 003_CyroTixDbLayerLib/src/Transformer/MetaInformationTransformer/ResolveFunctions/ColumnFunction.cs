/*
 * Resolves the Column meta function into a column reference node for a field of a numbered table
 * definition, optionally wrapped in ISNULL and a CAST. Eval and EvalWithOutException pick a
 * CallFunction overload by argument count, from 2 to 5. The four-parameter overload looks up the
 * table and the field, and falls back to two fixed special field numbers that have their own
 * column names. The five-parameter overload reuses it to build the value node, wraps that node
 * with a default value, and casts it by field type through AddCastStatement, which other code in
 * the assembly can also call.
 */
using System;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using Structure = CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class ColumnFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public ColumnFunction(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Text-like types (String, Memo, DefCat, Image) are returned uncast. Every other listed
        /// type is wrapped in a CAST to a matching SQL type. Any type not listed, including None,
        /// throws ArgumentException.
        /// </summary>
        static internal Node AddCastStatement(Node castArgument, FieldType fieldType, string columnAlias = null) {
            Node castRoot;
            switch (fieldType) {
                case FieldType.String:
                case FieldType.Memo:
                case FieldType.DefCat:
                case FieldType.Image:
                    castRoot = castArgument;
                    break;
                case FieldType.Date:
                    castRoot = Structure.Structure.CreateCastFunctionNode(castArgument, new Node(NodeIdent.DateTimeToken, "DATETIME"));
                    break;
                case FieldType.Number:
                case FieldType.SmallNumber:
                case FieldType.AutoIncrement:
                    castRoot = Structure.Structure.CreateCastFunctionNode(castArgument, new Node(NodeIdent.BigIntToken, "BIGINT"));
                    break;
                case FieldType.Decimal:
                case FieldType.Currency:
                    castRoot = Structure.Structure.CreateCastFunctionNode(castArgument, new Node(NodeIdent.FloatToken, "FLOAT"));
                    break;
                case FieldType.Guid:
                    castRoot = Structure.Structure.CreateCastFunctionNode(castArgument, new Node(NodeIdent.UniqueIdentifierToken, "UNIQUEIDENTIFIER"));
                    break;
                case FieldType.Binary:
                    castRoot = Structure.Structure.CreateCastFunctionNode(castArgument, new Node(NodeIdent.VarBinaryToken, "VARBINARY(MAX)")); 
                    break;
                case FieldType.Bool:
                    castRoot = Structure.Structure.CreateCastFunctionNode(castArgument, new Node(NodeIdent.BitToken, "BIT"));
                    break;
                default:
                    throw new ArgumentException("Unknown Fieldtype !!!");
            }

            // When no cast applies, the AS token and the alias are appended to the caller's
            // castArgument node itself rather than to a new wrapper.
            if (columnAlias != null) {
                castRoot.AddChild(NodeIdent.AsToken, "AS ");
                castRoot.AddChild(Structure.Structure.CreateColumnAliasNode(columnAlias));
            }
            return castRoot;
        }

        /// <summary>
        /// Argument positions map one to one onto the CallFunction parameters: table number, field
        /// number, table alias, column alias, default value.
        /// </summary>
        public override Node Eval(SqlFunction lhSqlFunction) {
            switch (lhSqlFunction.ArgumentsCount) {
                case 2:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1]);
                case 3:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2]);
                case 4:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], lhSqlFunction[3]);
                case 5:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], lhSqlFunction[3], lhSqlFunction[4]);
                default:
                    throw new MetaInformationException("Die Column-Funktion erfordert mindestens 2 und max 5 Argummente");
            }
        }

        /// <summary>
        /// Dispatches the same way as Eval and throws the same MetaInformationException for counts
        /// outside 2 to 5.
        /// </summary>
        public Node EvalWithOutException(SqlFunction lhSqlFunction) {
            switch (lhSqlFunction.ArgumentsCount) {
                case 2:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1]);
                case 3:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2]);
                case 4:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], lhSqlFunction[3]);
                case 5:
                    return CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], lhSqlFunction[3], lhSqlFunction[4]);
                default:
                    throw new MetaInformationException("Die Column-Funktion erfordert mindestens 2 und max 5 Argummente");
            }
        }

        /// <summary>
        /// The literal text "null" becomes a real null, so a caller can skip the table alias while
        /// still passing a column alias in the fourth position.
        /// </summary>
        Node CallFunction(string tblNr, string fk, string tblAlias = null, string columnAlias = null) {
            if (tblAlias == "null")
                tblAlias = null;

            if (columnAlias == "null")
                columnAlias = null;

            int tableNumber = int.Parse(tblNr);
            int fieldNumber = int.Parse(fk);

            // TryGetValue lets a missing table number surface as DefNotExistsException. The
            // int.Parse calls above throw FormatException on non-numeric text.
            DefDb table;
			if (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNumber, out table) == false)
				throw new DefNotExistsException(tableNumber);
            
            Field field = table.FieldsFId(fieldNumber);
            if (field != null)
                return Structure.Structure.CreateFieldExprNode(field.ColumnName, tblAlias ?? table.DbTable, columnAlias);

            // A field number not defined on the table may still be one of the special numbers in
            // ColNameBySpecialFk. An empty result means it is neither, and
            // ColumnNotExistsException follows.
            string specialSqlFieldNodeValue = ColNameBySpecialFk(fieldNumber);
			if (string.IsNullOrEmpty(specialSqlFieldNodeValue))
				throw new ColumnNotExistsException(table.TableNo, fieldNumber);
            
            return Structure.Structure.CreateFieldExprNode(specialSqlFieldNodeValue, tblAlias ?? table.DbTable, columnAlias);
        }

        /// <summary>
        /// The value node is built without a column alias, so the alias is placed after the
        /// CreateIsNullFunctionNode wrapper and the cast. For a Number field the result is a BIGINT
        /// cast of the defaulted value, followed by AS and the alias.
        /// </summary>
        Node CallFunction(string tblNr, string fk, string tblAlias, string columnAlias, string defaultValue) {
            if (tblAlias == "null")
                tblAlias = null;

            if (columnAlias == "null")
                columnAlias = null;

            Node valueNode = CallFunction(tblNr, fk, tblAlias);

            int tableNumber = int.Parse(tblNr);
            int fieldNumber = int.Parse(fk);

            DefDb table;
            if (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNumber, out table) == false)
                throw new DefNotExistsException(tableNumber);

            // The lookup is repeated only to learn the field type, which chooses the cast.
            Field field = table.FieldsFId(fieldNumber);
            if (field != null)
                return AddCastStatement(Structure.Structure.CreateIsNullFunctionNode(valueNode, defaultValue), field.FieldType, columnAlias);

            // Special field numbers have no definition entry, so their type comes from
            // FieldTypeBySpecialFk. Both known numbers map to Number and therefore to a BIGINT
            // cast.
            FieldType specialSqlFieldNodeValue = FieldTypeBySpecialFk(fieldNumber);
            if (specialSqlFieldNodeValue == FieldType.None)
                throw new ColumnNotExistsException(table.TableNo, fieldNumber);

            return AddCastStatement(Structure.Structure.CreateIsNullFunctionNode(valueNode, defaultValue), specialSqlFieldNodeValue, columnAlias);
        }

        /// <summary>
        /// Returns an empty string for any number other than the two handled, which the caller
        /// treats as no such column.
        /// </summary>
        static string ColNameBySpecialFk(int fk) {
            switch (fk) {
                case 1000:
                    return "Z1";
                case 5500:
                    return "M0";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Covers the same numbers as ColNameBySpecialFk. It returns None for any other number, and
        /// the caller turns that into ColumnNotExistsException.
        /// </summary>
        static FieldType FieldTypeBySpecialFk(int fk) {
            switch (fk) {
                case 1000:
                    return FieldType.Number;
                case 5500:
                    return FieldType.Number;
                default:
                    return FieldType.None;
            }
        }
    }
}
