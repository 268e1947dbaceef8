/*
 * A master join whose constructor fixes JoinType to LEFT, with all argument handling inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinMaster
{
    internal class LeftJoinMasterFunction : JoinMasterFunction
    {
        
        public LeftJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "LEFT";
        }

    }
}
