/*
 * Matches a join request against one stored join description. Resolve succeeds only when both the
 * left and right table names equal the stored ones, and then hands the stored IJoinInfo back
 * through the ref parameter.
 */
using System;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    public class SimpleJoinConstraintResovler : JoinConstraintResolver
    {
        readonly IJoinInfo _joinInfo = new JoinInfo();

        public SimpleJoinConstraintResovler(IJoinInfo joinInfo)
        {
            _joinInfo = joinInfo;
        }

        public override bool Resolve(ref IJoinInfo joinInfo) {
            if (_joinInfo.LeftTableName.Equals(joinInfo.LeftTableName) & _joinInfo.RightTableName.Equals(joinInfo.RightTableName)) {
                joinInfo = _joinInfo;
                return true;
            }
            return false;
        }
    }
}
