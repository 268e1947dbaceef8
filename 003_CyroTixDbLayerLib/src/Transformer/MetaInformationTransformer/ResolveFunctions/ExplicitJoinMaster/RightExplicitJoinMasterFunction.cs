/*
 * An explicit master join whose constructor fixes JoinType to RIGHT, with argument parsing and
 * constraints inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoinMaster
{
    internal class RightExplicitJoinMasterFunction : ExplicitJoinMasterFunction
    {
        
        public RightExplicitJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "RIGHT";
        }

    }
}
