using System;

namespace CyroTix.Server.Network.Lib.Attributes.Permissions
{
    /// <summary>
    /// The method will be executed restricted to the data management admin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DataManagamentAdministratorPermissionAttribute : Attribute
    {
        
    }
}
