/*
 * Master-style alias join tagged with the RIGHT join type; argument parsing and alias placement
 * come unchanged from AliasJoinMasterFunction.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinMaster {

    internal class RightAliasJoinMasterFunction : AliasJoinMasterFunction {

        #region Constructors and Destructor

        public RightAliasJoinMasterFunction ( string name ) : base ( name ) {
            this.JoinType = "RIGHT";
        }

        #endregion
    }
}
