using System;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.Network.Lib.Attributes.Permissions
{
    /// <summary>
    /// The method may only be called by users that own all of the given global rights.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class GlobalRightPermissionAttribute : Attribute
    {
        public GlobalRightPermissionAttribute(params GlobalRights[] rights)
        {
            Rights = rights;
        }

        /// <summary>
        /// Rights the caller needs (every one of them).
        /// </summary>
        public GlobalRights[] Rights { get; }
    }
}
