/*
 * Sets JoinType to LEFT, so the inherited switch emits "LEFT JOIN " tokens.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinWithOn
{
    internal class LeftJoinWithOnFunction: JoinWithOnFunction
    {
        public LeftJoinWithOnFunction(string name) : base(name)
        {
            JoinType = "LEFT";
        }
    }
}
