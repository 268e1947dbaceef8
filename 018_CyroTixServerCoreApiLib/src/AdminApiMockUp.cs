/*
 * Implements IAdminApi by routing every method through the injected IProxy: each one calls
 * FakeInvoke with its own name taken from nameof, followed by its arguments in parameter order,
 * and methods with a result cast the returned object to their declared type. No state is kept
 * besides the proxy, and nothing is validated, retried or caught here, so exceptions from
 * FakeInvoke reach the caller unchanged. Because the names come from nameof, renaming a method
 * also changes the string sent to the proxy. Cast failures surface at the caller: an unexpected
 * type throws InvalidCastException, and a null result throws when unboxed to a value type.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.CoreApi.Configuration;
using CyroTix.Framework;
using CyroTix.Framework.Currency;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Server;
using CyroTix.Server.CoreApi.ApiKeys;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.License;

namespace CyroTix.Server.CoreApi.Lib
{
	/// <summary>
	/// Holds no data of its own; each interface member is a one-line forward, so adding a member to
	/// IAdminApi means adding another forward here with the same name, argument order and cast.
	/// </summary>
	public class AdminApiMockUp : IAdminApi
    {
		/// <summary>
		/// The only dependency; readonly, so every call made through one instance reaches the same
		/// proxy.
		/// </summary>
		private readonly IProxy _proxy;

		/// <summary>
		/// Stores the proxy as given without checking it; a null proxy shows up only at the first
		/// member call, as a NullReferenceException.
		/// </summary>
		public AdminApiMockUp(IProxy proxy)
        {
			_proxy = proxy;
		}

		public string GetDataPath(string installId)
		{
			// A string cast lets a null result through unchanged, so callers can get null here;
			// any non-string result throws InvalidCastException.
			return (string)_proxy.FakeInvoke(nameof(GetDataPath), installId);
		}

		public LHLangs GetMainLanguage(string installId)
		{
			return (LHLangs) _proxy.FakeInvoke(nameof(GetMainLanguage), installId);
		}

		public string GetPackageRepositoryPath(string installId)
		{
			return (string) _proxy.FakeInvoke(nameof(GetPackageRepositoryPath), installId);
		}

		public string GetCommonRepositoryPath()
		{
			// Takes no install id, so the call passes nothing to FakeInvoke after the method name.
			return (string)_proxy.FakeInvoke(nameof(GetCommonRepositoryPath));
		}

		public void SetPackageRepositoryPath(string installId, string path, bool useCommon)
		{
			// The three arguments go in parameter order, installId, path, useCommon; the bool is
			// boxed, and the proxy's result is discarded.
			_proxy.FakeInvoke(nameof(SetPackageRepositoryPath), installId, path, useCommon);
		}

		public void SetCommonRepositoryPath(string path)
		{
			_proxy.FakeInvoke(nameof(SetCommonRepositoryPath), path);
		}

		public string GetDefaultLocale(string installId)
		{
			return (string)_proxy.FakeInvoke(nameof(GetDefaultLocale), installId);
		}

		public string GetMainLanguageFromFile(string installIdDataPath)
		{
			return (string) _proxy.FakeInvoke(nameof(GetMainLanguageFromFile), installIdDataPath);
		}

		public string GetDefaultLocaleFromFile(string installIdDataPath)
		{
			return (string)_proxy.FakeInvoke(nameof(GetDefaultLocaleFromFile), installIdDataPath);
		}

		public void ClearCache(CacheType type)
		{
			_proxy.FakeInvoke(nameof(ClearCache), type);
		}

		public int GetAuthenticationServicePort()
		{
			// Unboxing to int needs a boxed int exactly: a null result throws
			// NullReferenceException, and a boxed long such as 8080L throws InvalidCastException
			// even though 8080 fits in an int.
			return (int)_proxy.FakeInvoke(nameof(GetAuthenticationServicePort));
		}

		public string GetSpnName()
		{
			return (string)_proxy.FakeInvoke(nameof(GetSpnName));
		}

		public string GetServerFileLogPath()
		{
			return (string)_proxy.FakeInvoke(nameof(GetServerFileLogPath));
		}

		public string GetUserConfigPath()
		{
			return (string)_proxy.FakeInvoke(nameof(GetUserConfigPath));
		}

		public bool IsInstallIdInServiceMode(string installId)
		{
			// Unboxing to bool: a null result from the proxy throws NullReferenceException rather
			// than reading as false.
			return (bool)_proxy.FakeInvoke(nameof(IsInstallIdInServiceMode), installId);
		}

		public void SetServerFlag(string name, string value)
		{
			_proxy.FakeInvoke(nameof(SetServerFlag), name, value);
		}

		public string GetServerFlag(string name)
		{
			return (string)_proxy.FakeInvoke(nameof(GetServerFlag), name);
		}

		public string GetMajorSqlServerVersion()
		{
			return (string)_proxy.FakeInvoke(nameof(GetMajorSqlServerVersion));
		}

		public string GetSqlServerVersion(string installId)
		{
			return (string)_proxy.FakeInvoke(nameof(GetSqlServerVersion), installId);
		}

		public string[] GetInstallIdLangs(string installId)
		{
			// The result must already be a string[]; an object[] that happens to hold only strings
			// is a different array type and fails this cast with InvalidCastException.
			return (string[])_proxy.FakeInvoke(nameof(GetInstallIdLangs), installId);
		}

		public LHCurrencies[] GetInstallIdCurrencies(string installId)
		{
			// A null result passes through as null, so null as well as an empty array can reach
			// the caller.
			return (LHCurrencies[])_proxy.FakeInvoke(nameof(GetInstallIdCurrencies), installId);
		}

		public LHCurrencies[] GetSideCurrencies(string installId)
		{
			return (LHCurrencies[])_proxy.FakeInvoke(nameof(GetSideCurrencies), installId);
		}

		public LHCurrencies GetMainCurrency(string installId)
		{
			return (LHCurrencies)_proxy.FakeInvoke(nameof(GetMainCurrency), installId);
		}

		public void AddCurrency(string installId, LHCurrencies currency)
		{
			// Both the install id and the currency are passed as separate arguments; nothing is
			// returned, so a failed add shows up only as an exception from FakeInvoke.
			_proxy.FakeInvoke(nameof(AddCurrency), installId, currency);
		}

		public bool IsUsingOldNetworkApi()
		{
			return (bool)_proxy.FakeInvoke(nameof(IsUsingOldNetworkApi));
		}

		public bool DeepScanRulesWhenActivatingInstallId()
		{
			return (bool)_proxy.FakeInvoke(nameof(DeepScanRulesWhenActivatingInstallId));
		}

		public void SystemUserRightsUpdate(string installId)
		{
			_proxy.FakeInvoke(nameof(SystemUserRightsUpdate), installId);
		}

		public InstallIdDynamicData GetInstallIdDynamicData(string installId, bool fullCheck)
		{
			// fullCheck is forwarded as a boxed bool next to the install id; this method does no
			// checking itself.
			return (InstallIdDynamicData)_proxy.FakeInvoke(nameof(GetInstallIdDynamicData), installId, fullCheck);
		}

		public bool GetUseCommonPackageRepositoryPath(string installId)
		{
			return (bool)_proxy.FakeInvoke(nameof(GetUseCommonPackageRepositoryPath), installId);
		}

		public void SetUseCommonPackageRepositoryPath(string installId, bool useCommon)
		{
			_proxy.FakeInvoke(nameof(SetUseCommonPackageRepositoryPath), installId, useCommon);
		}

		public List<string> GetDbCollations(string installId)
		{
			// Casting to List<string> needs that exact class or a subclass; a string[] or any
			// other IEnumerable<string> from the proxy throws InvalidCastException.
			return (List<string>) _proxy.FakeInvoke(nameof(GetDbCollations), installId);
		}

		public string GetDbCollation(string installId)
		{
			return (string)_proxy.FakeInvoke(nameof(GetDbCollation), installId);
		}

		public bool ClientRunsOnServer(string clientMachineName)
		{
			// Takes a client machine name rather than an install id; it is passed through
			// unchanged.
			return (bool)_proxy.FakeInvoke(nameof(ClientRunsOnServer), clientMachineName);
		}
		
		public void TakeOffline(string installId)
		{
			_proxy.FakeInvoke(nameof(TakeOffline), installId);
		}
		
		public void TakeOnline(string installId)
		{
			// TakeOffline and TakeOnline each forward only the install id; this class keeps no
			// offline flag, so IsOffline asks the proxy on every call.
			_proxy.FakeInvoke(nameof(TakeOnline), installId);
		}

		public bool IsOffline(string installId)
		{
			return (bool)_proxy.FakeInvoke(nameof(IsOffline), installId);
		}
		
		public void SetLastBackupDateAndDuration(string installId, DateTime date, double duration)
		{
			// The DateTime and the double are boxed and passed in the order date, duration; no
			// time zone or unit conversion happens here.
			_proxy.FakeInvoke(nameof(SetLastBackupDateAndDuration), installId, date, duration);
		}
		
		public void SetCreationDate(string installId, DateTime date)
		{
			_proxy.FakeInvoke(nameof(SetCreationDate), installId, date);
		}

		public bool IsBeatEnabled(string installId)
		{
			return (bool)_proxy.FakeInvoke(nameof(IsBeatEnabled), installId);
		}

		public string GetAdminLanguage()
		{
			return (string)_proxy.FakeInvoke(nameof(GetAdminLanguage));
		}

		public bool IsTransactionSender(string installId)
		{
			return (bool)_proxy.FakeInvoke(nameof(IsTransactionSender), installId);
		}

		public bool IsTransactionListener(string installId)
		{
			return (bool)_proxy.FakeInvoke(nameof(IsTransactionListener), installId);
		}

		public Guid? GetTransactionSenderGuid(string installId)
		{
			// Nullable unboxing: a null result becomes a Guid? without a value and a boxed Guid
			// becomes one holding it, so null does not throw here, unlike the bool and int
			// methods.
			return (Guid?) _proxy.FakeInvoke(nameof(GetTransactionSenderGuid), installId);
		}

		public Guid? GetTransactionListenerGuid(string installId)
		{
			return (Guid?) _proxy.FakeInvoke(nameof(GetTransactionListenerGuid), installId);
		}

		public int GetListenerTransactionNumber(string installId)
		{
			return (int) _proxy.FakeInvoke(nameof(GetListenerTransactionNumber), installId);
		}

		public int GetSenderTransactionNumber(string installId)
		{
			return (int) _proxy.FakeInvoke(nameof(GetSenderTransactionNumber), installId);
		}

		public string GetLastUpgradeVersion(string installId)
		{
			return (string) _proxy.FakeInvoke(nameof(GetLastUpgradeVersion), installId);
		}

		public MultiLangString GetLastTranslation(string installId)
		{
			return (MultiLangString) _proxy.FakeInvoke(nameof(GetLastTranslation), installId);
		}

		public bool GetRedirectMode(string prefix, string absoluteUri)
		{
			// The prefix and the full URI go as two separate string arguments, prefix first.
			return (bool) _proxy.FakeInvoke(nameof(GetRedirectMode), prefix, absoluteUri);
		}

		public string GetWebserverDefaultPage(string prefix, string absoluteUri)
		{
			return (string) _proxy.FakeInvoke(nameof(GetWebserverDefaultPage), prefix, absoluteUri);
		}

		public void CheckInstallIdInfo(string installId, bool throwException)
		{
			// throwException is only forwarded; this method itself throws only if FakeInvoke does.
			_proxy.FakeInvoke(nameof(CheckInstallIdInfo), installId, throwException);
		}

		public void RecoverMultiUserModeForInstallId(string installId)
		{
			_proxy.FakeInvoke(nameof(RecoverMultiUserModeForInstallId), installId);
		}

		public string HasValidLicenceInformationsFile()
		{
			// Returns a string, not a bool; the proxy result is cast as is, and null passes
			// through.
			return (string) _proxy.FakeInvoke(nameof(HasValidLicenceInformationsFile));
		}

		public bool ContainsInstallId(string installid)
		{
			return (bool) _proxy.FakeInvoke(nameof(ContainsInstallId), installid);
		}

		public IWebserverConfiguration GetWebserverConfiguration()
		{
			// An interface cast: any object implementing IWebserverConfiguration is accepted, and
			// the same instance is handed to the caller rather than a copy.
			return (IWebserverConfiguration) _proxy.FakeInvoke(nameof(GetWebserverConfiguration));
		}

		public bool IsCrsfEnabled()
		{
			return (bool) _proxy.FakeInvoke(nameof(IsCrsfEnabled));
		}

		public bool InstallIdActive(string installId)
		{
			return (bool)_proxy.FakeInvoke(nameof(InstallIdActive), installId);
		}

		public string DbName(string installId)
		{
			return (string)_proxy.FakeInvoke(nameof(DbName), installId);
		}

		public string DbServername(string installId)
		{
			return (string)_proxy.FakeInvoke(nameof(DbServername), installId);
		}

		public string DbLanguage(string installId)
		{
			return (string)_proxy.FakeInvoke(nameof(DbLanguage), installId);
		}

		public string DbType(string installId)
		{
			return (string)_proxy.FakeInvoke(nameof(DbType), installId);
		}

		public string GetMaschineName()
		{
			return (string)_proxy.FakeInvoke(nameof(GetMaschineName));
		}

		public DateTime GetCurrentDateTime()
		{
			// DateTime is a struct, so a null result throws on unboxing; the time is whatever the
			// proxy returns and is not read from the local clock here.
			return (DateTime) _proxy.FakeInvoke(nameof(GetCurrentDateTime));
		}

		public string GetMaschineIp()
		{
			return (string)_proxy.FakeInvoke(nameof(GetMaschineIp));
		}

		public Version GetServerVersion()
		{
			// Version is a class, so a null result passes through as null instead of throwing.
			return (Version) _proxy.FakeInvoke(nameof(GetServerVersion));
		}

		public string GetServerNetVersion()
		{
			return (string)_proxy.FakeInvoke(nameof(GetServerNetVersion));
		}

		public string GetMaschineOperatingSystem()
		{
			return (string)_proxy.FakeInvoke(nameof(GetMaschineOperatingSystem));
		}

		public ThreadStatus[] GetRunningThreads()
		{
			return (ThreadStatus[]) _proxy.FakeInvoke(nameof(GetRunningThreads));
		}

		public string[] InternalGetActiveInstallIds()
		{
			return (string[]) _proxy.FakeInvoke(nameof(InternalGetActiveInstallIds));
		}

		public string[] InternalGetInactiveInstallIds()
		{
			return (string[]) _proxy.FakeInvoke(nameof(InternalGetInactiveInstallIds));
		}

		public string InternalGetWebserverUnauthenticatedRedirect(string prefix)
		{
			return (string) _proxy.FakeInvoke(nameof(InternalGetWebserverUnauthenticatedRedirect), prefix);
		}

		public bool InternalInstallIdExists(string installId)
		{
			return (bool) _proxy.FakeInvoke(nameof(InternalInstallIdExists), installId);
		}

		public string InternalGetServerPassword()
		{
			// The password string is returned exactly as the proxy gives it; no decoding or
			// hashing happens here.
			return (string) _proxy.FakeInvoke(nameof(InternalGetServerPassword));
		}

		public string GetPerformanceCsv()
		{
			return (string) _proxy.FakeInvoke(nameof(GetPerformanceCsv));
		}

		public string GetPerformanceCsvHeader()
		{
			return (string) _proxy.FakeInvoke(nameof(GetPerformanceCsvHeader));
		}

		public string GetPerformanceDump()
		{
			return (string) _proxy.FakeInvoke(nameof(GetPerformanceDump));
		}

		public void ResetPerformanceCounters()
		{
			// The proxy's return value is discarded, so a reset that did nothing looks the same to
			// the caller as one that worked, unless FakeInvoke throws.
			_proxy.FakeInvoke(nameof(ResetPerformanceCounters));
		}

		public string GetQueryCounterCsv()
		{
			return (string) _proxy.FakeInvoke(nameof(GetQueryCounterCsv));
		}

		public string GetNonQueryCounterCsv()
		{
			return (string) _proxy.FakeInvoke(nameof(GetNonQueryCounterCsv));
		}

		public List<string> GetDmUsers()
		{
			return (List<string>) _proxy.FakeInvoke(nameof(GetDmUsers));
		}

		public void SetDmUsers(List<string> dmUsers)
		{
			// A List<string> is not an array, so it goes as a single argument without the wrapping
			// SetWebserverAccessList uses; the same list instance is passed, not a copy.
			_proxy.FakeInvoke(nameof(SetDmUsers), dmUsers);
		}

		public void ResetQueryCounter()
		{
			_proxy.FakeInvoke(nameof(ResetQueryCounter));
		}

		public void ResetNonQueryCounter()
		{
			_proxy.FakeInvoke(nameof(ResetNonQueryCounter));
		}

		public string GetCallCounterCsv()
		{
			return (string) _proxy.FakeInvoke(nameof(GetCallCounterCsv));
		}

		public void ResetCallCounter()
		{
			_proxy.FakeInvoke(nameof(ResetCallCounter));
		}

		public string GetRuleCounterCsv()
		{
			return (string) _proxy.FakeInvoke(nameof(GetRuleCounterCsv));
		}

		public void ResetRuleCounter()
		{
			_proxy.FakeInvoke(nameof(ResetRuleCounter));
		}

		public string GetCurrentStateCsv()
		{
			return (string) _proxy.FakeInvoke(nameof(GetCurrentStateCsv));
		}

		public IReadOnlyDictionary<int, IReadOnlyList<int>> GetExecutionDependencies(string installId)
		{
			// IReadOnlyDictionary is invariant in its value type, so a Dictionary<int, List<int>>
			// fails this cast even though List<int> implements IReadOnlyList<int>; the proxy
			// result must have values typed as IReadOnlyList<int>.
			return (IReadOnlyDictionary<int, IReadOnlyList<int>>) _proxy.FakeInvoke(nameof(GetExecutionDependencies), installId);
		}

		public ServerNetworkConfiguration GetNetworkConfiguration()
		{
			return (ServerNetworkConfiguration) _proxy.FakeInvoke(nameof(GetNetworkConfiguration));
		}

		public void SetNetworkConfiguration(ServerNetworkConfiguration flags)
		{
			_proxy.FakeInvoke(nameof(SetNetworkConfiguration), flags);
		}

		public void AvoidAutoLogOff()
		{
			_proxy.FakeInvoke(nameof(AvoidAutoLogOff));
		}

		public ServerStatus ServerStatus()
		{
			// Inside this method the name ServerStatus names both the returned type and the method
			// itself; nameof yields the string ServerStatus either way.
			return (ServerStatus) _proxy.FakeInvoke(nameof(ServerStatus));
		}

		public InstallIdConfiguration GetInstallIdData(string installId)
		{
			return (InstallIdConfiguration) _proxy.FakeInvoke(nameof(GetInstallIdData), installId);
		}

		public string GetInstallIdUrl(string installId)
		{
			return (string) _proxy.FakeInvoke(nameof(GetInstallIdUrl), installId);
		}

		public ILicense GetLicense(string installId)
		{
			return (ILicense) _proxy.FakeInvoke(nameof(GetLicense), installId);
		}

		public void DisableBeat(string installId)
		{
			_proxy.FakeInvoke(nameof(DisableBeat), installId);
		}

		public void ClearConnectionPool(string installId)
		{
			_proxy.FakeInvoke(nameof(ClearConnectionPool), installId);
		}

		/// <summary>
		/// The value is forwarded exactly as given; no hashing or checking happens here.
		/// </summary>
		public void SetServerPassword(string newServerPasswordMd5Hash)
		{
			_proxy.FakeInvoke(nameof(SetServerPassword), newServerPasswordMd5Hash);
		}

		public void DeleteDbTables(string installId, string dbUser, string dbPassword, string dbAuth, List<string> importTables, List<string> selectionTables, List<string> rightsTables)
		{
			// Database credentials and three table lists travel as seven positional arguments in
			// parameter order, so reordering the parameters changes what the proxy receives at
			// each position.
			_proxy.FakeInvoke(nameof(DeleteDbTables), installId, dbUser, dbPassword, dbAuth, importTables, selectionTables, rightsTables);
		}

		public void DeleteDbTableData(string installId, string dbUser, string dbPassword, string dbAuth, List<string> tablesToDelete)
		{
			_proxy.FakeInvoke(nameof(DeleteDbTableData), installId, dbUser, dbPassword, dbAuth, tablesToDelete);
		}

		public void CreateDb(string installId, string dbUser, string dbPassword, string dbName, string dbAuth, string dbServer, bool useOwnPaths,
			string mdfPath, string ldfPath, string collation)
		{
			// Ten arguments in parameter order; mdfPath and ldfPath are sent even when useOwnPaths
			// is false, since nothing here inspects the flag.
			_proxy.FakeInvoke(nameof(CreateDb), installId, dbUser, dbPassword, dbName, dbAuth, dbServer, useOwnPaths, mdfPath, ldfPath, collation);
		}

		public bool RemoveInstallId(string installId)
		{
			// The bool result is unboxed, so a null result throws rather than reading as a failed
			// removal.
			return (bool) _proxy.FakeInvoke(nameof(RemoveInstallId), installId);
		}

		public void SetWebserverAccessList(string[] accessList)
		{
			// Wrapping the array in an object array keeps it as one argument; with a params
			// object[] parameter a lone string[] would be taken, by array covariance, as the
			// argument list itself and spread into its elements.
			_proxy.FakeInvoke(nameof(SetWebserverAccessList), new object[] { accessList });
		}

		public string[] GetWebserverAccessList()
		{
			// Returns the proxy's array as is, including null.
			return (string[]) _proxy.FakeInvoke(nameof(GetWebserverAccessList));
		}

		public void SetWebserverConfiguration(IWebserverConfiguration webserverConfiguration)
		{
			_proxy.FakeInvoke(nameof(SetWebserverConfiguration), webserverConfiguration);
		}

		public string[] CheckJavaScriptBricks()
		{
			return (string[]) _proxy.FakeInvoke(nameof(CheckJavaScriptBricks));
		}

		public string GetGeneralAutoLogOffTime()
		{
			return (string) _proxy.FakeInvoke(nameof(GetGeneralAutoLogOffTime));
		}

		public void SetGeneralAutoLogOffTime(string time)
		{
			// Auto log-off and keep-alive times travel as strings in both directions; none of
			// these getters and setters parses or range-checks them.
			_proxy.FakeInvoke(nameof(SetGeneralAutoLogOffTime), time);
		}

		public string GetAutoLogOffTime()
		{
			return (string) _proxy.FakeInvoke(nameof(GetAutoLogOffTime));
		}

		public void SetAutoLogOffTime(string time)
		{
			_proxy.FakeInvoke(nameof(SetAutoLogOffTime), time);
		}

		public string GetMobileAutoLogOffTime()
		{
			return (string) _proxy.FakeInvoke(nameof(GetMobileAutoLogOffTime));
		}

		public void SetMobileAutoLogOffTime(string time)
		{
			_proxy.FakeInvoke(nameof(SetMobileAutoLogOffTime), time);
		}

		public string GetWebAutoLogOffTime()
		{
			return (string) _proxy.FakeInvoke(nameof(GetWebAutoLogOffTime));
		}

		public void SetWebAutoLogOffTime(string time)
		{
			_proxy.FakeInvoke(nameof(SetWebAutoLogOffTime), time);
		}

		public string GetWebKeepAliveTime()
		{
			return (string) _proxy.FakeInvoke(nameof(GetWebKeepAliveTime));
		}

		public void SetWebKeepAliveTime(string time)
		{
			_proxy.FakeInvoke(nameof(SetWebKeepAliveTime), time);
		}

		public void DeleteDefxCopy(string installId)
		{
			_proxy.FakeInvoke(nameof(DeleteDefxCopy), installId);
		}

		public void CreateDefxCopy(string installId)
		{
			_proxy.FakeInvoke(nameof(CreateDefxCopy), installId);
		}

		public void SetInstallIdLangs(string installId, string[] languages)
		{
			// languages follows installId, so with two arguments the array stays a single element
			// and needs no extra wrapping.
			_proxy.FakeInvoke(nameof(SetInstallIdLangs), installId, languages);
		}

		public ApiKeyList GetApiKeys()
		{
			return (ApiKeyList) _proxy.FakeInvoke(nameof(GetApiKeys));
		}

		public void SetApiKeys(ApiKeyList keys)
		{
			_proxy.FakeInvoke(nameof(SetApiKeys), keys);
		}

		public void SetAdminLanguage(string adminLanguage)
		{
			_proxy.FakeInvoke(nameof(SetAdminLanguage), adminLanguage);
		}

		public void DeactivateInstallId(string installId)
		{
			_proxy.FakeInvoke(nameof(DeactivateInstallId), installId);
		}

		public void ActivateInstallId(string installId)
		{
			_proxy.FakeInvoke(nameof(ActivateInstallId), installId);
		}

		public string InternalConnectionString(string installId, bool fromDataManagement, bool useMaster, bool useAlternativeSettings, string alternativeAuthentication,
			string alternativeUserName, string alternativePassword)
		{
			// Seven arguments, including the alternative credentials, are forwarded in order; the
			// returned string is cast as is, null included.
			return (string) _proxy.FakeInvoke(nameof(InternalConnectionString), installId, fromDataManagement, useMaster, useAlternativeSettings, alternativeAuthentication,
				alternativeUserName, alternativePassword);
		}

		public InstallIdConfiguration[] GetInstallIds()
		{
			return (InstallIdConfiguration[]) _proxy.FakeInvoke(nameof(GetInstallIds));
		}

		public void RevertDefXFromCopy(string installId)
		{
			_proxy.FakeInvoke(nameof(RevertDefXFromCopy), installId);
		}

		public bool CheckValidDbAuthentication(string installId)
		{
			return (bool) _proxy.FakeInvoke(nameof(CheckValidDbAuthentication), installId);
		}

		public bool CheckValidAlternativeDbAuthentication(string installId, DbAuthentication dbAuth, string dbPass, string dbUser)
		{
			// Argument order follows the parameters, dbAuth then dbPass then dbUser, which differs
			// from the user-then-password order of DeleteDbTables; callers must match each
			// signature.
			return (bool) _proxy.FakeInvoke(nameof(CheckValidAlternativeDbAuthentication), installId, dbAuth, dbPass, dbUser);
		}

		public void EnableBeat(string installId)
		{
			_proxy.FakeInvoke(nameof(EnableBeat), installId);
		}

		public void EnableTaskProcessing(string installId)
		{
			_proxy.FakeInvoke(nameof(EnableTaskProcessing), installId);
		}

		public void DisableTaskProcessing(string installId)
		{
			_proxy.FakeInvoke(nameof(DisableTaskProcessing), installId);
		}

		public bool IsTaskProcessingEnabled(string installId)
		{
			return (bool) _proxy.FakeInvoke(nameof(IsTaskProcessingEnabled), installId);
		}

		public void SetWebserverDefaultPage(string prefix, string newDefaultPage)
		{
			_proxy.FakeInvoke(nameof(SetWebserverDefaultPage), prefix, newDefaultPage);
		}

		public void SetTransactionSenderGuid(string installId)
		{
			_proxy.FakeInvoke(nameof(SetTransactionSenderGuid), installId);
		}

		public void SetTransactionListenerGuid(Guid senderGuid, string installId)
		{
			// Here installId comes last, after senderGuid, unlike the getters where it is the only
			// argument; the guid is boxed.
			_proxy.FakeInvoke(nameof(SetTransactionListenerGuid), senderGuid, installId);
		}

		public void SetListenerTransactionNumber(int number, string installId)
		{
			// number precedes installId, and the same value-first order holds for
			// SetSenderTransactionNumber, SetLastUpgradeVersion and SetLastTranslation.
			_proxy.FakeInvoke(nameof(SetListenerTransactionNumber), number, installId);
		}

		public void SetSenderTransactionNumber(int number, string installId)
		{
			_proxy.FakeInvoke(nameof(SetSenderTransactionNumber), number, installId);
		}

		public void SetLastUpgradeVersion(string version, string installId)
		{
			_proxy.FakeInvoke(nameof(SetLastUpgradeVersion), version, installId);
		}

		public void SetLastTranslation(MultiLangString lastTranslation, string installId)
		{
			_proxy.FakeInvoke(nameof(SetLastTranslation), lastTranslation, installId);
		}

		public void SetInstallIdInfoVersion(string installId, string version, string hash)
		{
			// version and hash follow the install id, in that order.
			_proxy.FakeInvoke(nameof(SetInstallIdInfoVersion), installId, version, hash);
		}

		public void SetInstallIdInfoSystemPackageHash(string installId, string hash)
		{
			_proxy.FakeInvoke(nameof(SetInstallIdInfoSystemPackageHash), installId, hash);
		}

		public void SetInstallIdInfoDefDbHash(string installId, string hash)
		{
			_proxy.FakeInvoke(nameof(SetInstallIdInfoDefDbHash), installId, hash);
		}

		public string GetDataZipFileHash()
		{
			return (string) _proxy.FakeInvoke(nameof(GetDataZipFileHash));
		}

		public string GetDefDbFileHash(string installId)
		{
			return (string) _proxy.FakeInvoke(nameof(GetDefDbFileHash), installId);
		}

		public string CheckImageCompleteness(string installId, string errMessageHeader, bool skipPackageRepo, bool reportOnly, string outputFile = null)
		{
			// When outputFile is omitted its default null is still sent as the fifth argument, so
			// the proxy always receives five values after the name.
			return (string) _proxy.FakeInvoke(nameof(CheckImageCompleteness), installId, errMessageHeader, skipPackageRepo, reportOnly, outputFile);
		}

		public void ForceImageCompleteness(string installId)
		{
			_proxy.FakeInvoke(nameof(ForceImageCompleteness), installId);
		}

		public void EnableServiceMode(string installId)
		{
			_proxy.FakeInvoke(nameof(EnableServiceMode), installId);
		}

		public void DisableServiceMode(string installId)
		{
			_proxy.FakeInvoke(nameof(DisableServiceMode), installId);
		}

		public void InsertInstallId(string user, string password, string dataPath, string installId, string dbServer, string dbName, string dbType, string dbAuth, SapConfiguration[] sapIds, string url, string optionalText, string clickOnceName, string clickOnceArguments, string mainLanguage, string defaultLocale, string optionalLoginInformation, bool dbEncryptConnection, bool dbNotTrustServerCertificate)
		{
			// All eighteen parameters go through in declaration order; sapIds travels as one array
			// argument among many, so it is not spread into separate values.
			_proxy.FakeInvoke(nameof(InsertInstallId), user, password, dataPath, installId, dbServer, dbName, dbType, dbAuth, sapIds, url, optionalText, clickOnceName, clickOnceArguments, mainLanguage, defaultLocale, optionalLoginInformation, dbEncryptConnection, dbNotTrustServerCertificate);
		}

		public bool DbServerReachable(string installId, string dbUser, string dbPassword, string dbserver)
		{
			return (bool) _proxy.FakeInvoke(nameof(DbServerReachable), installId, dbUser, dbPassword, dbserver);
		}

		public bool DbExists(string installId)
		{
			return (bool) _proxy.FakeInvoke(nameof(DbExists), installId);
		}

		public bool TableExists(string installId, string tableName)
		{
			return (bool) _proxy.FakeInvoke(nameof(TableExists), installId, tableName);
		}

		public bool UpgradeNeeded(string installId)
		{
			return (bool) _proxy.FakeInvoke(nameof(UpgradeNeeded), installId);
		}

		public LhVersion GetInstallIdVersion(string installId)
		{
			return (LhVersion) _proxy.FakeInvoke(nameof(GetInstallIdVersion), installId);
		}

		public void DeleteTransactionInfo(string installId)
		{
			_proxy.FakeInvoke(nameof(DeleteTransactionInfo), installId);
		}

		public bool GetTransactionForScUpdate()
		{
			return (bool)_proxy.FakeInvoke(nameof(GetTransactionForScUpdate));
		}

		public int GetInstallIdSystemType(string installId)
		{
			// The system type comes back as a plain int unboxed from the proxy result; no mapping
			// to a named value happens here.
			return (int) _proxy.FakeInvoke(nameof(GetInstallIdSystemType), installId);
		}

		public void SetInstallIdSystemType(string installId, int newType)
		{
			_proxy.FakeInvoke(nameof(SetInstallIdSystemType), installId, newType);
		}

		public string CreateExportDefDbWorld(string installId)
		{
			return (string) _proxy.FakeInvoke(nameof(CreateExportDefDbWorld), installId);
		}

		public string CreateExportDatabaseSchema(string installId, int mode)
		{
			// mode is passed as a boxed int without any range check.
			return (string) _proxy.FakeInvoke(nameof(CreateExportDatabaseSchema), installId, mode);
		}

		public void SetUseOldBackupMethod(bool useOldBackupMethod)
		{
			_proxy.FakeInvoke(nameof(SetUseOldBackupMethod), useOldBackupMethod);
		}

		public bool GetUseOldBackupMethod()
		{
			// Nothing is cached in this class, so a value set through SetUseOldBackupMethod is
			// read back only through another proxy call.
			return (bool) _proxy.FakeInvoke(nameof(GetUseOldBackupMethod));
		}

		public string GetSqlServerBackupPath()
		{
			return (string) _proxy.FakeInvoke(nameof(GetSqlServerBackupPath));
		}

		public void SetSqlServerBackupPath(string path)
		{
			_proxy.FakeInvoke(nameof(SetSqlServerBackupPath), path);
		}

		public string GetLhServerBackupPath()
		{
			return (string) _proxy.FakeInvoke(nameof(GetLhServerBackupPath));
		}

		public void SetLhServerBackupPath(string path)
		{
			_proxy.FakeInvoke(nameof(SetLhServerBackupPath), path);
		}

		public bool InternalInstallIdActive(string installId)
		{
			// Has the same single-argument form as InstallIdActive; the two differ here only in
			// the method name sent to the proxy.
			return (bool) _proxy.FakeInvoke(nameof(InternalInstallIdActive), installId);
		}

		public string GetLicenseUsageInfo(string installId)
		{
			// Like every other member, it returns the proxy's string without change.
			return (string) _proxy.FakeInvoke(nameof(GetLicenseUsageInfo), installId);
		}
	}
}
