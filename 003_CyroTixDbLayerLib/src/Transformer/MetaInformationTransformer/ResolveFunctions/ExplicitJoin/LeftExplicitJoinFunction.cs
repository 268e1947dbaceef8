/*
 * An explicit join whose constructor fixes JoinType to LEFT, with argument parsing and constraint
 * handling inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoin
{
    internal class LeftExplicitJoinFunction : ExplicitJoinFunction
    {
        
        public LeftExplicitJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "LEFT";
        }

    }
}
