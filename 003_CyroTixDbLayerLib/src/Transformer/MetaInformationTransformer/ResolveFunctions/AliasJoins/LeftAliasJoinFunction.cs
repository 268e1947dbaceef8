/*
 * Chained alias join tagged with the LEFT join type; everything else comes from AliasJoinFunction.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoins {
    public class LeftAliasJoinFunction : AliasJoinFunction {

        #region Constructors and Destructor

        public LeftAliasJoinFunction ( string name ) : base ( name ) {
            this.JoinType = "LEFT";
        }

        #endregion
    }
}
