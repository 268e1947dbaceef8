/*
 * Bundles an authentication outcome with the user id, locale and DefWorld value that go with it;
 * all four are set once in the constructor and have private setters, so they can't change
 * afterwards.
 */
using CyroTix.Server.CoreApi.Lib;

namespace ZalneVio.Common
{
    public class AuthenticationRuleResult
    {
        public AuthenticationRuleResult(AuthenticationResult authenticationResult, string userId, string locale, string defWorld)
        {
            AuthenticationResult = authenticationResult;
            UserId = userId;
            Locale = locale;
            DefWorld = defWorld;
        }

        public AuthenticationResult AuthenticationResult { get; private set; }
        public string UserId { get; private set; }
        public string Locale { get; private set; }
        public string DefWorld { get; private set; }
    }
}
