/*
 * Join-with-on resolver that differs from its base only by setting the INNER join type.
 */
namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinWithOn
{
    internal class InnerJoinWithOnFunction : JoinWithOnFunction
    {
        public InnerJoinWithOnFunction(string name)
          : base(name)
        {
            this.JoinType = "INNER";
        }
    }
}
