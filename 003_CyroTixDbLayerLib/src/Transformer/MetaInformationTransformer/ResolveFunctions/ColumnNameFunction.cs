/*
 * Resolves a ColumnName meta function into a column reference node. The first two arguments are
 * parsed as a table number and a field id, both are looked up in the DefDbWorld table definitions,
 * and the argument count then picks an overload. Two arguments give a plain field expression. A
 * third adds an IsNull default wrapped in a cast to the field's type. A fourth selects the parent
 * or child side of a DefDbUTrans table. An unknown table or field raises DefNotExistsException or
 * ColumnNotExistsException before any node is built.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public sealed class ColumnNameFunction : ColumnFunction
    {
        public ColumnNameFunction(string name)
          : base(name)
        {
        }

        /// <summary>
        /// All validation runs before dispatch, so every overload receives an existing table and
        /// field. More than four arguments fall to the default branch and throw
        /// MetaInformationException.
        /// </summary>
        public override Node Eval(SqlFunction lhSqlFunction)
        {
            if (lhSqlFunction.ArgumentsCount < 2)
                throw new MetaInformationException("Die ColumnName-Funktion erfordert min 2 Argummente");
            int result1;
            if (!int.TryParse(lhSqlFunction[0], out result1))
                throw new MetaInformationException("Erstes Argument der ColumnName-Funktion erwartet ein int");
            int result2;
            if (!int.TryParse(lhSqlFunction[1], out result2))
                throw new MetaInformationException("Zweites Argument der ColumnName-Funktion erwartet ein int");
            DefDb defDb;
            if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(result1, out defDb))
                throw new DefNotExistsException(result1);
            if (defDb.FieldsFId(result2) == null)
                throw new ColumnNotExistsException(defDb.TableNo, result2);
            if (!DefDbWorld.CreateDefDbWorld().Tables.ToList<KeyValuePair<int, DefDb>>().Exists(item => item.Key == int.Parse(lhSqlFunction[0])))
                throw new DefNotExistsException(int.Parse(lhSqlFunction[0]));
            switch (lhSqlFunction.ArgumentsCount)
            {
                case 2:
                    return ColumnNameFunction.CallFunction(defDb, result2);
                case 3:
                    return ColumnNameFunction.CallFunction(defDb, result2, lhSqlFunction[2]);
                case 4:
                    return ColumnNameFunction.CallFunction(defDb, result2, lhSqlFunction[2], lhSqlFunction[3]);
                default:
                    throw new MetaInformationException("Die ColumnName-Funktion erfordert min 2 Argummente");
            }
        }

        /// <summary>
        /// Builds a bare field expression from the field's column name, throwing
        /// ColumnNotExistsException if the field id is not defined on the table.
        /// </summary>
        private static Node CallFunction(DefDb defDb, int fk)
        {
            if (defDb.FieldsFId(fk) == null)
                throw new ColumnNotExistsException(defDb.TableNo, fk);
            return Structure.CreateFieldExprNode(defDb.FieldsFId(fk).ColumnName, null, null);
        }

        private static Node CallFunction(DefDb defDb, int fk, string defaultValue)
        {
            // The literal text "null" (not a C# null) means no default, and the plain column is
            // returned. Any other text, e.g. "0", yields IsNull(column, 0) cast to the field's
            // FieldType.
            if (!defaultValue.Equals("null"))
                return ColumnNameFunction.AddCastStatement(Structure.CreateIsNullFunctionNode(ColumnNameFunction.CallFunction(defDb, fk), defaultValue), defDb.FieldsFId(fk).FieldType, null);
            else
                return ColumnNameFunction.CallFunction(defDb, fk);
        }

        public static Node CallFunction(DefDb defDb, int fk, string defaultValue, string origin)
        {
            // Tables that are not DefDbUTrans ignore the origin argument and fall back to the
            // three-argument overload.
            if (!(defDb is DefDbUTrans))
                return ColumnNameFunction.CallFunction(defDb, fk, defaultValue);
            Field field;
            string str;
            // Origin is matched case-insensitively through ToLower. The chosen side's column name
            // gets a "P" or "C" prefix, so child field "Name" becomes "CName".
            switch (origin.ToLower())
            {
                case "parent":
                    field = ((DefDbUTrans)defDb).Parent.FieldsFId(fk);
                    str = "P";
                    break;
                case "child":
                    field = ((DefDbUTrans)defDb).Child.FieldsFId(fk);
                    str = "C";
                    break;
                default:
                    throw new FunctionArgumentException("Only 'Parent' or 'Child' as origin possible");
            }
            if (field == null)
                throw new ColumnNotExistsException(((DefDbUTrans)defDb).Parent.TableNo, fk);
            // Follows the same "null" rule as the three-argument overload, but uses the prefixed
            // name and casts to the chosen side's own field type.
            if (defaultValue.Equals("null"))
                return Structure.CreateFieldExprNode(str + field.ColumnName, null, null);
            else
                return ColumnNameFunction.AddCastStatement(Structure.CreateIsNullFunctionNode(Structure.CreateFieldExprNode(str + field.ColumnName, null, null), defaultValue), field.FieldType, null);
        }
    }
}
