using System;
using System.Collections.Generic;
using CyroTix.Server.CoreApi.ApiKeys;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Server.Network.Lib.Attributes.Routing;
using CyroTix.Toolkit;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Server;
using CyroTix.MultiLang;
using CyroTix.Framework;
using CyroTix.Framework.Currency;
using CyroTix.Server.CoreApi.Configuration;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Exclusive Api for Admins.
    /// </summary>
    public interface IAdminApi
    {
        /// <summary>
        /// Disable Beat for given <paramref name="installId"/>
        /// </summary>        
        [DataManagamentAdministratorPermission]
        void DisableBeat(string installId);

        /// <summary>
        /// Clear all cached connections for specified <paramref name="installId"/>.
        /// </summary>      
        [DataManagamentAdministratorPermission]
        void ClearConnectionPool(string installId);

        /// <summary>
        /// <para>
        /// Set server password. Uses MD5 hash.
        /// </para><para>
        /// Make sure you pass the md5 hashed password, not the plain text password!
        /// </para>
        /// </summary>        
        [DataManagamentAdministratorPermission]
        void SetServerPassword(string newServerPasswordMd5Hash);

        /// <summary>
        /// Deletes all supported CyroTix database tables from <see cref="installId" />.
        /// </summary>        
        [DataManagamentAdministratorPermission]
        void DeleteDbTables(string installId, string dbUser, string dbPassword, string dbAuth,
            List<string> importTables, List<string> selectionTables, List<string> rightsTables);

        /// <summary>
        /// Deletes all data from specified <paramref name="tablesToDelete"/> from specified <paramref name="installId"/>.
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void DeleteDbTableData(string installId, string dbUser, string dbPassword, string dbAuth, List<string> tablesToDelete);

        /// <summary>
        /// <para>
        /// Generates a new CyroTix database at server with name, user, password and authentication.
        /// </para><para>
        /// It's recomended to refresh all metadata with <see cref="MetaDataManipulationApi.RefreshInstallIdMetaData" /> after this operation.
        /// </para>
        /// </summary>
        [DataManagamentAdministratorPermission]
        void CreateDb(string installId, string dbUser, string dbPassword, string dbName, string dbAuth, string dbServer = "", bool useOwnPaths = false, string mdfPath = "", string ldfPath = "", string collation = "");

        /// <summary>
        /// Removes an <see cref="installId" />. CAN NOT BE UNDONE.
        /// </summary>        
        [DataManagamentAdministratorPermission]
        bool RemoveInstallId(string installId);

        /// <summary>
        /// Sets the allowed IPs/IP-ranges that can access the webserver.
        /// </summary>      
        [GlobalRightPermission(GlobalRights.Administrator)]
        [DataManagamentAdministratorPermission]
        void SetWebserverAccessList(string[] accessList);

        /// <summary>
        /// Gets the allowed IPs/IP-ranges that can access the webserver.
        /// </summary>    
        [GlobalRightPermission(GlobalRights.Administrator)]
        [DataManagamentAdministratorPermission]
        string[] GetWebserverAccessList();

        /// <summary>
        /// Sets the server's webserver port.
        /// </summary>
        [GlobalRightPermission(GlobalRights.Administrator)]
        [DataManagamentAdministratorPermission]
        void SetWebserverConfiguration(IWebserverConfiguration webserverConfiguration);

        /// <summary>
        /// Gets the server's webserver port.
        /// </summary>
        [DataManagementCustomizerPermission]
        IWebserverConfiguration GetWebserverConfiguration();

        /// <summary>
        /// Checks if Crsf for html bridge is enabled
        /// </summary>     
        bool IsCrsfEnabled();

        /// <summary>
        /// <para>
        /// This function will regenerate the JavaScipt bricks hash codes.
        /// </para>
        /// <para>
        /// HIDDEN UNIT TESTED FUNCTION
        /// </para>
        /// </summary>
        /// <returns>
        /// List of JavaScript bricks, that have a changed hash code.
        /// </returns>
        [GlobalRightPermission(GlobalRights.Administrator)]
        [DataManagamentAdministratorPermission]
        string[] CheckJavaScriptBricks();

        /// <summary>
        /// Gets the general (fallback) auto log off time in minutes.
        /// </summary>     
        [DataManagamentAdministratorPermission]
        string GetGeneralAutoLogOffTime();

        /// <summary>
        /// Sets the general (fallback) auto log off time in minutes.
        /// </summary>     
        [DataManagamentAdministratorPermission]
        void SetGeneralAutoLogOffTime(string time);

        /// <summary>
        /// Gets the old obsolete auto log off time in minutes.
        /// </summary>
        string GetAutoLogOffTime();

        /// <summary>
        /// Sets the old obsolete auto log off time in minutes.
        /// </summary>
        [DataManagamentAdministratorPermission]
        void SetAutoLogOffTime(string time);

        /// <summary>
        /// Gets the auto log off time for mobile apps in minutes.
        /// </summary>  
        [DataManagamentAdministratorPermission]
        string GetMobileAutoLogOffTime();

        /// <summary>
        /// Sets the auto log off time for mobile apps in minutes.
        /// </summary>  
        [DataManagamentAdministratorPermission]
        void SetMobileAutoLogOffTime(string time);

        /// <summary>
        /// Gets the auto log off time for web session in minutes.
        /// </summary>  
        [DataManagamentAdministratorPermission]
        string GetWebAutoLogOffTime();

        /// <summary>
        /// Sets the auto log off time for web session in minutes.
        /// </summary>     
        [DataManagamentAdministratorPermission]
        void SetWebAutoLogOffTime(string time);

        /// <summary>
        /// Gets the keep alive time in seconds for web session with opened brick.
        /// </summary>     
        [DataManagamentAdministratorPermission]
        string GetWebKeepAliveTime();

        /// <summary>
        /// Sets the keep alive time in seconds for web session with opened brick.
        /// </summary>    
        [DataManagamentAdministratorPermission]
        void SetWebKeepAliveTime(string time);


        /// <summary>
        /// Deletes the defx from the backup folder in case it's detectd to be corrupted on server start
        /// </summary>        
        [DataManagamentAdministratorPermission]
        void DeleteDefxCopy(string installId);

        /// <summary>
        /// Inserts the defx in the backup folder in case it's not detectd to be corrupted on server start
        /// </summary>    
        [DataManagamentAdministratorPermission]
        void CreateDefxCopy(string installId);

        /// <summary>
        /// Testing method, only usefull for testcases.
        /// </summary>     
        [DataManagamentAdministratorPermission]
        void SetInstallIdLangs(string installId, string[] languages);

        /// <summary>
        /// Get API keys from server file
        /// </summary>
        [DataManagamentAdministratorPermission]
        ApiKeyList GetApiKeys();

        /// <summary>
        /// Set API keys in server file
        /// </summary>
        [DataManagamentAdministratorPermission]
        void SetApiKeys(ApiKeyList keys);

        /// <summary>
        /// Set the language used when server admin connects to server.
        /// </summary>     
        [DataManagamentAdministratorPermission]
        void SetAdminLanguage(string adminLanguage);

        /// <summary>
        /// Sets file in dir inactive.
        /// </summary>    
        [DataManagamentAdministratorPermission]
        void DeactivateInstallId(string installId);

        /// <summary>
        /// Sets file in dir active.
        /// </summary>        
        [DataManagamentAdministratorPermission]
        void ActivateInstallId(string installId);

        /// <summary>
        ///  Get internal connection string.
        /// </summary>      
        string InternalConnectionString(string installId, bool fromDataManagement, bool useMaster = false, bool useAlternativeSettings = false, string alternativeAuthentication = null, string alternativeUserName = null, string alternativePassword = null);

        /// <summary>
        /// Gets Data like only with internalInstallIdActive already active file.
        /// </summary>        
        [DataManagementCustomizerPermission]
        InstallIdConfiguration[] GetInstallIds();

        /// <summary>
        /// Restores the backed up defx for the install id if that is contaminated/incorrect to the original one
        /// For backup see CreateDefxCopy
        /// </summary>
        [DataManagamentAdministratorPermission]
        void RevertDefXFromCopy(string installId);

        /// <summary>
        /// Checks the authentication type of an install id, in comparison with the one written on Server Data
        /// </summary>        
        [DataManagementCustomizerPermission]
        bool CheckValidDbAuthentication(string installId);

        /// <summary>
        /// Checks the alternative authentication type of an install id, in comparison with the one written on Server Data.<br/>
        /// If dbPass or dbUser are empty, the already existing ones are used.
        /// </summary>
        bool CheckValidAlternativeDbAuthentication(string installId, DbAuthentication dbAuth, string dbPass, string dbUser);

        /// <summary>
        /// Enables the beat for this session. Multiple calls have no further impact.
        /// Always call DisableHeartbeat when done!
        /// </summary>      
        [DataManagamentAdministratorPermission]
        void EnableBeat(string installId);

        /// <summary>
        /// Enables the task processing for install id
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void EnableTaskProcessing(string installId);

        /// <summary>
        /// Disables the task processing for install id.
        /// </summary>     
        [DataManagamentAdministratorPermission]
        void DisableTaskProcessing(string installId);

        /// <summary>
        /// Returns if the provided installid has task processing enabled
        /// </summary>     
        bool IsTaskProcessingEnabled(string installId);

        /// <summary>
        /// Change the default page switch for that webserver if redirect is false
        /// </summary>        
        [DataManagementCustomizerPermission]
        void SetWebserverDefaultPage(string prefix, string newDefaultPage);

        /// <summary>
        /// Sets the transaction sender.
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void SetTransactionSenderGuid(string installId);

        /// <summary>
        /// Sets the transaction listener installation guid.
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void SetTransactionListenerGuid(Guid senderGuid, string installId);

        /// <summary>
        /// Sets the listener transaction Number for this database.
        /// </summary>    
        [DataManagamentAdministratorPermission]
        void SetListenerTransactionNumber(int number, string installId);

        /// <summary>
        /// Sets the sender transaction Number for this database.
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void SetSenderTransactionNumber(int number, string installId);

        /// <summary>
        /// Deletes the transaction informations.
        /// </summary>        
        [DataManagamentAdministratorPermission]
        void DeleteTransactionInfo(string installId);

        /// <summary>
        /// Sets the last upgrade version in the stored file.
        /// </summary>      
        [DataManagamentAdministratorPermission]
        void SetLastUpgradeVersion(string version, string installId);

        /// <summary>
        /// Sets the last upgrade translation.
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void SetLastTranslation(MultiLangString lastTranslation, string installId);

        /// <summary>
        /// Sets version of CyroTix server at last start.
        /// </summary>
        [DataManagamentAdministratorPermission]
        void SetInstallIdInfoVersion(string installId, string version, string hash);

        /// <summary>
        /// Sets the system package hash.
        /// </summary>        
        [DataManagementCustomizerPermission]
        void SetInstallIdInfoSystemPackageHash(string installId, string hash);

        /// <summary>
        /// Sets the def db hash.
        /// </summary>        
        [DataManagementCustomizerPermission]
        void SetInstallIdInfoDefDbHash(string installId, string hash);

        /// <summary>
        /// Return the data.zip file hash.
        /// </summary>       
        [DataManagementCustomizerPermission]
        string GetDataZipFileHash();

        /// <summary>
        /// Return the def db part of data.zip file hash.
        /// </summary>       
        [DataManagementCustomizerPermission]
        string GetDefDbFileHash(string installId);

        /// <summary>
        /// Checks whether all need DefDBs and sys-packages are present - and not obsolete.
        /// </summary>        
        [DataManagementCustomizerPermission]
        string CheckImageCompleteness(string installId, string errMessageHeader, bool skipPackageRepo, bool reportOnly, string outputFile = null);

        /// <summary>
        /// Updates various informations to mark the snapshot completeness as valid.
        /// </summary>        
        [DataManagementCustomizerPermission]
        void ForceImageCompleteness(string installId);

        /// <summary>
        /// Sets managed server activity to false
        /// </summary>  
        [DataManagamentAdministratorPermission]
        void EnableServiceMode(string installId);

        /// <summary>
        /// Sets managed server activity to true
        /// </summary>  
        [DataManagamentAdministratorPermission]
        void DisableServiceMode(string installId);

        /// <summary>
        /// Inserts an installation id.
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void InsertInstallId(string user, string password, string dataPath, string installId, string dbServer, string dbName, string dbType, string dbAuth, SapConfiguration[] sapIds, string url, string optionalText, string clickOnceName, string clickOnceArguments, string mainLanguage, string defaultLocale, string optionalLoginInformation, bool dbEncryptConnection, bool dbNotTrustServerCertificate);

        /// <summary>
        /// Return true if can connect to server and therefor database can be created or altered - otherwise false
        /// </summary>        
        [DataManagamentAdministratorPermission]
        bool DbServerReachable(string installId, string dbUser = "", string dbPassword = "", string dbserver = "");

        /// <summary>
        /// Checks if given <see cref="installId"/> exists on the SQLServer
        /// </summary>        
        [DataManagementCustomizerPermission]
        bool DbExists(string installId);

        /// <summary>
        /// Checks if given <see cref="installId"/> contains the given <see cref="tableName"/>
        /// </summary>      
        [DataManagementCustomizerPermission]
        bool TableExists(string installId, string tableName);

        /// <summary>
        /// Return true if this install id is upgraded needed.
        /// </summary>        
        [DataManagementCustomizerPermission]
        bool UpgradeNeeded(string installId);

        /// <summary>
        /// Gets version of CyroTix server at last start.
        /// </summary>
        [DataManagamentAdministratorPermission]
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        LhVersion GetInstallIdVersion(string installId);

        /// <summary>
        /// Sets the last backup date and duration of backup for specified <see cref="installId"/>
        /// </summary>     
        [DataManagamentAdministratorPermission]
        void SetLastBackupDateAndDuration(string installId, DateTime date, double duration);

        /// <summary>
        /// Sets the <see cref="date"/> of last backup done for specified <see cref="installId"/>
        /// </summary>      
        [DataManagamentAdministratorPermission]
        void SetCreationDate(string installId, DateTime date);

        /// <summary>
        /// Return true if the beat is enabled for the given install id - otherwise false.
        /// </summary>      
        [DataManagamentAdministratorPermission]
        bool IsBeatEnabled(string installId);

        /// <summary>
        /// Return the admin language.
        /// </summary>       
        [DataManagementCustomizerPermission]
        string GetAdminLanguage();

        /// <summary>
        /// Return true if the installid sends out transactions.
        /// </summary>        
        [DataManagementCustomizerPermission]
        bool IsTransactionSender(string installId);

        /// <summary>
        /// Return true if the given installid receive transactions.
        /// </summary>       
        [DataManagementCustomizerPermission]
        bool IsTransactionListener(string installId);

        /// <summary>
        /// Return the sender database guid for this listener.
        /// </summary>        
        [DataManagementCustomizerPermission]
        Guid? GetTransactionSenderGuid(string installId);

        /// <summary>
        /// Gets the transaction listener installation guid.
        /// </summary>        
        [DataManagementCustomizerPermission]
        Guid? GetTransactionListenerGuid(string installId);        

        /// <summary>
        /// Gets the listener transaction Number for this database.
        /// </summary>       
        [DataManagementCustomizerPermission]
        int GetListenerTransactionNumber(string installId);

        /// <summary>
        /// Gets the sender transaction Number for this database.
        /// </summary>        
        [DataManagementCustomizerPermission]
        int GetSenderTransactionNumber(string installId);

        /// <summary>
        /// Return the last upgrade version from the stored file.
        /// </summary>       
        [DataManagementCustomizerPermission]
        string GetLastUpgradeVersion(string installId);

        /// <summary>
        /// Returns the last upgrade translation.
        /// </summary>       
        [DataManagementCustomizerPermission]
        MultiLangString GetLastTranslation(string installId);

        /// <summary>
        /// GetRedirect mode returns value if redirect mode is true otherwise false.
        /// </summary>      
        [DataManagementCustomizerPermission]
        bool GetRedirectMode(string prefix, string absoluteUri);

        /// <summary>
        /// Returns web server default page if redirect mode is false the value will be set.
        /// </summary>       
        [DataManagementCustomizerPermission]
        string GetWebserverDefaultPage(string prefix, string absoluteUri);

        /// <summary>
        /// <para>
        /// Checks whether continuous integrity checks are performed for install id. If not, they are performed once.
        /// </para>
        /// <para>
        /// If there are changes in defined objects (defx), the file 'userconfig.xml' will be deleted to ensure defx is up to date.
        /// </para>
        /// </summary>
        /// <param name="installId">install id for which informations should be checked.</param>
        /// <param name="throwException">Whether an exception should be thrown in case incomplete.</param>
        /// <exception cref="LhBaseException">Thrown, when informations not complete.</exception>        
        [DataManagementCustomizerPermission]
        void CheckInstallIdInfo(string installId, bool throwException = true);

        /// <summary>
        /// Recover multi user mode for given install ids.
        /// </summary>        
        [DataManagamentAdministratorPermission]
        void RecoverMultiUserModeForInstallId(string installId);

        /// <summary>
        /// Checks if a license file exists and if so checks if all informations are not empty or null.
        /// </summary>       
        string HasValidLicenceInformationsFile();

        /// <summary>
        /// Checks if the installid exists on the server and returns the result.
        /// </summary>      
        [DataManagementCustomizerPermission]
        bool ContainsInstallId(string installid);

        /// <summary>
        /// Checks if the installid is active.
        /// </summary>       
        [DataManagementCustomizerPermission]
        bool InstallIdActive(string installId);

        /// <summary>
        /// Internal called when the logout is already called - must be public because otherwise the remoting can't call it.
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        bool InternalInstallIdActive(string installId);

        /// <summary>
        /// Database Name of CyroTix Server installation.
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        [DataManagementCustomizerPermission]
        string DbName(string installId);

        /// <summary>
        /// Database Servername of CyroTix Server installation.
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        [DataManagementCustomizerPermission]
        string DbServername(string installId);

        /// <summary>
        /// Database language of CyroTix Server installation.
        /// </summary>        
        [DataManagementCustomizerPermission]
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        string DbLanguage(string installId);

        /// <summary>
        /// Database type of CyroTix Server installation.
        /// </summary>       
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        [DataManagementCustomizerPermission]
        string DbType(string installId);

        /// <summary>
        /// Returns the maschine name.
        /// </summary>
        /// <returns>
        /// Maschine name.
        /// </returns>       
        string GetMaschineName();

        /// <summary>
        /// Returns current datetime on server.
        /// </summary>
        /// <returns>
        /// Current DateTime of Server.
        /// </returns>       
        DateTime GetCurrentDateTime();

        /// <summary>
        /// Returns the maschine ip.
        /// </summary>     
        string GetMaschineIp();

        /// <summary>
        /// Returns the server's version. It is marked NonAuthorize, so callers can reach it without
        /// passing the permission checks that guard most members here; keep anything
        /// installation-specific out of what it returns. Its cache rule is NoneVersion, as with
        /// IsUsingOldNetworkApi, unlike the AllVersions rule on the per-install getters. Switching
        /// it to AllVersions or adding a permission attribute changes who can read it and how the
        /// result is cached.
        /// </summary>
        [NonAuthorize]
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        Version GetServerVersion();

        /// <summary>
        /// Returns the server's .NET version as a string. It has no permission or cache attribute,
        /// unlike most members of this interface, so the result is fetched again on each call.
        /// Adding one of those attributes changes who may call it and how often the server does the
        /// work.
        /// </summary>
        string GetServerNetVersion();

        /// <summary>
        /// Returns the machine's operating system as a string. It has no permission or cache
        /// attribute, the same as GetMaschineName and GetMaschineIp.
        /// </summary>
        string GetMaschineOperatingSystem();

        /// <summary>
        /// Returns the server's running threads, one ThreadStatus per entry, as a snapshot taken at
        /// call time. It has no permission attribute, unlike the Administrator-only members around
        /// it. It has no cache attribute either, which fits data that changes between calls.
        /// </summary>
        ThreadStatus[] GetRunningThreads();

        /// <summary>
        /// Gets the install ids, which are in the service mode.
        /// </summary>        
        string[] InternalGetActiveInstallIds();

        /// <summary>
        /// Gets the install ids, which are inactive.
        /// </summary>       
        string[] InternalGetInactiveInstallIds();

        /// <summary>
        /// Gets the webserver unauhenticated redirect.
        /// </summary>
        /// <param name="prefix">Host prefx for webserver similar to localhost:8535/.</param>       
        string InternalGetWebserverUnauthenticatedRedirect(string prefix);

        /// <summary>
        /// Server checks if installId exists.
        /// </summary>       
        bool InternalInstallIdExists(string installId);

        /// <summary>
        /// Gets the server password.
        /// </summary>        
        string InternalGetServerPassword();

        /// <summary>
        /// Get performance statistics as CSV-formatted string.
        /// </summary>
        /// <remarks>
        /// Hidden.
        /// </remarks>
        /// <returns>Performance statistics as CSV formatted text.</returns>        
        string GetPerformanceCsv();

        /// <summary>
        /// Header lines for performance statistics CSV.
        /// </summary>
        /// <remarks>Hidden.</remarks>
        /// <returns>Header lines as CSV.</returns>        
        string GetPerformanceCsvHeader();

        /// <summary>
        /// Get per-call performance data as CSV-formatted string.
        /// </summary>
        /// <remarks>
        /// Hidden.
        /// </remarks>
        /// <returns>Per call performance data CSV.</returns>        
        string GetPerformanceDump();

        /// <summary>
        /// Reset performance counters and estimates.
        /// </summary>
        /// <remarks>
        /// Hidden.
        /// </remarks>        
        void ResetPerformanceCounters();

        /// <summary>
        /// Return performance query stats as csv string.
        /// </summary>      
        string GetQueryCounterCsv();

        /// <summary>
        /// Return performance non query stats as csv string.
        /// </summary>       
        string GetNonQueryCounterCsv();

        /// <summary>
        /// Return dm users for tracing.
        /// </summary>       
        List<string> GetDmUsers();

        /// <summary>
        /// Set dm users for tracing.
        /// </summary>        
        void SetDmUsers(List<string> dmUsers);

        /// <summary>
        /// Reset performance query counter.
        /// </summary>        
        void ResetQueryCounter();

        /// <summary>
        /// Reset performance non query counter.
        /// </summary>        
        void ResetNonQueryCounter();

        /// <summary>
        /// Get performance call counter as csv string.
        /// </summary>       
        string GetCallCounterCsv();

        /// <summary>
        /// Reset performance call counter.
        /// </summary>        
        void ResetCallCounter();

        /// <summary>
        /// Get performance rule statistics as CSV-formatted string.
        /// </summary>
        /// <remarks>
        /// Hidden.
        /// </remarks>
        /// <returns>Performance statistics as CSV formatted text.</returns>
        string GetRuleCounterCsv();

        /// <summary>
        /// Reset performance rule counter.
        /// </summary>
        void ResetRuleCounter();

        /// <summary>
        /// Get debug Request / Response states as CSV formatted text.
        /// </summary>
        /// <returns>Debug Request / Response states as CSV formatted text.</returns>
        string GetCurrentStateCsv();

        /// <summary>
        /// Get information about rule dependencies.
        /// Requires <see cref="Server.Cache.RuleCleanUpExecutionDependencyLevels"/> to be greater than 0.
        /// </summary>
        /// <returns>Dict<ruleId, Deque<dependends on ruleId>></returns>        
        IReadOnlyDictionary<int, IReadOnlyList<int>> GetExecutionDependencies(string installId);

        /// <summary>
        /// Get network configuration used for network api switch.
        /// </summary>        
        [NonAuthorize]
        ServerNetworkConfiguration GetNetworkConfiguration();

        /// <summary>
        /// Set network configuration.
        /// </summary>
        [DataManagamentAdministratorPermission]
        void SetNetworkConfiguration(ServerNetworkConfiguration flags);

        /// <summary>
        /// Avoids auto logging off for 5 minutes.
        /// </summary>
        void AvoidAutoLogOff();

        /// <summary>
        /// Gets the server statistics like uptime etc.
        /// </summary>       
        [SandBoxTask]
        ServerStatus ServerStatus();

        /// <summary>
        /// Returns the configuration of a single installation. It has no permission attribute,
        /// while GetInstallIds, which returns every InstallIdConfiguration, requires
        /// DataManagementCustomizerPermission. Anything added to InstallIdConfiguration can
        /// therefore be read through this call without that permission.
        /// </summary>
        InstallIdConfiguration GetInstallIdData(string installId);

        /// <summary>
        /// Get install id specific URL via which the app can be reached by users, etc.
        /// </summary>
        string GetInstallIdUrl(string installId);

        /// <summary>
        /// Loads the current server license.
        /// </summary>       
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        ILicense GetLicense(string installId);

        /// <summary>
        /// Get license usage info as string.
        /// </summary>        
        [DataManagamentAdministratorPermission]
        string GetLicenseUsageInfo(string installId);        

        /// <summary>
        /// Gets the data path of a CyroTix installation.
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        [SandBoxTask]
        string GetDataPath(string installId);

        /// <summary>
        /// Get MainLanguage of a CyroTix installation.
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        LHLangs GetMainLanguage(string installId);

        /// <summary>
        /// Gets the Package Repository Path for an <paramref name="installId"/>.
        /// </summary>
        string GetPackageRepositoryPath(string installId);

        /// <summary>
        /// Sets whether or not the method of inserting Installation-Files should use an alternative method
        /// </summary>    
        void SetUseOldBackupMethod(bool useOldBackupMethod);

        /// <summary>
        /// Returns whether or not the method of inserting Installation-Files should use an alternative method
        /// </summary>  
        bool GetUseOldBackupMethod();

        /// <summary>
        /// Gets the Package Repository Path from the server file
        /// </summary>
        string GetCommonRepositoryPath();

        /// <summary>
        /// Sets the Package Repository Path for an <paramref name="installId"/>
        /// </summary>
        void SetPackageRepositoryPath(string installId, string path, bool useCommon);

        /// <summary>
        /// Sets the common Package Repository Path in the server file
        /// </summary>
        void SetCommonRepositoryPath(string path);

        /// <summary>
        /// Get DefaultLocale of a CyroTix installation.
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        string GetDefaultLocale(string installId);

        /// <summary>
        /// Get MainLanguage of a CyroTix installation.
        /// </summary>       
        string GetMainLanguageFromFile(string installIdDataPath);

        /// <summary>
        /// Get DefaultLocale of a CyroTix installation.
        /// </summary>       
        string GetDefaultLocaleFromFile(string installIdDataPath);

        /// <summary>
        /// Clears the cache.
        /// </summary>
        /// <param name="type">Cache Type</param>       
        void ClearCache(CacheType type);

        /// <summary>
        /// Returns the authentication port for authentication initialization.
        /// </summary>        
        [NonAuthorize]
        int GetAuthenticationServicePort();

        /// <summary>
        /// Get server's spn name for Kerberos.
        /// </summary>        
        [NonAuthorize]
        string GetSpnName();

        /// <summary>
        /// Returns the absolute server log file path.
        /// </summary>       
        string GetServerFileLogPath();

        /// <summary>
        /// Return the user config path for this server installation.
        /// </summary>
        string GetUserConfigPath();

        /// <summary>
        /// Returns whether the special install ID is in service mode (not accessable)
        /// </summary>
        bool IsInstallIdInServiceMode(string installId);

        /// <summary>
        /// Returns the value that specifies if the install id is in production mode
        /// -1 development, 0 production
        /// </summary>
        int GetInstallIdSystemType(string installId);

        /// <summary>
        /// Updates the value that specifies if the install id is in production mode
        /// -1 development, 0 production
        /// </summary>
        void SetInstallIdSystemType(string installId, int newType);

        /// <summary>
        /// Sets a server flag.
        /// </summary>
        void SetServerFlag(string name, string value);

        /// <summary>
        /// Gets a server flag.
        /// </summary>
        string GetServerFlag(string name);

        /// <summary>
        /// Gets the installid's sql server major version
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        string GetMajorSqlServerVersion();

        /// <summary>
        /// Returns the corresponding Microsoft SQL Server Version.
        /// </summary>        
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        string GetSqlServerVersion(string installId);

        /// <summary>
        /// Get install id language list.
        /// </summary>      
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        string[] GetInstallIdLangs(string installId);

        /// <summary>
        /// Get all currencies configured for the specified install id.
        /// </summary>       
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        LHCurrencies[] GetInstallIdCurrencies(string installId);

        /// <summary>
        /// Get all sidecurrencies configured for the specified <paramref name="installId"/>.
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        LHCurrencies[] GetSideCurrencies(string installId);

        ///<summary>
        /// Get base currency for the specified install id.
        ///</summary>       
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        LHCurrencies GetMainCurrency(string installId);

        /// <summary>
        /// <para>
        /// Adds LHCurrencies.
        /// </para>
        /// <para>
        /// Does not create the column for the currency (please use <see cref="MetaDataManipulatorApi.AddCurrency" />)
        /// </para>
        /// </summary>      
        [DataManagamentAdministratorPermission]
        void AddCurrency(string installId, LHCurrencies currency);

        /// <summary>
        /// Returns true if old API should be used, else false.
        /// </summary>       
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        bool IsUsingOldNetworkApi();

        /// <summary>
        /// Returns true if DeepScanRulesWhenActivatingInstallId is set to true.
        /// This will perform a full check and fix cyrotix rules when loading install id.
        /// </summary>
        bool DeepScanRulesWhenActivatingInstallId();

        /// <summary>
        /// This function request updates on user rights on defined objects
        /// It can take several ours to execute so it's done in a ThreadTask or a new Thread
        /// </summary>       
        [DataManagamentAdministratorPermission]
        void SystemUserRightsUpdate(string installId);

        /// <summary>
        /// Get current dynamic data for given <paramref name="installId"/>.
        /// </summary>        
        [DataManagementCustomizerPermission]
        InstallIdDynamicData GetInstallIdDynamicData(string installId, bool fullCheck = true);

        /// <summary>
        /// Gets whether the Package Repository is common or install ID specific
        /// </summary>
        bool GetUseCommonPackageRepositoryPath(string installId);

        /// <summary>
        /// Sets whether the Package Repository is common or install ID specific set
        /// </summary>
        void SetUseCommonPackageRepositoryPath(string installId, bool useCommon);

        /// <summary>
        /// Returns available SQL Server Collations
        /// </summary>        
        [DataManagamentAdministratorPermission]
        List<string> GetDbCollations(string installId);

        /// <summary>
        /// Gets the Server's current default collation
        /// </summary>        
        [DataManagamentAdministratorPermission]
        string GetDbCollation(string installId);

        /// <summary>
        /// Checks whether a client with called Machinename is the local machine and returns true otherwise it returns false
        /// </summary>        
        bool ClientRunsOnServer(string clientMachineName);

        /// <summary>
        /// Takes the selected install id offline if serverfile.Offline-Installids (semicolon separated) does contain the InstallId(.ToUpper())
        /// so no access to installids database is possible.
        /// </summary>
        void TakeOffline(string installId);

        /// <summary>
        /// Removes the selected install id from the file install ids. - See <see cref="TakeOffline" />
        /// </summary>
        void TakeOnline(string installId);

        /// <summary>
        /// Returns true if the install id is in server file - Offline Install-Ids and therefore is not available even if activated
        /// </summary>
        bool IsOffline(string installId);

        /// <summary>
        /// Get if transactions for client complete update should be fired on server side
        /// </summary>
        bool GetTransactionForScUpdate();

        /// <summary>
        /// Builds a DefWorld build via server
        /// </summary>
        /// <returns>File bytes</returns>        
        string CreateExportDefDbWorld(string installId);

        /// <summary>
        /// Creates the export database schema
        /// </summary>
        /// <returns>The url to the zip</returns>        
        string CreateExportDatabaseSchema(string installId, int mode);

        /// <summary>
        /// Gets the SQLServer Backup folder path from the server-file
        /// </summary>        
        [DataManagamentAdministratorPermission]
        string GetSqlServerBackupPath();
        /// <summary>
        /// Sets the SQLServer Backup folder path in the server-file
        /// </summary> 
        [DataManagamentAdministratorPermission]
        void SetSqlServerBackupPath(string path);
        /// <summary>
        /// Gets the lhserver Backup folder path from the server-file
        /// </summary>        
        [DataManagamentAdministratorPermission]
        string GetLhServerBackupPath();
        /// <summary>
        /// Sets the lhserver Backup folder path from the server-file
        /// </summary>      
        [DataManagamentAdministratorPermission]
        void SetLhServerBackupPath(string path);
    }
}
