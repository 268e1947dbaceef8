using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace ZalneVio.Common.Factory
{
    /// <summary>
    /// Builds roles, role lists and users from the database for an API session.
    /// </summary>
    public interface IFactory
    {
        /// <summary>
        /// Bestimmte Rolle aus Datenbank laden
        /// </summary>
        /// <param name="roleName">Name der Rolle</param>
        /// <param name="apiSession">Api Session</param>
        Role BuildUpRole(string roleName, IApiSession apiSession);

        /// <summary>
        /// Liste der Rollen zu einem Benutzer laden
        /// </summary>
        /// <param name="user">User Object</param>
        /// <param name="apiSession">Api Session</param>
        /// <param name="domainAuthentication">Domain</param>
        RoleList BuildUpRoleList(User user, IApiSession apiSession, bool domainAuthentication = false);

        /// <summary>
        /// Bestimmten User aus Datenbank laden
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="apiSession">Api Session</param>
        User BuildUpUser(string username, IApiSession apiSession);
    }
}
