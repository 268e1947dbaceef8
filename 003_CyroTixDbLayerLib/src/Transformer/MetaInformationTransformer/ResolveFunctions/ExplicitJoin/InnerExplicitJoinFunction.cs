/*
 * An explicit join whose constructor fixes JoinType to INNER, with argument parsing and constraint
 * handling inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoin
{
    internal class InnerExplicitJoinFunction : ExplicitJoinFunction
    {
        
        public InnerExplicitJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "INNER";
        }

    }
}
