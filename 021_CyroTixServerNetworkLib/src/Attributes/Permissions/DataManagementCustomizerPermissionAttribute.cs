/*
 * Memberless method attribute, so its presence is the only information it gives.
 */
using System;

namespace CyroTix.Server.Network.Lib.Attributes.Permissions
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DataManagementCustomizerPermissionAttribute : Attribute
    {
        
    }
}
