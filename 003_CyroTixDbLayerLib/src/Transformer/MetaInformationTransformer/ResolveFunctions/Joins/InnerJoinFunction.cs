/*
 * Join function that sets the inherited JoinType to INNER when it is constructed.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins
{
    public class InnerJoinFunction : JoinFunction
    {
        public InnerJoinFunction(string name) : base(name)
        {
            JoinType = "INNER";
        }
    }
}
