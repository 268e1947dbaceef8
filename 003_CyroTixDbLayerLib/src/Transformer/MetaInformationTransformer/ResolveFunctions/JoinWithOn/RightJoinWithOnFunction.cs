/*
 * Sets JoinType to RIGHT, so the inherited switch emits "RIGHT JOIN " tokens.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinWithOn
{
    internal class RightJoinWithOnFunction: JoinWithOnFunction
    {
        public RightJoinWithOnFunction(string name) : base(name)
        {
            JoinType = "RIGHT";
        }
    }
}
