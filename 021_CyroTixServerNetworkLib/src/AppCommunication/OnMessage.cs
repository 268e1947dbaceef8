/*
 * Endpoint message event signature: security token, payload and sender id.
 */
using System;
using CyroTix.Framework.Session;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public delegate void OnMessage(SecurityToken securityToken, object message, Guid senderId);
}
