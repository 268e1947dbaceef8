/*
 * An explicit alias join whose constructor fixes JoinType to RIGHT, with argument parsing and
 * statement building inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoin
{
    internal class RightExplicitAliasJoinFunction : ExplicitAliasJoinFunction
    {
        
        public RightExplicitAliasJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "RIGHT";
        }

    }
}
