/*
 * Context identifiers; Rule is 0, no member has value 1, and SqlLogQuery through RestrictsSwitch
 * run from 2 to 7.
 */
namespace CyroTix.Server.Network.Lib.Message
{
    public enum ContextId
    {
        Rule,
        SqlLogQuery = 2,
        SqlLogNonQuery,
        StateTableLogChanged,
        PrgrossWindow,
        MandantorContext,
        RestrictsSwitch
    }
}
