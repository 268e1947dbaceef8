using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using CyroTix.Db.Connection.License;
using CyroTix.DBLayer.Traditional.Update;
using CyroTix.Framework;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.ApiKeys;
using CyroTix.Server.CoreApi.Configuration;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Serialization;
using CyroTix.Toolkit.Logging;
using CyroTix.Toolkit.Server;
using Microsoft.Data.SqlClient;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Server side of <see cref="IAdminApi"/>: the installations of the server's settings file
    /// (<see cref="ServerSettingsFile"/>), their data paths and the info.xml there (languages, locale, currencies), the
    /// licence files of the data path, and the server's version, time and load.
    /// </summary>
    public class AdminApi : IAdminApi
    {
        /// <summary>
        /// Environment variable naming the settings file; without it "installs.xml" in the working directory, else beside
        /// the server's executable.
        /// </summary>
        public const string SettingsFileVariable = "CYROTIX_INSTALLS";

        /// <summary>
        /// Looked up in the working directory first, then beside the executable; the first existing
        /// file is used.
        /// </summary>
        private const string SettingsFileName = "installs.xml";

        private readonly ServerSettingsFile _settings;

        /// <summary>
        /// One parsed info.xml per install id, so each file is read at most once for the life of
        /// this object. Keys ignore case like the install ids themselves, so "Prod" and "PROD"
        /// share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, InstallationInfo> _infos =
            new ConcurrentDictionary<string, InstallationInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the settings file that <see cref="SettingsFileVariable"/> names, or the default one; without a file the
        /// server holds no installation.
        /// </summary>
        public AdminApi() : this(Environment.GetEnvironmentVariable(SettingsFileVariable)
                                 ?? new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }
                                     .Select(folder => Path.Combine(folder, SettingsFileName))
                                     .FirstOrDefault(File.Exists))
        {
        }

        private AdminApi(string settingsFile)
        {
            // This is also reached when the environment variable names a file that does not exist.
            // In that case there is no fallback to the default locations, and the server starts
            // with no installation.
            if (settingsFile == null || !File.Exists(settingsFile))
            {
                LogWrapper.Write("no installations: settings file not found " + settingsFile, LogCategories.Info);
                _settings = new ServerSettingsFile();
                return;
            }
            // A malformed settings file makes XmlSerializer throw, and the constructor fails with
            // it.
            using (var stream = File.OpenRead(settingsFile))
                _settings = (ServerSettingsFile)new XmlSerializer(typeof(ServerSettingsFile)).Deserialize(stream);
            // Relative data paths are resolved against the settings file's folder, not the working
            // directory. For example, "/srv/installs.xml" with DataPath "data/A" becomes
            // "/srv/data/A". A rooted DataPath stays as it is, because Path.Combine returns the
            // second part when it is rooted. An empty DataPath stays empty.
            var folder = Path.GetDirectoryName(Path.GetFullPath(settingsFile));
            foreach (var install in _settings.InstallIds)
            {
                if (!string.IsNullOrEmpty(install.DataPath))
                    install.DataPath = Path.GetFullPath(Path.Combine(folder, install.DataPath));
            }
            // A settings file without a network section gets the default network configuration,
            // which the network getters below read.
            _settings.Network = _settings.Network ?? new ServerNetworkConfiguration();
        }

        /// <summary>
        /// The server with the installations of the given settings file.
        /// </summary>
        public static AdminApi Load(string settingsFile) => new AdminApi(settingsFile);

        #region Installations

        /// <summary>
        /// The installation's configuration; language, default locale and main currency come from its info.xml.
        /// An unknown install id throws <see cref="InstallIdException"/>.
        /// </summary>
        public InstallIdConfiguration GetInstallIdData(string installId)
        {
            // Install ids are compared ignoring case. If an id is listed twice, the first entry
            // wins.
            var install = _settings.InstallIds.FirstOrDefault(i => string.Equals(i.InstallId, installId, StringComparison.OrdinalIgnoreCase))
                          ?? throw new InstallIdException(LangHelper.T("700#InstallId") + ": " + installId);
            // The values from info.xml overwrite those on the object held in the settings on every
            // call. The returned object is that shared instance, not a copy.
            var info = Info(install);
            install.Language = info.MainLanguage;
            install.DefaultLocale = info.DefaultLocale;
            install.MainCurrency = info.MainCurrency;
            return install;
        }

        /// <summary>
        /// The info.xml of the installation's data path (read once), or its defaults when there is none.
        /// </summary>
        private InstallationInfo Info(InstallIdConfiguration install)
        {
            // If reading or parsing throws, nothing is stored and the next call tries again. Under
            // concurrent first calls the factory may run more than once, but only one result is
            // kept.
            return _infos.GetOrAdd(install.InstallId, id =>
            {
                // Without a data path there is no info.xml to look for, and the defaults are used.
                var file = string.IsNullOrEmpty(install.DataPath) ? null : Path.Combine(install.DataPath, "info.xml");
                // An info.xml that CreateFromXml cannot turn into an object also falls back to the
                // defaults.
                return file != null && File.Exists(file)
                    ? InstallationInfo.CreateFromXml(File.ReadAllText(file)) ?? new InstallationInfo()
                    : new InstallationInfo();
            });
        }

        /// <summary>
        /// An unknown install id throws InstallIdException here, as in GetInstallIdData.
        /// </summary>
        private InstallationInfo Info(string installId) => Info(GetInstallIdData(installId));

        public string GetDataPath(string installId) => GetInstallIdData(installId).DataPath;

        /// <summary>
        /// All installations of the settings file.
        /// </summary>
        public InstallIdConfiguration[] GetInstallIds() => _settings.InstallIds.Select(i => GetInstallIdData(i.InstallId)).ToArray();

        /// <summary>
        /// The SqlClient connection string of the installation's database (DbServer, DbName, DbAuth, DbUser, DbPassword,
        /// DbEncryptConnection, DbNotTrustServerCertificate): the master database instead with useMaster, the given
        /// authentication, user and password instead with useAlternativeSettings. Datamanagement connections are
        /// named apart, so that they get their own connections.
        /// </summary>
        public string InternalConnectionString(string installId, bool fromDataManagement, bool useMaster, bool useAlternativeSettings, string alternativeAuthentication, string alternativeUserName, string alternativePassword)
        {
            // The configured authentication, user and password are replaced only together. With
            // useAlternativeSettings all three come from the arguments.
            var install = GetInstallIdData(installId);
            var auth = install.DbAuth;
            var user = install.DbUser;
            var password = install.DbPassword;
            if (useAlternativeSettings)
            {
                // Parsing ignores case, so "mswindows" is accepted. A null or unknown name throws
                // from Enum.Parse.
                auth = (DbAuthentication)Enum.Parse(typeof(DbAuthentication), alternativeAuthentication, true);
                user = alternativeUserName;
                password = alternativePassword;
            }
            // The stored flag is negated: DbNotTrustServerCertificate false gives
            // TrustServerCertificate true. The two ApplicationName values keep data management
            // connections in a pool of their own, because pooling is keyed by the whole connection
            // string.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = install.DbServer ?? "",
                InitialCatalog = useMaster ? "master" : install.DbName,
                ApplicationName = fromDataManagement ? "CyroTix Datamanagement" : "CyroTix",
                Encrypt = install.DbEncryptConnection,
                TrustServerCertificate = !install.DbNotTrustServerCertificate
            };
            // Windows authentication leaves UserID and Password unset, even the alternative ones
            // passed in.
            if (auth == DbAuthentication.MsWindows)
                builder.IntegratedSecurity = true;
            else
            {
                // Null user or password is sent as an empty string.
                builder.UserID = user ?? "";
                builder.Password = password ?? "";
            }
            return builder.ConnectionString;
        }

        public LHLangs GetMainLanguage(string installId) => LangHelper.FromString(Info(installId).MainLanguage);

        public string GetDefaultLocale(string installId) => Info(installId).DefaultLocale;

        /// <summary>
        /// The main language first, then the installation's other languages.
        /// </summary>
        public string[] GetInstallIdLangs(string installId)
        {
            var info = Info(installId);
            // Duplicates are dropped ignoring case, so "de" in the other languages is not repeated
            // after a main language "DE".
            return new[] { info.MainLanguage }.Concat(info.Languages).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public LHCurrencies GetMainCurrency(string installId) => Info(installId).MainCurrency;

        /// <summary>
        /// An info.xml without side currencies gives an empty array, not null.
        /// </summary>
        public LHCurrencies[] GetSideCurrencies(string installId) => Info(installId).SideCurrencies ?? new LHCurrencies[0];

        /// <summary>
        /// The main currency first, then the side currencies.
        /// </summary>
        public LHCurrencies[] GetInstallIdCurrencies(string installId) =>
            new[] { GetMainCurrency(installId) }.Concat(GetSideCurrencies(installId)).Distinct().ToArray();

        /// <summary>
        /// An inactive installation is in service mode (maintenance: the DB layer refuses changes).
        /// </summary>
        public bool IsInstallIdInServiceMode(string installId) => !GetInstallIdData(installId).IsActive;

        /// <summary>
        /// The licence files (*.lhlic) of the data path, checked against the licence certificate; null without one
        /// (the guards then fall back to the minimal guard).
        /// </summary>
        public ILicense GetLicense(string installId)
        {
            var dataPath = GetDataPath(installId);
            // Only the presence of at least one licence file is checked here; the factory reads
            // and checks them. A missing or null data path gives null, because Directory.Exists is
            // false for it.
            return Directory.Exists(dataPath) && Directory.EnumerateFiles(dataPath, "*." + JsonLicenseSerializer.LicenseExtension).Any()
                ? new WaveLicenseFactory().CreateLicenseForInstallId(installId)
                : null;
        }

        /// <summary>
        /// Hash (SHA256, base64) over the names and contents of the installation's DEF db files (defx/db).
        /// </summary>
        public string GetDefDbFileHash(string installId)
        {
            // The hash depends only on the files under defx/db, so changes elsewhere in the data
            // path do not alter it.
            var folder = Path.Combine(GetDataPath(installId), "defx", "db");
            using (var sha = SHA256.Create())
            {
                // A missing folder hashes no input at all, so every installation without DEF db
                // files gets the same hash.
                var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
                // Ordinal ordering makes the hash independent of the order in which the file
                // system enumerates files.
                foreach (var file in files.OrderBy(f => f, StringComparer.Ordinal))
                {
                    // Names are taken relative to the folder, so moving the data path does not
                    // change the hash, while renaming a file does.
                    var name = Encoding.UTF8.GetBytes(Path.GetRelativePath(folder, file));
                    sha.TransformBlock(name, 0, name.Length, null, 0);
                    var content = File.ReadAllBytes(file);
                    sha.TransformBlock(content, 0, content.Length, null, 0);
                }
                // Hash is only available after the final block; reading it earlier throws.
                sha.TransformFinalBlock(new byte[0], 0, 0);
                return Convert.ToBase64String(sha.Hash);
            }
        }

        /// <summary>
        /// Stores the hash in the installation's info.xml.
        /// </summary>
        public void SetInstallIdInfoDefDbHash(string installId, string hash)
        {
            var install = GetInstallIdData(installId);
            var info = Info(install);
            // The cached info object is changed, so later reads in this process see the new hash
            // without rereading info.xml.
            info.DefDbHash = hash;
            info.Write(install.DataPath);
        }

        /// <summary>
        /// For each package of the data path (Packages/&lt;id&gt;/package.conf) the packages it builds on, directly or
        /// through others; packages that build on others come before them.
        /// </summary>
        public IReadOnlyDictionary<int, IReadOnlyList<int>> GetExecutionDependencies(string installId)
        {
            var folder = Path.Combine(GetDataPath(installId), "Packages");
            var required = new Dictionary<int, List<int>>();
            // Only folders whose name parses as an int and that hold a package.conf count. Others
            // are skipped silently.
            foreach (var packageFolder in Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0])
            {
                var conf = Path.Combine(packageFolder, "package.conf");
                // A package.conf without dependencies counts as a package that builds on nothing.
                if (int.TryParse(Path.GetFileName(packageFolder), out var id) && File.Exists(conf))
                    required[id] = XmlSerializerCache.Deserialize<Package.Package.Config>(File.ReadAllText(conf))?.Dependencies?.RequiredPackages ?? new List<int>();
            }
            // Breadth-first walk over the required packages. For example, with 3 requiring 2 and 2
            // requiring 1, the result is 3: [2, 1], 2: [1], 1: [] in that order. A required id
            // with no package folder of its own is listed but not expanded further.
            var all = required.ToDictionary(p => p.Key, p =>
            {
                var found = new List<int>();
                var open = new Queue<int>(p.Value);
                while (open.Count > 0)
                {
                    var next = open.Dequeue();
                    // Skipping the package itself and ids already found ends the walk on cycles.
                    // With 1 requiring 2 and 2 requiring 1, the result is 1: [2] and 2: [1].
                    if (next == p.Key || found.Contains(next))
                        continue;
                    found.Add(next);
                    if (required.TryGetValue(next, out var more))
                        more.ForEach(open.Enqueue);
                }
                return found;
            });
            // a package's closure holds the closures of all packages it builds on, so it is the larger one
            return all.OrderByDescending(p => p.Value.Count).ThenBy(p => p.Key)
                .ToDictionary(p => p.Key, p => (IReadOnlyList<int>)p.Value.ToArray());
        }

        #endregion

        #region Server

        public Version GetServerVersion() => Toolkit.Util.Util.GetProductVersion();

        /// <summary>
        /// This is server local time, not UTC.
        /// </summary>
        public DateTime GetCurrentDateTime() => DateTime.Now;

        /// <summary>
        /// Runs what the parts registered for this cache type (CacheAggregator), for the calling session's installation.
        /// </summary>
        public void ClearCache(CacheType type) => CacheAggregator.Invoke(type);

        public ServerNetworkConfiguration GetNetworkConfiguration() => _settings.Network;

        /// <summary>
        /// Read from the settings file's network section, or its default when the file has none.
        /// </summary>
        public bool GetTransactionForScUpdate() => _settings.Network.TransactionForScUpdate;

        public bool IsUsingOldNetworkApi() => _settings.Network.OldApi;

        public bool IsCrsfEnabled() => _settings.CsrfProtectionEnabled;

        /// <summary>
        /// The folder the server's log files are written to.
        /// </summary>
        public string GetServerFileLogPath() => Log4NetLogger.LogFolderName;

        /// <summary>
        /// Open channels, memory and threads of the server process, sessions and change ranges (all, and the calling
        /// session's).
        /// </summary>
        public ServerStatus ServerStatus()
        {
            // Disposing the Process object releases its handle. Memory and thread count are a
            // snapshot taken at the time of the call.
            using (var process = System.Diagnostics.Process.GetCurrentProcess())
            {
                return new ServerStatus
                {
                    ChannelCount = ChannelManager.ChannelCount,
                    PrivateMemorySize64 = process.PrivateMemorySize64,
                    ThreadCount = process.Threads.Count,
                    SecurityTokenManagerCount = SecurityTokenManager.GetAllSessions(false).Length,
                    ChangeRangeCount = ChangeRangeManager.TotalCount,
                    ChangeRangeSessionCount = ChangeRangeManager.SessionCount
                };
            }
        }

        #endregion

        #region Not offered by this server

        /// <summary>
        /// Every member below throws NotSupportedException on each call. This server reads
        /// installations from its settings file and offers none of these operations.
        /// </summary>
        public void DisableBeat(string installId) => throw new NotSupportedException();
        public void ClearConnectionPool(string installId) => throw new NotSupportedException();
        public void SetServerPassword(string newServerPasswordMd5Hash) => throw new NotSupportedException();
        public void DeleteDbTables(string installId, string dbUser, string dbPassword, string dbAuth, List<string> importTables, List<string> selectionTables, List<string> rightsTables) => throw new NotSupportedException();
        public void DeleteDbTableData(string installId, string dbUser, string dbPassword, string dbAuth, List<string> tablesToDelete) => throw new NotSupportedException();
        public void CreateDb(string installId, string dbUser, string dbPassword, string dbName, string dbAuth, string dbServer, bool useOwnPaths, string mdfPath, string ldfPath, string collation) => throw new NotSupportedException();
        public bool RemoveInstallId(string installId) => throw new NotSupportedException();
        public void SetWebserverAccessList(string[] accessList) => throw new NotSupportedException();
        public string[] GetWebserverAccessList() => throw new NotSupportedException();
        public void SetWebserverConfiguration(IWebserverConfiguration webserverConfiguration) => throw new NotSupportedException();
        public IWebserverConfiguration GetWebserverConfiguration() => throw new NotSupportedException();
        public string[] CheckJavaScriptBricks() => throw new NotSupportedException();
        public string GetGeneralAutoLogOffTime() => throw new NotSupportedException();
        public void SetGeneralAutoLogOffTime(string time) => throw new NotSupportedException();
        public string GetAutoLogOffTime() => throw new NotSupportedException();
        public void SetAutoLogOffTime(string time) => throw new NotSupportedException();
        public string GetMobileAutoLogOffTime() => throw new NotSupportedException();
        public void SetMobileAutoLogOffTime(string time) => throw new NotSupportedException();
        public string GetWebAutoLogOffTime() => throw new NotSupportedException();
        public void SetWebAutoLogOffTime(string time) => throw new NotSupportedException();
        public string GetWebKeepAliveTime() => throw new NotSupportedException();
        public void SetWebKeepAliveTime(string time) => throw new NotSupportedException();
        public void DeleteDefxCopy(string installId) => throw new NotSupportedException();
        public void CreateDefxCopy(string installId) => throw new NotSupportedException();
        public void SetInstallIdLangs(string installId, string[] languages) => throw new NotSupportedException();
        public ApiKeyList GetApiKeys() => throw new NotSupportedException();
        public void SetApiKeys(ApiKeyList keys) => throw new NotSupportedException();
        public void SetAdminLanguage(string adminLanguage) => throw new NotSupportedException();
        public void DeactivateInstallId(string installId) => throw new NotSupportedException();
        public void ActivateInstallId(string installId) => throw new NotSupportedException();
        public void RevertDefXFromCopy(string installId) => throw new NotSupportedException();
        public bool CheckValidDbAuthentication(string installId) => throw new NotSupportedException();
        public bool CheckValidAlternativeDbAuthentication(string installId, DbAuthentication dbAuth, string dbPass, string dbUser) => throw new NotSupportedException();
        public void EnableBeat(string installId) => throw new NotSupportedException();
        public void EnableTaskProcessing(string installId) => throw new NotSupportedException();
        public void DisableTaskProcessing(string installId) => throw new NotSupportedException();
        public bool IsTaskProcessingEnabled(string installId) => throw new NotSupportedException();
        public void SetWebserverDefaultPage(string prefix, string newDefaultPage) => throw new NotSupportedException();
        public void SetTransactionSenderGuid(string installId) => throw new NotSupportedException();
        public void SetTransactionListenerGuid(Guid senderGuid, string installId) => throw new NotSupportedException();
        public void SetListenerTransactionNumber(int number, string installId) => throw new NotSupportedException();
        public void SetSenderTransactionNumber(int number, string installId) => throw new NotSupportedException();
        public void DeleteTransactionInfo(string installId) => throw new NotSupportedException();
        public void SetLastUpgradeVersion(string version, string installId) => throw new NotSupportedException();
        public void SetLastTranslation(MultiLangString lastTranslation, string installId) => throw new NotSupportedException();
        public void SetInstallIdInfoVersion(string installId, string version, string hash) => throw new NotSupportedException();
        public void SetInstallIdInfoSystemPackageHash(string installId, string hash) => throw new NotSupportedException();
        public string GetDataZipFileHash() => throw new NotSupportedException();
        public string CheckImageCompleteness(string installId, string errMessageHeader, bool skipPackageRepo, bool reportOnly, string outputFile) => throw new NotSupportedException();
        public void ForceImageCompleteness(string installId) => throw new NotSupportedException();
        public void EnableServiceMode(string installId) => throw new NotSupportedException();
        public void DisableServiceMode(string installId) => throw new NotSupportedException();
        public void InsertInstallId(string user, string password, string dataPath, string installId, string dbServer, string dbName, string dbType, string dbAuth, SapConfiguration[] sapIds, string url, string optionalText, string clickOnceName, string clickOnceArguments, string mainLanguage, string defaultLocale, string optionalLoginInformation, bool dbEncryptConnection, bool dbNotTrustServerCertificate) => throw new NotSupportedException();
        public bool DbServerReachable(string installId, string dbUser, string dbPassword, string dbserver) => throw new NotSupportedException();
        public bool DbExists(string installId) => throw new NotSupportedException();
        public bool TableExists(string installId, string tableName) => throw new NotSupportedException();
        public bool UpgradeNeeded(string installId) => throw new NotSupportedException();
        public LhVersion GetInstallIdVersion(string installId) => throw new NotSupportedException();
        public void SetLastBackupDateAndDuration(string installId, DateTime date, double duration) => throw new NotSupportedException();
        public void SetCreationDate(string installId, DateTime date) => throw new NotSupportedException();
        public bool IsBeatEnabled(string installId) => throw new NotSupportedException();
        public string GetAdminLanguage() => throw new NotSupportedException();
        public bool IsTransactionSender(string installId) => throw new NotSupportedException();
        public bool IsTransactionListener(string installId) => throw new NotSupportedException();
        public Guid? GetTransactionSenderGuid(string installId) => throw new NotSupportedException();
        public Guid? GetTransactionListenerGuid(string installId) => throw new NotSupportedException();
        public int GetListenerTransactionNumber(string installId) => throw new NotSupportedException();
        public int GetSenderTransactionNumber(string installId) => throw new NotSupportedException();
        public string GetLastUpgradeVersion(string installId) => throw new NotSupportedException();
        public MultiLangString GetLastTranslation(string installId) => throw new NotSupportedException();
        public bool GetRedirectMode(string prefix, string absoluteUri) => throw new NotSupportedException();
        public string GetWebserverDefaultPage(string prefix, string absoluteUri) => throw new NotSupportedException();
        public void CheckInstallIdInfo(string installId, bool throwException) => throw new NotSupportedException();
        public void RecoverMultiUserModeForInstallId(string installId) => throw new NotSupportedException();
        public string HasValidLicenceInformationsFile() => throw new NotSupportedException();
        public bool ContainsInstallId(string installid) => throw new NotSupportedException();
        public bool InstallIdActive(string installId) => throw new NotSupportedException();
        public bool InternalInstallIdActive(string installId) => throw new NotSupportedException();
        public string DbName(string installId) => throw new NotSupportedException();
        public string DbServername(string installId) => throw new NotSupportedException();
        public string DbLanguage(string installId) => throw new NotSupportedException();
        public string DbType(string installId) => throw new NotSupportedException();
        public string GetMaschineName() => throw new NotSupportedException();
        public string GetMaschineIp() => throw new NotSupportedException();
        public string GetServerNetVersion() => throw new NotSupportedException();
        public string GetMaschineOperatingSystem() => throw new NotSupportedException();
        public ThreadStatus[] GetRunningThreads() => throw new NotSupportedException();
        public string[] InternalGetActiveInstallIds() => throw new NotSupportedException();
        public string[] InternalGetInactiveInstallIds() => throw new NotSupportedException();
        public string InternalGetWebserverUnauthenticatedRedirect(string prefix) => throw new NotSupportedException();
        public bool InternalInstallIdExists(string installId) => throw new NotSupportedException();
        public string InternalGetServerPassword() => throw new NotSupportedException();
        public string GetPerformanceCsv() => throw new NotSupportedException();
        public string GetPerformanceCsvHeader() => throw new NotSupportedException();
        public string GetPerformanceDump() => throw new NotSupportedException();
        public void ResetPerformanceCounters() => throw new NotSupportedException();
        public string GetQueryCounterCsv() => throw new NotSupportedException();
        public string GetNonQueryCounterCsv() => throw new NotSupportedException();
        public List<string> GetDmUsers() => throw new NotSupportedException();
        public void SetDmUsers(List<string> dmUsers) => throw new NotSupportedException();
        public void ResetQueryCounter() => throw new NotSupportedException();
        public void ResetNonQueryCounter() => throw new NotSupportedException();
        public string GetCallCounterCsv() => throw new NotSupportedException();
        public void ResetCallCounter() => throw new NotSupportedException();
        public string GetRuleCounterCsv() => throw new NotSupportedException();
        public void ResetRuleCounter() => throw new NotSupportedException();
        public string GetCurrentStateCsv() => throw new NotSupportedException();
        public void SetNetworkConfiguration(ServerNetworkConfiguration flags) => throw new NotSupportedException();
        public void AvoidAutoLogOff() => throw new NotSupportedException();
        public string GetInstallIdUrl(string installId) => throw new NotSupportedException();
        public string GetLicenseUsageInfo(string installId) => throw new NotSupportedException();
        public string GetPackageRepositoryPath(string installId) => throw new NotSupportedException();
        public void SetUseOldBackupMethod(bool useOldBackupMethod) => throw new NotSupportedException();
        public bool GetUseOldBackupMethod() => throw new NotSupportedException();
        public string GetCommonRepositoryPath() => throw new NotSupportedException();
        public void SetPackageRepositoryPath(string installId, string path, bool useCommon) => throw new NotSupportedException();
        public void SetCommonRepositoryPath(string path) => throw new NotSupportedException();
        public string GetMainLanguageFromFile(string installIdDataPath) => throw new NotSupportedException();
        public string GetDefaultLocaleFromFile(string installIdDataPath) => throw new NotSupportedException();
        public int GetAuthenticationServicePort() => throw new NotSupportedException();
        public string GetSpnName() => throw new NotSupportedException();
        public string GetUserConfigPath() => throw new NotSupportedException();
        public int GetInstallIdSystemType(string installId) => throw new NotSupportedException();
        public void SetInstallIdSystemType(string installId, int newType) => throw new NotSupportedException();
        public void SetServerFlag(string name, string value) => throw new NotSupportedException();
        public string GetServerFlag(string name) => throw new NotSupportedException();
        public string GetMajorSqlServerVersion() => throw new NotSupportedException();
        public string GetSqlServerVersion(string installId) => throw new NotSupportedException();
        public void AddCurrency(string installId, LHCurrencies currency) => throw new NotSupportedException();
        public bool DeepScanRulesWhenActivatingInstallId() => throw new NotSupportedException();
        public void SystemUserRightsUpdate(string installId) => throw new NotSupportedException();
        public InstallIdDynamicData GetInstallIdDynamicData(string installId, bool fullCheck) => throw new NotSupportedException();
        public bool GetUseCommonPackageRepositoryPath(string installId) => throw new NotSupportedException();
        public void SetUseCommonPackageRepositoryPath(string installId, bool useCommon) => throw new NotSupportedException();
        public List<string> GetDbCollations(string installId) => throw new NotSupportedException();
        public string GetDbCollation(string installId) => throw new NotSupportedException();
        public bool ClientRunsOnServer(string clientMachineName) => throw new NotSupportedException();
        public void TakeOffline(string installId) => throw new NotSupportedException();
        public void TakeOnline(string installId) => throw new NotSupportedException();
        public bool IsOffline(string installId) => throw new NotSupportedException();
        public string CreateExportDefDbWorld(string installId) => throw new NotSupportedException();
        public string CreateExportDatabaseSchema(string installId, int mode) => throw new NotSupportedException();
        public string GetSqlServerBackupPath() => throw new NotSupportedException();
        public void SetSqlServerBackupPath(string path) => throw new NotSupportedException();
        public string GetLhServerBackupPath() => throw new NotSupportedException();
        public void SetLhServerBackupPath(string path) => throw new NotSupportedException();

        #endregion
    }
}
