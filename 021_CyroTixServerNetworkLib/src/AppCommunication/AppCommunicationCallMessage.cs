/*
 * Serializable envelope for one remote call: the caller's token, a numeric method code, positional
 * arguments and a fresh Guid per instance.
 */
using System;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    [LanronoSerializable]
    public class AppCommunicationCallMessage
    {
        public AppCommunicationCallMessage(SecurityToken securityToken, uint targetMethod, object[] arguments)
        {
            SecurityToken = securityToken;
            Args = arguments;
            TargetMethod = targetMethod;
            // uint.MaxValue is the remote call table's not-found code, so such a message is
            // rejected at construction.
            if (targetMethod == uint.MaxValue)
                throw new ArgumentException("code is invalid: " + targetMethod);
            Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }
        public SecurityToken SecurityToken { get; set; }
		public object[] Args { get; }
		public uint TargetMethod { get; }
    }
}
