/*
 * Enforces that a rule id names a server library rule, meaning one or more digits followed by
 * ".LibServer" and anything after it. For example, "12.LibServer.Calc" passes and "LibServer.Calc"
 * fails. While OldApi is set the check is skipped entirely; otherwise a failing id throws
 * SecurityException.
 */
using System.Security;
using System.Text.RegularExpressions;
using CyroTix.Server.Network.Lib;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public static class RecordApiGuard
    {
        public static bool ValidServerRuleId(string ruleId)
        {
            return ServerLibRegex.IsMatch(ruleId);
        }
        public static void SecureServerRuleId(string ruleId)
        {
            if (NetworkFlags.OldApi)
            {
                return;
            }
            if (!ValidServerRuleId(ruleId))
            {
                throw new SecurityException("rule: " + ruleId + " is not a server rule");
            }
        }
        private static readonly Regex ServerLibRegex = new Regex(@"^[0-9]+\.LibServer.*$", RegexOptions.Compiled);
    }
}
