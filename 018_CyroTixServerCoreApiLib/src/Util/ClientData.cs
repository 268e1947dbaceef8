/*
 * Immutable pair of a client's time-zone text and optional active currency, both set once in the
 * constructor; ActiveCurrency is null when no currency is given.
 */
using CyroTix.Framework.Currency;

namespace CyroTix.Server.CoreApi.Lib.Util
{
    public class ClientData
    {
        public ClientData(string timezone, LHCurrencies? currency)
        {
            TimeZone = timezone;
            ActiveCurrency = currency;
        }

        public string TimeZone { get;}

        public LHCurrencies? ActiveCurrency { get; }
    }
}
