using CyroTix.DbLayer.Lib.Parser;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    /// <summary>
    /// Base of the join constraint resolvers: Resolve fills in (or replaces) the join description
    /// and returns true when it applies to the pair of tables.
    /// </summary>
    public abstract class JoinConstraintResolver : IJoinConstraintResolver
    {
        public abstract bool Resolve(ref IJoinInfo joinInfo);
    }
}
