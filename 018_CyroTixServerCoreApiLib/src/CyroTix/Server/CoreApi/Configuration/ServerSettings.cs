using System;
using System.Collections.Specialized;
using CyroTix.Server.CoreApi.ApiKeys;
using CyroTix.Server.CoreApi.Lib;

namespace CyroTix.Server.CoreApi.Configuration {
    /// <summary>
    /// The server's settings over the installations that <see cref="IAdminApi"/> reads from its settings file
    /// (<see cref="ServerSettingsFile"/>); the settings are read here, not changed or saved.
    /// </summary>
    public class ServerSettings : IServerSettings {
        /// <summary>
        /// Every read passes through the admin API, so this class holds no state of its own beyond
        /// that reference.
        /// </summary>
        private readonly IAdminApi _adminApi;

        /// <summary>
        /// The API is stored as given and first used on the first read.
        /// </summary>
        public ServerSettings(IAdminApi adminApi) {
            _adminApi = adminApi;
        }

        /// <summary>
        /// All installations of the settings file.
        /// </summary>
        public IInstallationElement[] InstallIds => _adminApi.GetInstallIds();

        /// <summary>
        /// The installation with the install id; an unknown id throws <see cref="CyroTix.Toolkit.Exceptions.InstallIdException"/>.
        /// </summary>
        public IInstallationElement GetInstallId(string installId) => _adminApi.GetInstallIdData(installId);

        /// <summary>
        /// All writes throw NotSupportedException. The installations come from the settings file
        /// read when the AdminApi was built, so a changed file is seen only by a new AdminApi.
        /// </summary>
        public bool AddOrUpdateInstallId(bool isActive, string dataPath, string installId, string dbServer, string dbName,
                                         string password, string dbUser, string dbType, string dbAuth, ISapElement[] sapIds,
                                         string url, string optionalText, string clickOnceName, string clickOnceArguments,
                                         string optionalLoginInformation, bool dbEncryptConnection,
                                         bool dbNotTrustServerCertificate) => throw new NotSupportedException();
        /// <summary>
        /// Changing SAP ids or removing an installation is not offered either. RemoveInstallId on
        /// the AdminApi throws as well.
        /// </summary>
        public bool UpdateSapIds(string installId, ISapElement[] sapIds) => throw new NotSupportedException();
        public bool RemoveInstallId(string installId) => throw new NotSupportedException();
        /// <summary>
        /// There is nothing to save or reset, because nothing here can be changed.
        /// </summary>
        public void Save() => throw new NotSupportedException();
        public void Reset() => throw new NotSupportedException();

        /// <summary>
        /// Getters throw as well as setters, so even reading any of these server-wide values fails.
        /// Only the installation members above return data.
        /// </summary>
        public string ServerPassword { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string AutoLogOffTime { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int AuthenticationServicePort { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string PackageRepositoryPath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string AdminLanguage { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string AutoLogOffTimeWeb { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string AutoLogOffTimeMobile { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string WebserverAccessList { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string WebservicePrefix { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public ApiKeyList ApiKeys { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string UnauthenticatedRedirect { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool SnmpServer { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool DebuggingInformation { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool DetailedRightMessages { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string AutoLogOffTimeGeneral { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public StringCollection DmUsers { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool Ip6Support { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool FileCacheEnabled { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IWebserverConfiguration WebServerConfiguration { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool ShiSapNamespace { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool TicketAuthenticationWindows { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool TicketAuthenticationMobile { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool TicketAuthenticationWeb { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public long TicketAuthenticationTime { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public long TicketAuthenticationMaxTime { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string SpnName { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string KeepAliveTimeWeb { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool SamlSupport { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        /// <summary>
        /// The value is available as AdminApi.GetTransactionForScUpdate, read from the settings
        /// file's network section, not through this property.
        /// </summary>
        public bool TransactionForScUpdate { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string SqlServerBackupPath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string LhServerBackupPath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool UseOldBackupMethod { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ServerPort { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        /// <summary>
        /// The value is available as AdminApi.IsUsingOldNetworkApi, likewise from the network
        /// section.
        /// </summary>
        public bool OldApi { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool DeepScanRulesWhenActivatingInstallId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool ClientReconnect { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool SiteMinder { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    }
}
