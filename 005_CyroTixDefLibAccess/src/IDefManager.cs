using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View;
using CyroTix.Framework.Session;

namespace CyroTix.DefLib.Access
{
    /// <summary>
    /// Der DefManager stellt für einen Benutzer eine DefDb- und DefView-Instanz bereit.
    /// </summary>
    public interface IDefManager
    {
        /// <summary>
        /// Liefert für den Benutzer <paramref name="securityToken"/> die benutzerbezogene
        /// <paramref name="worldName"/> Welt.
        /// </summary>
        /// <param name="securityToken">include only elements from installation of user identified by security token</param>
        /// <param name="worldName">namespace name in namespace config</param>
        DefViewWorld UserViewWorld(SecurityToken securityToken, string worldName);

        /// <summary>
        /// Die aktuelle Datenbank-Instanz.
        /// </summary>
        DefDbWorld DbWorld { get; }
    }
}
