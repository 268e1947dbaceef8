using CyroTix.Framework.Currency;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access
{
    /// <summary>
    /// Per-installation source of currencies and languages; every call takes the install id of the
    /// current installation.
    /// </summary>
    public interface IDefAccessConfiguration
    {
        /// <summary>
        /// Gets a list of side currencies (3 slots) from an install id. If null is returned or an array with less elements, the main currency is returned on the missing or null values.
        /// </summary>
        /// <param name="installId">The current install id</param>
        /// <returns>A promise or a sync method LHCurrencies[] result.</returns>
        LHCurrencies[] GetSideCurrencies(string installId);

        /// <summary>
        /// Gets a list of currencies from an install id;
        /// </summary>
        /// <param name="installId">The current install id</param>
        /// <returns>A promise or a sync method LHCurrencies[] result.</returns>
        LHCurrencies[] GetInstallIdCurrencies(string installId);

        /// <summary>
        /// Gets the main currency for the current installation id.
        /// </summary>
        /// <param name="installId">The current install id</param>
        /// <returns>A promise or a sync method LHCurrencies[] result.</returns>
        LHCurrencies GetMainCurrency(string installId);

        /// <summary>
        /// Get a list of language ids for the current installation.
        /// </summary>
        /// <param name="installId">The current install id</param>
        /// <returns>A list of languages otherwise an array with zero length for failure, otherwise fall back to "" which results in this library using its standard (deflib default) language configuration</returns>
        string[] GetInstallIdLangs(string installId);

        /// <summary>
        /// Get the current languages the user uses.
        /// </summary>
        /// <param name="installId">The current install id</param>
        /// <returns>A LHLangs otherwise null for failure, otherwise fall back to library's default language configuration</returns>
        LHLangs GetMainLang(string installId);
    }
}
