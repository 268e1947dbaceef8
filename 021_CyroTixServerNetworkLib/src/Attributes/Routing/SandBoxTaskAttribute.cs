/*
 * Method attribute carrying Timeout and MaxRetries integers, both zero unless set.
 */
using System;

namespace CyroTix.Server.Network.Lib.Attributes.Routing
{
    [AttributeUsage(AttributeTargets.Method)]
    public class SandBoxTaskAttribute : Attribute
    {
        public int Timeout { get; set; }
        public int MaxRetries { get; set; }
    }
}
