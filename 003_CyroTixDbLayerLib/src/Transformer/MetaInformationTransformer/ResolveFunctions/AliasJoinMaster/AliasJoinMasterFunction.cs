/*
 * Builds star-shaped joins. Arguments 0 and 1 hold the master table's number and alias, and each
 * later number/alias pair is joined to that master instead of to the pair before it.
 */
#region

using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoins;

#endregion

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinMaster {

    internal class AliasJoinMasterFunction : AliasJoinFunction {

        #region Constructors and Destructor

        public AliasJoinMasterFunction ( string name ) : base ( name ) { }


        #endregion

        #region Functions

        protected override void GenerateJoinInfos ( SqlFunction lhSqlFunction ) {
            // Reset Joins
            this.ListOfJoinInfos = new List<IJoinInfo> ();

            // Example: with six arguments, i takes the values 2 and 4, so the master is joined to
            // the table at argument 2 and to the table at argument 4.
            for ( int i = 2; i < lhSqlFunction.ArgumentsCount; i = i + 2 ) {
                GenerateJoinInfo ( int.Parse ( lhSqlFunction[0] ) ,
                                   lhSqlFunction[1] ,
                                   int.Parse ( lhSqlFunction[i] ) ,
                                   lhSqlFunction[i + 1] );
            }
        }

        #endregion
    }
}
