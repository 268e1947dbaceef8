/*
 * A variant of the explicit alias join in which every join starts from the first table and alias,
 * so all further tables attach to that one master table instead of forming a chain.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoin;
using System.Collections.Generic;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoinMaster
{
    internal class ExplicitAliasJoinMasterFunction : ExplicitAliasJoinFunction
    {
        public ExplicitAliasJoinMasterFunction(string name) : base(name)
        {
        }

        protected override void GenerateJoinInfos(SqlFunction lhSqlFunction)
        {
            this.ListOfJoinInfos = new System.Collections.Generic.List<IJoinInfo>();

            this.GenerateJoinInfo(int.Parse(lhSqlFunction[0]), lhSqlFunction[1], 
                int.Parse(lhSqlFunction[4]), int.Parse(lhSqlFunction[2]), lhSqlFunction[3], int.Parse(lhSqlFunction[5]));

            // Trace with 10 arguments: i = 0 joins table 0 (alias 1, field 8) to table 6 (alias 7,
            // field 9). Arguments 0 and 1 are reused on every iteration.
            for (int i = 0; i <= lhSqlFunction.ArgumentsCount - 4 - 6; i += 4)
            {
                GenerateJoinInfo(int.Parse(lhSqlFunction[0]), lhSqlFunction[1], 
                    int.Parse(lhSqlFunction[i + 8]), int.Parse(lhSqlFunction[i + 6]), lhSqlFunction[i + 7], int.Parse(lhSqlFunction[i + 9]));
            }
        }
    }
}
