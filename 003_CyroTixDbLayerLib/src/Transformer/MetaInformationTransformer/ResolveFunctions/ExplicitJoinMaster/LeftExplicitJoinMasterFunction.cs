/*
 * An explicit master join whose constructor fixes JoinType to LEFT, with argument parsing and
 * constraints inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoinMaster
{
    internal class LeftExplicitJoinMasterFunction : ExplicitJoinMasterFunction
    {
        
        public LeftExplicitJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "LEFT";
        }

    }
}
