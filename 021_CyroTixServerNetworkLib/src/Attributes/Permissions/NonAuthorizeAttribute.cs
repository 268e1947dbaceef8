using System;

namespace CyroTix.Server.Network.Lib.Attributes.Permissions
{
    /// <summary>
    /// The method will be executed without the requirement to be logged in to the system.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class NonAuthorizeAttribute : Attribute
    {
    }
}
