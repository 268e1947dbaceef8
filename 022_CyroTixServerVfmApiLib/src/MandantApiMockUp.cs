namespace CyroTix.Server.VfmApi.Lib
{
    using System;
    using System.Collections.Generic;
    using CyroTix.Server.Network.Lib.Callable;
    using CyroTix.Server.VfmApi.Lib.Client;

    /// <summary>
    /// Client-side proxy of <see cref="IMandantApi"/>: every member forwards to the proxy's FakeInvoke under its own
    /// name with its arguments in declaration order.
    /// </summary>
    public class MandantApiMockUp : IMandantApi
    {
        private readonly IProxy _proxy;

        public MandantApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public ClientContext GetMandantContext(int mandantid)
        {
            return (ClientContext)_proxy.FakeInvoke(nameof(GetMandantContext), mandantid);
        }

        public List<ClientContext> GetAllMandants(string installId = null, Guid? apiSessionGuid = null)
        {
            return (List<ClientContext>)_proxy.FakeInvoke(nameof(GetAllMandants), installId, apiSessionGuid);
        }
    }
}
