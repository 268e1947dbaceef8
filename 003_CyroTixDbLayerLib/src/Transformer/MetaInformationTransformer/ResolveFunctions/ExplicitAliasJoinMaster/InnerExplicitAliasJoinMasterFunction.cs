/*
 * An explicit alias master join whose constructor fixes JoinType to INNER, with argument parsing
 * and statement building inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoinMaster
{
    internal class InnerExplicitAliasJoinMasterFunction : ExplicitAliasJoinMasterFunction
    {
        
        public InnerExplicitAliasJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "INNER";
        }

    }
}
