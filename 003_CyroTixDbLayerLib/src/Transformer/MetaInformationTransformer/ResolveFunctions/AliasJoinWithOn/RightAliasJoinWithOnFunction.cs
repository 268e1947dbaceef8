/*
 * An alias join with an ON condition whose constructor fixes JoinType to RIGHT, with all parsing
 * inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinWithOn
{
    internal class RightAliasJoinWithOnFunction : AliasJoinWithOnFunction
    {
        
        public RightAliasJoinWithOnFunction(string name)
            : base(name)
        {
            this.JoinType = "RIGHT";
        }

    }
}
