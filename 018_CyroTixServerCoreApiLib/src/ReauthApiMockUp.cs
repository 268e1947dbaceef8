/*
 * Implements IReauthApi by forwarding each call to IProxy.FakeInvoke, passing the method's own
 * name as a string and its arguments in parameter order. It then casts the returned object to the
 * declared result type. Nothing is computed locally; every result comes from the proxy.
 */
using System;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib.Model.Reauthentication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Server.CoreApi.Lib
{
    public class ReauthApiMockUp : IReauthApi
    {
        /// <summary>
        /// Set once in the constructor and used by every call, so a null proxy fails with
        /// NullReferenceException on first use.
        /// </summary>
        private readonly IProxy _proxy;
        public ReauthApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }


        public ReauthEntry[] GetReauthEntries(string installId)
        {
            return (ReauthEntry[])_proxy.FakeInvoke("GetReauthEntries",installId);
        }

        public void RemoveReauthSession(Guid g)
        {
            _proxy.FakeInvoke("RemoveReauthSession",g);
        }

        public void RemoveAllSessions()
        {
            // There are no parameters, so an explicit empty argument array is sent.
            _proxy.FakeInvoke("RemoveAllSessions",new object[0]);
        }

        public ReauthToken CreateReauthenticationTicket(TokenSource source, string deviceId)
        {
            return (ReauthToken)_proxy.FakeInvoke("CreateReauthenticationTicket",source,deviceId);
        }

        public ReauthResult AuthenticateWithReauthenticationTicket(string installId, string deviceId, TokenSource source, Guid ticketId,
            string hash)
        {
            // Five arguments go out positionally; ticketId and hash come after source, exactly as
            // declared.
            return (ReauthResult)_proxy.FakeInvoke("AuthenticateWithReauthenticationTicket",installId,deviceId,source,ticketId,hash);
        }
    }
}
