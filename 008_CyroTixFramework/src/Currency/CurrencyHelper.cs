using System;
using System.Collections.Concurrent;
using CyroTix.Framework.Util;

namespace CyroTix.Framework.Currency
{
    /// <summary>
    /// Reads the currency metadata attached to LHCurrencies members.
    /// </summary>
    public static class CurrencyHelper
    {
        /// <summary>
        /// Caches lookups, because looking up attributes by reflection on every call costs time.
        /// </summary>
        private static readonly ConcurrentDictionary<LHCurrencies, CurrencyInfoAttribute> AttributeCaches =
                new ConcurrentDictionary<LHCurrencies, CurrencyInfoAttribute>();

        public static int OriginalCurrencyIndex = 351;

        public static CurrencyInfoAttribute GetAttribute(LHCurrencies curr)
        {
            // Every LHCurrencies member needs a CurrencyInfoAttribute. The [0] index throws if it is
            // missing, and a value with no matching member name fails the same way.
            return AttributeCaches.GetOrAdd(curr, (searchCurr) =>
            {
                return (CurrencyInfoAttribute)(TypeUtil.GetCustomAttributes(
                    TypeUtil.GetMember(typeof(LHCurrencies), searchCurr.ToString(), false, false, true),
                    typeof(CurrencyInfoAttribute), false)[0]);
            });
        }

        public static LHCurrencies[] AllCurrencies()
        {
            // Gives every declared value in order. Aliases with the same number show up more than
            // once.
            return (LHCurrencies[])Enum.GetValues(typeof(LHCurrencies));
        }
    }

    public class CurrencyInfoAttribute : Attribute
    {
        /// <summary>
        /// Order is name, code, then symbol. Properties are set by name, so their order here has no
        /// effect.
        /// </summary>
        public CurrencyInfoAttribute(string name, string code, string symbol)
        {
            Name = name;
            Symbol = symbol;
            Code = code;
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
    }
}
