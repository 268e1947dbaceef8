using System;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;

namespace CyroTix.Server.Network.Lib.Sessions
{
    /// <summary>
    /// Describes one session (security token) as reported to the apps by IAppCommunication.GetSessions/GetMySession.
    /// </summary>
    [LanronoSerializable]
    public class TokenSessionInfo
    {
        /// <summary>
        /// Installation the session belongs to.
        /// </summary>
        public string InstallId { get; set; }

        /// <summary>
        /// Where the token came from (client kind).
        /// </summary>
        public TokenSource TokenSource { get; set; }

        /// <summary>
        /// Whether the session is a data management session.
        /// </summary>
        public bool InDatamanagement { get; set; }
    }
}
