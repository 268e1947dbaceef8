/*
 * Extends the explicit join with a table alias for each side, so argument groups carry a table
 * number, an alias and a join field id. Each new table is chained to the previous right table.
 * Eval runs in the same order as the parent: constraint resolvers once per instance, then join
 * infos, then constraint evaluation, then the statement.
 */
using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoin;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoin
{
    internal class ExplicitAliasJoinFunction : ExplicitJoinFunction
    {
        public ExplicitAliasJoinFunction(string name)
            : base(name)
        {
        }

        protected override void GenerateJoinInfos(SqlFunction lhSqlFunction)
        {
            this.ListOfJoinInfos = new List<IJoinInfo>();

            // Layout of the first join: 0 is the left table, 1 the left alias, 2 the right table,
            // 3 the right alias, 4 the left field id and 5 the right field id.
            this.GenerateJoinInfo(int.Parse(lhSqlFunction[0]), lhSqlFunction[1], int.Parse(lhSqlFunction[4]),
                int.Parse(lhSqlFunction[2]), lhSqlFunction[3], int.Parse(lhSqlFunction[5]));

            // Trace with 10 arguments: the bound is 0, so i = 0 joins table 2 (alias 3, field 8)
            // to table 6 (alias 7, field 9). Six arguments give a negative bound and a single
            // join.
            for (int i = 0; i <= lhSqlFunction.ArgumentsCount - 6 - 4; i += 4)
            {
                this.GenerateJoinInfo(int.Parse(lhSqlFunction[i + 2]), lhSqlFunction[i + 3], int.Parse(lhSqlFunction[i + 8]),
                    int.Parse(lhSqlFunction[i + 6]), lhSqlFunction[i + 7], int.Parse(lhSqlFunction[i + 9]));
            }
        }

        /// <summary>
        /// Delegates to the four-parameter overload, which builds and lists a new JoinInfo, then
        /// stores both aliases on that same JoinInfo.
        /// </summary>
        protected void GenerateJoinInfo(int leftDefTblNr, string leftTableAlias, int leftDefTblJoinFk,
            int rightDefTblNr, string rightTableAlias, int rightDefTblJoinFk)
        {
            this.GenerateJoinInfo(leftDefTblNr, leftDefTblJoinFk, rightDefTblNr, rightDefTblJoinFk);

            this.JoinInfo.LeftTableAlias = leftTableAlias;
            this.JoinInfo.RightTableAlias = rightTableAlias;
        }

        /// <summary>
        /// Join counts are 6, 10, 14 and so on (remainder 2 modulo 4); counts with remainder 3 from
        /// 7 up go to SetHiraFromArguments; every other count throws FunctionArgumentException.
        /// </summary>
        public override Node Eval(SqlFunction lhSqlFunction)
        {
            // Nur Hierarchie-Einstellungen
            if ((lhSqlFunction.ArgumentsCount >= 6 + 1) && (lhSqlFunction.ArgumentsCount % 4 == 3))
            {
                this.SetHiraFromArguments(lhSqlFunction);
            }

            // 1. Join-Info
            if ((lhSqlFunction.ArgumentsCount >= 5 + 1) && (lhSqlFunction.ArgumentsCount % 4 == 2))
            {
                //Join-Konstruktors
                if (!this.JoinConstraintsGenerated)
                {
                    this.GenerateJoinConstraints();
                }

                this.GenerateJoinInfos(lhSqlFunction);

                this.EvalJoinConstraints(ref this.ListOfJoinInfos);

                return this.GenerateJoinStmt();
            }
            else
            {
                throw new FunctionArgumentException(this.Name);
            }
        }
    }
}
