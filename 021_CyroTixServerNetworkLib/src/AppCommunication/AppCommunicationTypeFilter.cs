/*
 * Pairs an API interface type with its filter for RegisterMultipleInternal registrations.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    [Serializable, LanronoSerializable]
    public class AppCommunicationTypeFilter
    {
        public Type TargetType;
        public IAppCommunicationFilter Filter;
    }
}
