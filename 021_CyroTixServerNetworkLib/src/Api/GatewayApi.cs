/*
 * Resolves a Guid to its SecurityToken in-process by handing it straight to SecurityTokenManager.
 */
using System;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Security;

namespace CyroTix.Server.Network.Lib.Api
{
    public class GatewayApi : IGatewayApi
    {
        public SecurityToken ResolveToken(Guid guid)
        {
            return SecurityTokenManager.ResolveToken(guid);
        }
    }
}
