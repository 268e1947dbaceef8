/*
 * Carries the outcome of a domain authentication together with the username, locale, DefWorld
 * value and an optional currency. When no currency is given, Currency keeps the default value of
 * LHCurrencies rather than becoming null, so an absent currency reads as that default.
 */
using CyroTix.Framework.Currency;
using CyroTix.Server.CoreApi.Lib;

namespace ZalneVio.Common.Util
{
    public class DomainAuthenticationResult
    {
        public DomainAuthenticationResult(string username, string locale, string defWorld, LHCurrencies? currency, AuthenticationResult authenticationResult)
        {
            Locale = locale;
            Username = username;
            Result = authenticationResult;
            DefWorld = defWorld;
            if (currency != null)
            {
                Currency = currency.Value;
            }
        }

        public string Locale { get; set; }
        public string Username { get; set; }
        public string DefWorld { get; set; }
        public LHCurrencies Currency { get; set; }
        public AuthenticationResult Result { get; set; }
    }
}
