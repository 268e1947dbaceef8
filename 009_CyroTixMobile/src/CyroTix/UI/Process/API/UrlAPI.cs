/*
 * Script-callable helpers that build and resolve URLs and turn picker values into the names and
 * numbers the scripts use. BrowserWindowApi joins query parameters and resolves relative pages
 * against the install's configured base url. It also wraps in-site links in a forward url that
 * carries the session secret, and CustomPageUrl delegates to VFMAPI.WebsiteSessionUrl. VFMAPI
 * mostly passes picker values through or parses names into enum values. It also builds the
 * '#'-joined image names that ImageCache splits and appends session and CSRF tokens to site URLs.
 * Install data come from IAdminApi for the install id of the calling thread.
 */
using System;
using System.Linq;
using System.Web;
using ZalroNor.Context;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Api;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;

namespace CyroTix.UI.Process.API {
	public class BrowserWindowApi : IBrowserWindowApiScripting {
		public static readonly IBrowserWindowApiScripting Instance = new BrowserWindowApi();
		
		/// <summary>
		/// Appends name/value pairs from parameter with URL-encoded values; e.g. "p?a=1" with
		/// ("b","x y") gives "p?a=1&amp;b=x+y". An unpaired final name gets no entry.
		/// </summary>
		public String AddUrlParameter(IAppContext env, string url, params string[] parameter) {
			if(!url.Contains("?")) {
				url += "?";
			}else {
				url += "&";
			}
			string delimiter = "";
			for(int i = 0; i < parameter.Length; i += 2) {
				url += delimiter;
				if(parameter.Length > i + 1) {
					url += parameter[i] + "=" + HttpUtility.UrlEncode(parameter[i+1]);
				}
				delimiter = "&";
			}
			return url;
		}

		/// <summary>
		/// E.g. package 12 and "Home" become "&lt;base&gt;/12/Home?securityToken=...", plus a CSRF
		/// token when enabled.
		/// </summary>
		public String CustomPageUrl(IAppContext env, int packageId, String pageName) {
			return VFMAPI.Instance.WebsiteSessionUrl(env, packageId + "/" + pageName);
		}

		public String WebPagePicker(IAppContext env, string webPageUrl) {
			// Absolute http or https urls, in any letter case, are returned unchanged.
			if(webPageUrl.StartsWith("https://", true, System.Globalization.CultureInfo.InvariantCulture) || 
				webPageUrl.StartsWith("http://", true, System.Globalization.CultureInfo.InvariantCulture)) {
				return webPageUrl;
			}
			InstallIdConfiguration installIdConfiguration = CallableFactory.Call<IAdminApi>().GetInstallIdData(SecurityToken.InstallIdFromThread());
			if(installIdConfiguration.Url.EndsWith("/") &&  webPageUrl.StartsWith("/")) {
				return installIdConfiguration.Url.TrimEnd('/') + webPageUrl;
			}
			return installIdConfiguration.Url + webPageUrl;
		}
		public static String FixProtocol(String url) {
			if(!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && 
				!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
				url = "http://" + url;
			}
			return url;
		}

		public static String CreateForwardUrl(String defaultUrl, String altInstallIdUrl = null) { 
			// altInstallIdUrl, when given, replaces the configured url as the base and skips the
			// admin lookup.
			string baseurl = altInstallIdUrl ?? CallableFactory.Call<IAdminApi>().GetInstallIdData(SecurityToken.FromThread().InstallId).Url;
			if(defaultUrl.StartsWith(baseurl)) {
				string rest = defaultUrl.Substring(baseurl.Length, defaultUrl.Length - baseurl.Length);
				string baseUrl2 = baseurl.Trim();
				if(!baseUrl2.EndsWith("/")) {
					baseUrl2 += "/";
				}
				return baseUrl2 + "CustomPages/UrlForward?redirect=" + HttpUtility.UrlEncode(rest) + "&securityToken=" + HttpUtility.UrlEncode(SecurityToken.FromThread().Secret.ToString());
			}
			return defaultUrl;
		}
	}

	public class VFMAPI : IVFMAPIScripting {
		public static readonly IVFMAPIScripting Instance = new VFMAPI();

		/// <summary>
		/// The path argument is not used; the picked number is returned as is, as in SelectFId and
		/// SelectDrawnField.
		/// </summary>
		public int SelectTblNo(IAppContext env, int defno, String path) {
			return defno;
		}

		/// <summary>
		/// An unknown name leaves TryParse's default value in place, so the result is 0.
		/// </summary>
		public int FieldTypeSelector(IAppContext env, String selectedFieldtype) {
			DefLib.Common.Enum.FieldType fieldType;
			Enum.TryParse(selectedFieldtype, true, out fieldType);
			return (int)fieldType;
		}

		/// <summary>
		/// Returns "" when either the table definition or the field is missing; only a missing
		/// field is logged.
		/// </summary>
		public String GetFieldName(IAppContext env, int defFileNo, int fId) {
			DefLib.Access.Db.DefDb defDb = Server.DbLayer.Api.Lib.Util.DefUtils.DefDb(defFileNo);
			if(defDb == null) {
				return "";
			}
			DefLib.Access.Db.Field field = defDb.FieldsFId(fId);
			if(field == null) {
				CyroTix.Process.Lib.Util.DebugLog.Log(env, Framework.Logging.LogCategories.Exception, "GetFieldName", MultiLang.LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", fId.ToString(System.Globalization.CultureInfo.InvariantCulture), defDb.TableNo.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			}
			return field == null ? "" : field.Name;
		}

		public int SelectFId(IAppContext env, int fId, String path) {
			return fId;
		}

		public int SelectDrawnField(IAppContext env, int fId, String path) {
			return fId;
		}

		public MultiLang.LHLangs LanguagePicker(IAppContext env, String language) {
			MultiLang.LHLangs sel;
			Enum.TryParse(language, true, out sel);
			return sel;
		}

		public System.Collections.Generic.IList<MultiLang.LHLangs> AllLanguages(IAppContext env) {
			return new System.Collections.Generic.List<MultiLang.LHLangs>(MultiLang.LangHelper.AllLanguages);
		}

		/// <summary>
		/// Unlike LanguagePicker, which returns the enum's zero value for a bad name, this falls
		/// back to LHLangs.Default.
		/// </summary>
		public MultiLang.LHLangs ExplicitCastStringToLanguage(IAppContext env, String language) {
			MultiLang.LHLangs sel;
			if(Enum.TryParse(language, true, out sel)) {
				return sel;
			}
			return MultiLang.LHLangs.Default;
		}
		public String ExplicitCastLanguageToString(IAppContext env, MultiLang.LHLangs language) {
			return language.ToString();
		}

		/// <summary>
		/// Input that is not a guid is taken as a name already; a guid is looked up, and the input
		/// is kept when no name is found.
		/// </summary>
		public String RoleSelector(IAppContext env, string roleName, String path) {
			Guid roleId;
			if(!Guid.TryParse(roleName, out roleId)) {
				return roleName;
			}
			return (CallableFactory.Call<ZalneVio.Common.RightContext.IRightsApiExtended>().GetRoleNameById(roleId)) ?? roleName;
		}

		/// <summary>
		/// Like the field and global right pickers, an unknown name maps to 0.
		/// </summary>
		public int TableRightPicker(IAppContext env, String selectedTableRight) {
			Toolkit.Session.TableRights sel;
			Enum.TryParse(selectedTableRight, true, out sel);
			return (int)sel;
		}

		public int FieldRightPicker(IAppContext env, String selectedFieldRight) {
			Toolkit.Session.FieldRights sel;
			Enum.TryParse(selectedFieldRight, true, out sel);
			return (int)sel;
		}

		public int GlobalRightPicker(IAppContext env, String selectedGlobalRight) {
			Toolkit.Session.GlobalRights sel;
			Enum.TryParse(selectedGlobalRight, true, out sel);
			return (int)sel;
		}

		/// <summary>
		/// Builds "package#folder#name", the three-part form that ImageCache.Uri(string) splits,
		/// reading the middle part as an ImageCacheSize name.
		/// </summary>
		public String ImageSelector(IAppContext env, string selectedFolder, string imageName, string packageId) {  
			return packageId + "#" + selectedFolder + "#" + imageName;
		}
		public String ImageCbPicker(IAppContext env, String imageName, string packageId) {
			// Package "0" yields the bare name; any other package gives "package#name".
			if(packageId == "0") {
				return imageName;
			}
			return packageId + "#" + imageName;
		}
		public String ImageFromPackage(IAppContext env, String imageName) { 
			// Uses the first dot-separated part of the context's package name and maps "system" in
			// any case to "0"; e.g. "System.Core" and "logo" give "0#logo". Names that already
			// hold '#' are left alone, as are all names when no package name is set.
			string packageName = env.Find(RuleArgNames.PackageName) as string;
			if(string.IsNullOrEmpty(packageName)) {
				return imageName;
			}
			packageName = packageName.Split('.').First();
			if(packageName.ToLower() == "system") {
				packageName = "0";
			}
			if(!imageName.Contains("#")) {
				return packageName + "#" + imageName;
			}
			return imageName;
		}
		public String ImageSizePicker(IAppContext env, String folderName) {
			return folderName;
		}

		/// <summary>
		/// Null or empty means Medium; other values are lowercased and matched case-insensitively,
		/// and an unknown name also falls back to Medium.
		/// </summary>
		private static Shared.Controls.DrawingContext.ImageCacheSize GetSize(string imageSize) {
			Shared.Controls.DrawingContext.ImageCacheSize imgSize;
			if(!Enum.TryParse(string.IsNullOrEmpty(imageSize) ? "medium" : imageSize.ToLower(), true, out imgSize)) {
				imgSize = Shared.Controls.DrawingContext.ImageCacheSize.Medium;
			}
			return imgSize;
		}

		public String SubRulePicker(IAppContext env, String ruleName) {
			return ruleName;
		}
		public String ArgumentPicker(IAppContext env, String argumentName) {
			return argumentName;
		}

		public String WebsiteSessionUrl(IAppContext env, String urlPath) {
			InstallIdConfiguration installIdConfiguration = CallableFactory.Call<IAdminApi>().GetInstallIdData(SecurityToken.InstallIdFromThread());

			bool useCrsf = CallableFactory.Call<IAdminApi>().IsCrsfEnabled();
			string retValue = (installIdConfiguration.Url == null) ? "" : (installIdConfiguration.Url + (installIdConfiguration.Url.EndsWith("/") ? ""  : "/") + urlPath);
			// A url that already carries a securityToken parameter is returned as is, without a
			// CSRF token either.
			if(retValue.Contains("?securityToken=") || retValue.Contains("&securityToken=")) {
				return retValue;
			}else if(retValue.Contains("?")) {
				retValue += "&securityToken=" + SecurityToken.FromThread().Secret;
			}else {
				retValue += "?securityToken=" + SecurityToken.FromThread().Secret;
			}
			// When CSRF is enabled, a fresh token from the process API is appended URL-encoded; an
			// empty token is skipped.
			if(useCrsf) { 
				string crsfToken = CallableFactory.Call<CyroTix.Process.Lib.Server.IProcessApi>().InitWebCsrfToken();
				if(!string.IsNullOrEmpty(crsfToken)) {
					retValue += "&csrfToken=" + HttpUtility.UrlEncode(crsfToken);
				}
			}
			return retValue;
		}

		/// <summary>
		/// Returns the configured base url as stored, with no token added.
		/// </summary>
		public String WebsiteUrl(IAppContext env) {
			InstallIdConfiguration installIdConfiguration = CallableFactory.Call<IAdminApi>().GetInstallIdData(SecurityToken.InstallIdFromThread());
			return installIdConfiguration.Url;
		}
	}
}
