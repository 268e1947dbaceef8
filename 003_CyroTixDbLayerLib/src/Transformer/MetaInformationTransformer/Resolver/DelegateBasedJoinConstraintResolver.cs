using CyroTix.DbLayer.Lib.Parser;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    /// <summary>
    /// Join constraint resolver that hands the join description to a method; the method sets the
    /// join fields in place and returns whether it applied.
    /// </summary>
    public class DelegateBasedJoinConstraintResolver : JoinConstraintResolver
    {
        /// <summary>
        /// Sets the join fields of the description and returns true when it applies.
        /// </summary>
        public delegate bool ResolveDelegate(IJoinInfo joinInfo);

        readonly ResolveDelegate _resolve;

        public DelegateBasedJoinConstraintResolver(ResolveDelegate resolve)
        {
            _resolve = resolve;
        }

        public override bool Resolve(ref IJoinInfo joinInfo)
        {
            return _resolve(joinInfo);
        }
    }
}
