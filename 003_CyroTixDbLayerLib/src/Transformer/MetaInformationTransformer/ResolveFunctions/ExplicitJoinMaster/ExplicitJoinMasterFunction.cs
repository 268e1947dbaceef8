/*
 * A variant of the explicit join in which every join's left table is argument 0, so the joins form
 * a star around one master table instead of a chain.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoin;
using System.Collections.Generic;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoinMaster
{
    internal class ExplicitJoinMasterFunction : ExplicitJoinFunction
    {
        public ExplicitJoinMasterFunction(string name) : base(name)
        {
        }

        protected override void GenerateJoinInfos(SqlFunction lhSqlFunction)
        {
            this.ListOfJoinInfos = new System.Collections.Generic.List<IJoinInfo>();

            this.GenerateJoinInfo(int.Parse(lhSqlFunction[0]), int.Parse(lhSqlFunction[2]), int.Parse(lhSqlFunction[1]), int.Parse(lhSqlFunction[3]));

            // Trace with 7 arguments: i = 0 joins table 0 (field argument 5) to table argument 4
            // (field argument 6); 4 arguments yield only the first join.
            for (int i = 0; i <= lhSqlFunction.ArgumentsCount - 3 - 4; i += 3)
            {
                GenerateJoinInfo(int.Parse(lhSqlFunction[0]), int.Parse(lhSqlFunction[i+5]), int.Parse(lhSqlFunction[i + 4]), int.Parse(lhSqlFunction[i + 6]));
            }
        }
    }
}
