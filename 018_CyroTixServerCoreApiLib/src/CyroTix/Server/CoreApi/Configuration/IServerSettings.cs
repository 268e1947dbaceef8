/*
 * Declares server-wide settings on top of INetworkConfiguration. These cover the list of
 * installations, logoff and keep-alive times, ports, web server setup, API keys, ticket and SAML
 * authentication, and backup paths. Installations are read through GetInstallId and changed
 * through AddOrUpdateInstallId, UpdateSapIds and RemoveInstallId, each of which reports success as
 * a bool. Save and Reset take no arguments, so they act on the settings object as a whole.
 */
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using CyroTix.Framework.Configuration;
using CyroTix.Server.CoreApi.ApiKeys;

namespace CyroTix.Server.CoreApi.Configuration {
    public interface IServerSettings : Network.Lib.Configuration.INetworkConfiguration {
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        IInstallationElement[] InstallIds { get; }

        IInstallationElement GetInstallId(string installId);

        /// <summary>
        /// Several neighbouring parameters are strings, such as dbServer, dbName, password, dbUser,
        /// dbType and dbAuth. Swapping two of them still compiles, so callers are safer passing
        /// arguments by name.
        /// </summary>
        bool AddOrUpdateInstallId(bool isActive, string dataPath, string installId, string dbServer, string dbName,
                                  string password, string dbUser, string dbType, string dbAuth, ISapElement[] sapIds,
                                  string url, string optionalText, string clickOnceName, string clickOnceArguments,
                                  string optionalLoginInformation, bool dbEncryptConnection,
                                  bool dbNotTrustServerCertificate);

        bool UpdateSapIds(string installId, ISapElement[] sapIds);

        bool RemoveInstallId(string installId);

        void Save();
        void Reset();

        string ServerPassword { get; set; }
        /// <summary>
        /// The AutoLogOffTime variants and KeepAliveTimeWeb are strings, not TimeSpan, so the code
        /// that parses them decides their format.
        /// </summary>
        string AutoLogOffTime { get; set; }
        int AuthenticationServicePort { get; set; }
        string PackageRepositoryPath { get; set; }
        string AdminLanguage { get; set; }
        string AutoLogOffTimeWeb { get; set; }
        string AutoLogOffTimeMobile { get; set; }
        string WebserverAccessList { get; set; }
        string WebservicePrefix { get; set; }
        ApiKeyList ApiKeys { get; set; }
        string UnauthenticatedRedirect { get; set; }
        bool SnmpServer { get; set; }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        bool DebuggingInformation { get; set; }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        bool DetailedRightMessages { get; set; }

        string AutoLogOffTimeGeneral { get; set; }
        /// <summary>
        /// DmUsers is a mutable StringCollection, so changing the returned collection in place
        /// bypasses the setter.
        /// </summary>
        StringCollection DmUsers { get; set; }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        bool Ip6Support { get; set; }

        bool FileCacheEnabled { get; set; }

        IWebserverConfiguration WebServerConfiguration { get; set; }

        bool ShiSapNamespace { get; set; }
        bool TicketAuthenticationWindows { get; set; }
        bool TicketAuthenticationMobile { get; set; }
        bool TicketAuthenticationWeb { get; set; }
        /// <summary>
        /// Both ticket times are longs with no unit given here. ServerNetworkConfiguration carries
        /// properties with the same names and types.
        /// </summary>
        long TicketAuthenticationTime { get; set; }
        long TicketAuthenticationMaxTime { get; set; }
        string SpnName { get; set; }
        string KeepAliveTimeWeb { get; set; }
        bool SamlSupport { get; set; }
        bool TransactionForScUpdate { get; set; }
        string SqlServerBackupPath { get; set; }
        string LhServerBackupPath { get; set; }
        bool UseOldBackupMethod { get; set; }
    }
}
