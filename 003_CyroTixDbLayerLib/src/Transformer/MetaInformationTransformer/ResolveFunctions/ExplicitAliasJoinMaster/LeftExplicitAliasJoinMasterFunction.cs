/*
 * An explicit alias master join whose constructor fixes JoinType to LEFT, with argument parsing
 * and statement building inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoinMaster
{
    internal class LeftExplicitAliasJoinMasterFunction : ExplicitAliasJoinMasterFunction
    {
        
        public LeftExplicitAliasJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "LEFT";
        }

    }
}
