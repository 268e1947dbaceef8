/*
 * An explicit join whose constructor fixes JoinType to RIGHT, with argument parsing and constraint
 * handling inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoin
{
    internal class RightExplicitJoinFunction : ExplicitJoinFunction
    {
        
        public RightExplicitJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "RIGHT";
        }

    }
}
