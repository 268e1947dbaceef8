/*
 * Static class Guard with one method, IsValidRuleId, which takes a rule id string.
 */
namespace ZalroNor.Util
{
    public static class Guard
    {
        public static void IsValidRuleId(string ruleId)
        {
        }
    }
}
