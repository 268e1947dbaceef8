using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Parser;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    /// <summary>
    /// Ordered list of join constraint resolvers; the first one that applies to a join description
    /// resolves it.
    /// </summary>
    public class JoinConstraintResolverContainer
    {
        readonly List<IJoinConstraintResolver> _resolvers = new List<IJoinConstraintResolver>();

        /// <summary>
        /// Adds a resolver in front of <paramref name="before"/>, or at the end when it is null or
        /// not in the list.
        /// </summary>
        public void Add(IJoinConstraintResolver resolver, IJoinConstraintResolver before = null)
        {
            int pos = before == null ? -1 : _resolvers.IndexOf(before);
            if (pos < 0)
                _resolvers.Add(resolver);
            else
                _resolvers.Insert(pos, resolver);
        }

        /// <summary>
        /// Returns the join description as the first applying resolver leaves it (a resolver may
        /// replace it); a description no resolver applies to comes back unchanged.
        /// </summary>
        public IJoinInfo Resolve(IJoinInfo joinInfo)
        {
            foreach (var resolver in _resolvers)
            {
                if (resolver.Resolve(ref joinInfo))
                    break;
            }
            return joinInfo;
        }
    }
}
