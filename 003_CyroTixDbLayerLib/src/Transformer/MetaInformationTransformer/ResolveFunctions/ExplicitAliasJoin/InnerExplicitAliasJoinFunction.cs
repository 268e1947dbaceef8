/*
 * An explicit alias join whose constructor fixes JoinType to INNER, with argument parsing and
 * statement building inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoin
{
    internal class InnerExplicitAliasJoinFunction : ExplicitAliasJoinFunction
    {
        
        public InnerExplicitAliasJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "INNER";
        }

    }
}
