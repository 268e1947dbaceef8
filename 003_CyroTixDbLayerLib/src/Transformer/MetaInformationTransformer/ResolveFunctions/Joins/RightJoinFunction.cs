/*
 * A join function whose constructor fixes JoinType to RIGHT and overrides nothing else.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins
{
    public class RightJoinFunction : JoinFunction
    {
        
        public RightJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "RIGHT";
        }

    }
}
