/*
 * Master-style alias join tagged with the INNER join type; argument parsing and alias placement
 * come unchanged from AliasJoinMasterFunction.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinMaster {

    internal class InnerAliasJoinMasterFunction : AliasJoinMasterFunction {

        #region Constructors and Destructor

        public InnerAliasJoinMasterFunction ( string name ) : base ( name ) {
            this.JoinType = "INNER";
        }

        #endregion
    }
}
