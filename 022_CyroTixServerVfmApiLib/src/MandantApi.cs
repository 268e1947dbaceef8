namespace CyroTix.Server.VfmApi.Lib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CyroTix.Framework.Session;
    using CyroTix.Server.VfmApi.Lib.Client;
    using ZalneVio.Common.Util;

    /// <summary>
    /// Server side of <see cref="IMandantApi"/>: the installation's active clients (T_MANDANT) through its
    /// <see cref="RightManagerUtil"/>.
    /// </summary>
    public class MandantApi : IMandantApi
    {
        /// <summary>
        /// The active client with the id in the calling session's installation; null when there is none.
        /// </summary>
        public ClientContext GetMandantContext(int mandantid)
        {
            return GetAllMandants().FirstOrDefault(client => client.ClientId == mandantid);
        }

        /// <summary>
        /// The active clients of the installation (the calling session's when none is given).
        /// </summary>
        public List<ClientContext> GetAllMandants(string installId = null, Guid? apiSessionGuid = null)
        {
            return RightManagerUtilPool.Instance.Get(installId ?? SecurityToken.InstallIdFromThread()).GetMandators()
                .Select(client => new ClientContext(client.Key, client.Value)).ToList();
        }
    }
}
