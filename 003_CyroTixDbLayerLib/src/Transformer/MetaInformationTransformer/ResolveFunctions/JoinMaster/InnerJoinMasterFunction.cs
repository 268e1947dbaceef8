/*
 * A master join whose constructor fixes JoinType to INNER, with all argument handling inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinMaster
{
    internal class InnerJoinMasterFunction : JoinMasterFunction
    {
        
        public InnerJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "INNER";
        }

    }
}
