/*
 * An explicit alias join whose constructor fixes JoinType to LEFT, with argument parsing and
 * statement building inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoin
{
    internal class LeftExplicitAliasJoinFunction : ExplicitAliasJoinFunction
    {
        
        public LeftExplicitAliasJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "LEFT";
        }

    }
}
