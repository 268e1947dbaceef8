using CyroTix.DefLib.Access;
using CyroTix.Framework.Currency;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Mobile.Service
{
    /// <summary>
    /// The app's currencies and languages per installation: the app keeps no configuration of
    /// its own, so each question goes to the server's admin API.
    /// </summary>
    public class DefAccessConfiguration : IDefAccessConfiguration
    {
        public LHCurrencies[] GetSideCurrencies(string installId)
        {
            return CallableFactory.Call<IAdminApi>().GetSideCurrencies(installId);
        }

        public LHCurrencies[] GetInstallIdCurrencies(string installId)
        {
            return CallableFactory.Call<IAdminApi>().GetInstallIdCurrencies(installId);
        }

        public LHCurrencies GetMainCurrency(string installId)
        {
            return CallableFactory.Call<IAdminApi>().GetMainCurrency(installId);
        }

        public string[] GetInstallIdLangs(string installId)
        {
            return CallableFactory.Call<IAdminApi>().GetInstallIdLangs(installId);
        }

        public LHLangs GetMainLang(string installId)
        {
            return CallableFactory.Call<IAdminApi>().GetMainLanguage(installId);
        }
    }
}
