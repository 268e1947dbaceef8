/*
 * A master join whose constructor fixes JoinType to RIGHT, with all argument handling inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinMaster
{
    internal class RightJoinMasterFunction : JoinMasterFunction
    {
        
        public RightJoinMasterFunction(string name)
            : base(name)
        {
            this.JoinType = "RIGHT";
        }

    }
}
