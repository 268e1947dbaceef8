/*
 * Resolves a Column meta function into a typed literal. It parses a table number and a field id,
 * looks the field up in DefDbWorld, and wraps the given value in a cast to that field's type.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class ColumnValueFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public ColumnValueFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction lhSqlFunction)
        {
            switch (lhSqlFunction.ArgumentsCount)
            {
                case 3:
                    return this.CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2]);
                case 4:
                    return this.CallFunction(lhSqlFunction[0], lhSqlFunction[1], lhSqlFunction[2], lhSqlFunction[3]);
                default:
                    throw new MetaInformationException("Die Column-Funktion erfordert mindestens 3 und max 4 Argummente");
            }
        }

        /// <summary>
        /// With three arguments, defaultValue stays null and the value is cast as is. A fourth
        /// argument first wraps it in IsNull(value, default). Non-numeric table or field ids throw
        /// FormatException from int.Parse.
        /// </summary>
        public Node CallFunction(string tblNr, string fk, string value, string defaultValue = null)
        {
            int key = int.Parse(tblNr);
            int num = int.Parse(fk);
            DefDb defDb;
            if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(key, out defDb))
                throw new DefNotExistsException(key);
            Field field = defDb.FieldsFId(num);
            if (field == null)
                throw new ColumnNotExistsException(defDb.TableNo, num);
            return ColumnFunction.AddCastStatement(defaultValue == null ? Structure.CreateValueNode(value) : Structure.CreateIsNullFunctionNode(Structure.CreateValueNode(value), defaultValue), field.FieldType, null);
        }
    }
}
