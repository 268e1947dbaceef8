/*
 * A join function whose constructor fixes JoinType to LEFT and overrides nothing else.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins
{
    public class LeftJoinFunction : JoinFunction
    {
        
        public LeftJoinFunction(string name)
            : base(name)
        {
            this.JoinType = "LEFT";
        }

    }
}
