/*
 * Client-side IRightsSettingsFactory that ignores the passed token and asks the rights API for a
 * ready RightsSettings, instead of merging roles locally.
 */
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;
using CyroTix.Framework.Session;

namespace ZalneVio.Common.Session
{
    /// <summary>
    ///     RightsSettingsFactoryClient.
    /// </summary>
    public sealed class RightsSettingsFactoryClient : IRightsSettingsFactory
    {
        /// <summary>
        ///     Create RightsSettings.
        /// </summary>
        public RightsSettings CreateRightsSettings(SecurityToken securityToken)
        {
            return CallableFactory.Call<IRightsApi>().GetRightsSetting();
        }
    }
}
