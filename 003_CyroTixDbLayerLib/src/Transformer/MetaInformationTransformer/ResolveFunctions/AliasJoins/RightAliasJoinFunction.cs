/*
 * Chained alias join tagged with the RIGHT join type; everything else comes from
 * AliasJoinFunction.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoins {
    public class RightAliasJoinFunction : AliasJoinFunction {

        #region Constructors and Destructor

        public RightAliasJoinFunction ( string name ) : base ( name ) {
            this.JoinType = "RIGHT";
        }

        #endregion
    }
}
