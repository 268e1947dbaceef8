/*
 * An explicit master join whose constructor fixes JoinType to INNER, with argument parsing and
 * constraints inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoinMaster
{
    internal class InnerExplicitJoinMasterFunction : ExplicitJoinMasterFunction
    {
        
        public InnerExplicitJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "INNER";
        }

    }
}
