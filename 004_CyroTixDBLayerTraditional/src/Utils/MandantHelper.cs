using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Extensibility;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Server.VfmApi.Lib.Client;

namespace CyroTix.DBLayer.Traditional.Utils
{
    /// <summary>
    /// Looks up the mandants (tenants) of an installation through the IMandantApi service.
    /// </summary>
    public static class MandantHelper
    {
        /// <summary>
        /// Returns all mandants of the given installation
        /// </summary>
        /// <param name="installId">The install id we want the mandants.</param>
        /// <param name="apiSession">The api session.</param>
        /// <returns>The list of mandants</returns>
        public static List<ClientContext> GetAllMandants(string installId=null, IApiSession apiSession = null)
        {
            // Without an explicit installId, the installation from the current thread's security
            // token is used.
            var targetInstall = installId ?? SecurityToken.FromThread().InstallId;
            var vfmMandantApi = CallableFactory.Call<IMandantApi>();
            // A null session passes a null session id to the service.
            return vfmMandantApi.GetAllMandants(targetInstall, apiSession?.Id).Select(mandant => mandant).ToList();
        }
    }
}
