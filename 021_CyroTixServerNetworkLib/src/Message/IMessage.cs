/*
 * Serializable message contract carrying a Guid Id and a security token string.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Message
{
    public interface IMessage : ISerializable
    {
        Guid Id { get; set; }

        string SecurityToken { get; set; }
    }
}
