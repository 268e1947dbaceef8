namespace CyroTix.Server.VfmApi.Lib
{
    using System;
    using System.Collections.Generic;
    using CyroTix.Server.Network.Lib.Attributes;
    using CyroTix.Server.VfmApi.Lib.Client;

    /// <summary>
    /// The two methods cache differently. GetMandantContext uses UseInstallIdAndMandantId, while
    /// GetAllMandants uses only UseInstallId. Check the Cache attribute again if a method's result
    /// starts to depend on another part of the token.
    /// </summary>
    public interface IMandantApi
    {
        /// <summary>
        /// Returns the Client Context for the specified mandantid
        /// </summary>
        /// <param name="mandantid"> The Clients MandantId</param>
        /// <returns>A instance instanced of <see cref="ClientContext"/></returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallIdAndMandantId)]
        ClientContext GetMandantContext(int mandantid);

        /// <summary>
        /// Returns the Client Contexts of all mandants
        /// </summary>
        /// <param name="installId"> The current InstallId</param>
        /// <param name="apiSessionGuid"> The ApiSessionGuid</param>
        /// <returns>A list of <see cref="ClientContext"/> instances</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        List<ClientContext> GetAllMandants(string installId = null, Guid? apiSessionGuid = null);
    }
}
