/*
 * Runs MandatorRestriction in non-mandator mode, with its own node ident and a target built with
 * true.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Restricts.Target.Impl;

namespace CyroTix.Restricts.Restriction.Impl
{
    public class NonMandatorRestriction : MandatorRestriction
    {
        public NonMandatorRestriction(string installId)
            : base(installId)
        {
            NonMandator = true;
            Ident = (NodeIdent) 607;
            Type = NodeType.Expression;
            RestrictionTarget = new DefDbWorldRestrictionTarget(true);
            }
    }
}
