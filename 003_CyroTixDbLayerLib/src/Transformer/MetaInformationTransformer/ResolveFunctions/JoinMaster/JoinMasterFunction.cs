/*
 * Pairs the table number in the first argument with each later argument, making one join info per
 * pair through the three-parameter GenerateJoinInfo called with false.
 */
using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinMaster
{
    internal class JoinMasterFunction : JoinFunction
    {

        public JoinMasterFunction(string name)
            : base(name)
        {
        }


        protected override void GenerateJoinInfos(SqlFunction lhSqlFunction)
        {
            this.ListOfJoinInfos = new List<IJoinInfo>();

            // With 4 arguments this builds joins of 0 with 1, 0 with 2 and 0 with 3; a single
            // argument yields an empty list.
            for (int i = 1; i <= lhSqlFunction.ArgumentsCount - 1; i++)
            {
                GenerateJoinInfo(int.Parse(lhSqlFunction[0]), int.Parse(lhSqlFunction[i]), false);
            }
        }
    }
}
