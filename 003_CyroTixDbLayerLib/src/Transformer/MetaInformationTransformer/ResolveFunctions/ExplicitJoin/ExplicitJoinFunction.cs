/*
 * Builds a join statement from arguments that give table numbers and join field ids, chaining each
 * new table to the previous one. Eval validates the count and registers the
 * DefDbObject/DefDbObjCat constraint resolvers once per instance. It then fills ListOfJoinInfos,
 * lets EvalJoinConstraints adjust the list and calls GenerateJoinStmt. The JoinInfo, LeftDefTable
 * and RightDefTable fields hold the join currently being built.
 */
using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoin
{
    internal class ExplicitJoinFunction : JoinFunction
    {

        public ExplicitJoinFunction(string name)
            : base(name)
        {
        }


        protected override void GenerateJoinInfos(SqlFunction lhSqlFunction)
        {
            this.ListOfJoinInfos = new List<IJoinInfo>();

            // Layout of the first join: 0 and 1 are the left and right table numbers and 2 and 3
            // their join field ids, which is why 1 and 2 appear swapped in the call.
            GenerateJoinInfo(int.Parse(lhSqlFunction[0]), int.Parse(lhSqlFunction[2]), int.Parse(lhSqlFunction[1]), int.Parse(lhSqlFunction[3]));

            // Each further group of three adds a table joined to the previous right table. Trace
            // with 7 arguments: the bound is 0, so i = 0 joins table argument 1 (field argument 5)
            // to table argument 4 (field argument 6). With 4 arguments the bound is -3 and only
            // the first join exists.
            for (int i = 0; i <= lhSqlFunction.ArgumentsCount - 4 - 3; i += 3)
            {
                GenerateJoinInfo(int.Parse(lhSqlFunction[i + 1]), int.Parse(lhSqlFunction[i + 5]), int.Parse(lhSqlFunction[i + 4]), int.Parse(lhSqlFunction[i + 6]));
            }
        }

        /// <summary>
        /// Creates a new JoinInfo, fills in table numbers and DbTable names from LeftDefTable and
        /// RightDefTable after CreateDefTables, and resolves one join column per side. The info is
        /// appended last, so an unknown field id throws before the info is listed.
        /// </summary>
        protected void GenerateJoinInfo(int leftDefTblNr, int leftDefTblJoinFk, int rightDefTblNr, int rightDefTblJoinFk)
        {
            this.JoinInfo = new JoinInfo();

            this.CreateDefTables(leftDefTblNr, rightDefTblNr);

            this.JoinInfo.LeftTableJoinFields = new List<string>();
            this.JoinInfo.LeftTableNr = this.LeftDefTable.TableNo;
            this.JoinInfo.LeftTableName = this.LeftDefTable.DbTable;

            this.JoinInfo.RightTableJoinFields = new List<string>();
            this.JoinInfo.RightTableNr = this.RightDefTable.TableNo;
            this.JoinInfo.RightTableName = this.RightDefTable.DbTable;

            this.SetJoinFields(leftDefTblJoinFk, rightDefTblJoinFk);

            this.ListOfJoinInfos.Add(this.JoinInfo);
        }


        protected void SetJoinFields(int leftTableJoinFk, int rightTableJoinFk)
        {
            // FieldsFId resolves a field id to a field. A null result raises
            // ColumnNotExistsException with that table number and id, and the left side is checked
            // first.
            if (this.LeftDefTable.FieldsFId(leftTableJoinFk) != null)
            {
                this.JoinInfo.LeftTableJoinFields.Add(this.LeftDefTable.FieldsFId(leftTableJoinFk).ColumnName);
            }
            else
            {
                throw new ColumnNotExistsException(this.LeftDefTable.TableNo, leftTableJoinFk);
            }

            if (this.RightDefTable.FieldsFId(rightTableJoinFk) != null)
            {
                this.JoinInfo.RightTableJoinFields.Add(this.RightDefTable.FieldsFId(rightTableJoinFk).ColumnName);
            }
            else
            {
                throw new ColumnNotExistsException(this.RightDefTable.TableNo, rightTableJoinFk);
            }
        }

        /// <summary>
        /// Join counts are 4, 7, 10 and so on (remainder 1 modulo 3); counts with remainder 2 from
        /// 5 up go to SetHiraFromArguments; every other count throws FunctionArgumentException.
        /// </summary>
        public override Node Eval(SqlFunction lhSqlFunction)
        {
            // Nur Hierarchie-Einstellungen
            if ((lhSqlFunction.ArgumentsCount % 3 == 2) && (lhSqlFunction.ArgumentsCount >= 3 + 2))
            {
                this.SetHiraFromArguments(lhSqlFunction);
            }

            // 1. Join-Info
            if ((lhSqlFunction.ArgumentsCount % 3 == 1) && (lhSqlFunction.ArgumentsCount >= 3 + 1))
            {
                //Join-Konstruktors
                if (!this.JoinConstraintsGenerated)
                {
                    this.GenerateJoinConstraints();
                }

                this.GenerateJoinInfos(lhSqlFunction);

                // The list is passed by ref, so EvalJoinConstraints may replace it before
                // GenerateJoinStmt reads it.
                this.EvalJoinConstraints(ref this.ListOfJoinInfos);

                return this.GenerateJoinStmt();
            }
            else
            {
                throw new FunctionArgumentException(this.Name);
            }
        }

        protected void GenerateJoinConstraints()
        {
            // Obj_Cat is registered before Cat_Obj; setting JoinConstraintsGenerated afterwards
            // stops a later Eval from adding duplicate resolvers.
            this.JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(new DelegateBasedJoinConstraintResolver.ResolveDelegate(this.Obj_Cat)));
            this.JoinConstraintResolverContainer.Add(new DelegateBasedJoinConstraintResolver(new DelegateBasedJoinConstraintResolver.ResolveDelegate(this.Cat_Obj)));

            this.JoinConstraintsGenerated = true;
        }

        /// <summary>
        /// Ignores the joinInfo argument and tests the LeftDefTable and RightDefTable instance
        /// fields; it is true only for a DefDbObjCat on the left and a DefDbObject on the right.
        /// </summary>
        protected override bool Cat_Obj(IJoinInfo joinInfo)
        {
            if ((this.LeftDefTable is DefDbObjCat) && (this.RightDefTable is DefDbObject))
                return true;
            return false;
        }

        /// <summary>
        /// The mirror of Cat_Obj, also read from the instance fields: true only for a DefDbObject
        /// on the left and a DefDbObjCat on the right.
        /// </summary>
        protected override bool Obj_Cat(IJoinInfo joinInfo)
        {
            if ((this.LeftDefTable is DefDbObject) && (this.RightDefTable is DefDbObjCat))
                return true;

            return false;
        }
    }
}
