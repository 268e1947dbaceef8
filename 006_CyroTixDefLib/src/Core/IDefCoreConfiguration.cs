/*
 * Supplies the currency entries, as an LHCurrencies array, for a given install id.
 */
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Currency;

namespace CyroTix.DefLib.Core
{
    public interface IDefCoreConfiguration
    {
        LHCurrencies[] GetCurrencieses (string installId);
    }
}
