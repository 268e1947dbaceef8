/*
 * Contract for resolving a Guid to a SecurityToken; its single method is marked with
 * GatewayTaskAttribute.
 */
using System;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Attributes.Routing;

namespace CyroTix.Server.Network.Lib.Api
{
    public interface IGatewayApi
    {
        [GatewayTask]
        SecurityToken ResolveToken(Guid guid);
    }
}
