using System.Collections.Generic;
using System.Xml.Serialization;
using CyroTix.Server.CoreApi.Lib.Model;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// The server's settings file (XML, read by <see cref="AdminApi"/>): the installations with their database settings,
    /// data path and active flag, and the server-wide switches. Language, default locale and currencies of an installation
    /// are kept in its data path's info.xml (InstallationInfo), not here.
    /// </summary>
    [XmlRoot("CyroTixServer")]
    public class ServerSettingsFile
    {
        /// <summary>
        /// The installations; a relative data path counts from the settings file's folder.
        /// </summary>
        public List<InstallIdConfiguration> InstallIds { get; set; } = new List<InstallIdConfiguration>();

        /// <summary>
        /// Network and message switches (<see cref="IAdminApi.GetNetworkConfiguration"/>).
        /// </summary>
        public ServerNetworkConfiguration Network { get; set; } = new ServerNetworkConfiguration();

        /// <summary>
        /// Whether web pages opened from the app get a CSRF token (<see cref="IAdminApi.IsCrsfEnabled"/>).
        /// </summary>
        public bool CsrfProtectionEnabled { get; set; }
    }
}
