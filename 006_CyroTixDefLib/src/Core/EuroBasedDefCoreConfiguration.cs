/*
 * Supplies a currency configuration whose only currency is Euro, whatever install id is passed.
 */
using CyroTix.Framework.Currency;

namespace CyroTix.DefLib.Core
{
	public class EuroBasedDefCoreConfiguration : IDefCoreConfiguration
	{
		public LHCurrencies[] GetCurrencieses(string installId = null)
			=> new LHCurrencies[] {LHCurrencies.Euro};
	}
}
