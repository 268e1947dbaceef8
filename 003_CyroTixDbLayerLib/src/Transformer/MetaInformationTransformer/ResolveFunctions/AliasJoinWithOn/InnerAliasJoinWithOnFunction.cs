/*
 * An alias join with an ON condition whose constructor fixes JoinType to INNER, with all parsing
 * inherited.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinWithOn
{
    internal class InnerAliasJoinWithOnFunction : AliasJoinWithOnFunction
    {
        
        public InnerAliasJoinWithOnFunction(string name)
            : base(name)
        {
            this.JoinType = "INNER";
        }

    }
}
