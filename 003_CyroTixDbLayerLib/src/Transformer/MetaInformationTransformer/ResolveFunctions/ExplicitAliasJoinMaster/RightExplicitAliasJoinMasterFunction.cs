/*
 * An explicit alias master join whose constructor fixes JoinType to RIGHT, with argument parsing
 * and statement building inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoinMaster
{
    internal class RightExplicitAliasJoinMasterFunction : ExplicitAliasJoinMasterFunction
    {
        
        public RightExplicitAliasJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "RIGHT";
        }

    }
}
