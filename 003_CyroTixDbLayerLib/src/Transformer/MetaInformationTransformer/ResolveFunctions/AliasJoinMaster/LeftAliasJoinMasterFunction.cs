/*
 * Master-style alias join tagged with the LEFT join type; argument parsing and alias placement
 * come unchanged from AliasJoinMasterFunction.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinMaster {

    internal class LeftAliasJoinMasterFunction : AliasJoinMasterFunction {

        #region Constructors and Destructor

        public LeftAliasJoinMasterFunction ( string name ) : base ( name ) {
            this.JoinType = "LEFT";
        }

        #endregion
    }
}
