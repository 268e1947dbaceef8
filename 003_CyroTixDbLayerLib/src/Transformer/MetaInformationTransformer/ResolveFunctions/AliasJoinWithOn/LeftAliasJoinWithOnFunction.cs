/*
 * An alias join with an ON condition whose constructor fixes JoinType to LEFT, with all parsing
 * inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinWithOn
{
    internal class LeftAliasJoinWithOnFunction : AliasJoinWithOnFunction
    {
        
        public LeftAliasJoinWithOnFunction(string name)
            : base(name)
        {
            this.JoinType = "LEFT";
        }

    }
}
