/*
 * Handle for one registered endpoint, identified by CommId. It raises OnMessage for incoming
 * messages and sends either to one CommId or by attribute filters; registration code assigns its
 * SecurityToken after creation.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public interface IAppCommunicationEndPoint
    {
        event OnMessage OnMessage;
        Guid CommId { get; }

        SecurityToken SecurityToken { get; set; }

        void Send(SecurityToken securityToken, object msg, Guid commId);

        void Send(SecurityToken securityToken, object msg, IEnumerable<Filter> attributes);

        void Dispatch(object msg, Guid senderId);
    }
}
