/*
 * Chained alias join tagged with the INNER join type; everything else comes from
 * AliasJoinFunction.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoins {
    public class InnerAliasJoinFunction : AliasJoinFunction {

        #region Constructors and Destructor

        public InnerAliasJoinFunction ( string name ) : base ( name ) {
            this.JoinType = "INNER";
        }

        #endregion
    }
}
