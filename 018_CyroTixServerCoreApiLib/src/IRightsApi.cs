using CyroTix.Framework.Localization;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Server.CoreApi.Lib.Util;
using CyroTix.Server.Network.Lib.Attributes;
using Permissions = CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Diese Klasse beinhaltet alle Controller/Services, die für Tweedback benötigt werden
    /// alle diese Controller/Services sind durch die Proxy-Mechanismen programmiert worden
    /// </summary>
    public interface IRightsApi
    {
        #region ************************RightsControl*************************
        /// <summary>
        /// Requests a randomnumer from the server.
        /// </summary>
        [Permissions.NonAuthorize]
        int Salt();


        /// <summary>
        /// Wird aufgerufen, wenn sich ein Anwender einloggt.
        /// Gibt ein SecurityToken zurück, welches bei jedem weiteren Funktionsaufruf mitgegeben werden muss
        /// </summary>
        [Permissions.NonAuthorize]
        SecurityToken Authenticate(string installId, string version, int mandantId, string username, string pwHash, bool closeSessionWhenDisconnected, TokenSource tokenSource=TokenSource.FatClient);

        /// <summary>
        /// Wird aufgerufen, wenn sich ein Anwender einloggt.
        /// Gibt ein SecurityToken zurück, welches bei jedem weiteren Funktionsaufruf mitgegeben werden muss
        /// </summary>
        [Permissions.NonAuthorize]
        SecurityToken InternalAuthenticateWebClient(string installId, string version, int mandantId, string username, string pwHash, bool closeSessionWhenDisconnected, TokenSource tokenSource=TokenSource.WebClient, string errorDisplayLanguage=null);

        /// <summary>
        /// Wird aufgerufen, wenn sich ein Anwender einloggt.
        /// Gibt ein SecurityToken zurück, welches bei jedem weiteren Funktionsaufruf mitgegeben werden muss
        /// </summary>
        SecurityToken InternalAuthenticateWebApplication(string installId, string version, int mandantId, string username, string pwHash);

   
        /// <summary>
        /// Wird aufgerufen, wenn sich ein Anwender einloggt.
        /// Gibt ein SecurityToken zurück, welches bei jedem weiteren Funktionsaufruf mitgegeben werden muss
        /// </summary>
        [Permissions.NonAuthorize]
        SecurityToken AuthenticateSimple(string installId, string version, int mandantId, string username, string pwHash, TokenSource source);

        /// <summary>
        /// Wird aufgerufen, wenn sich ein Anwender einloggt.
        /// Gibt ein SecurityToken zurück, welches bei jedem weiteren Funktionsaufruf mitgegeben werden muss
        /// </summary>
        [Permissions.NonAuthorize]
        SecurityToken InternalAuthenticateWebservice(string installId, int mandantId, string username, string pw, bool useSalt);

        /// <summary>
        /// Callable without authorization, like the login methods. username and
        /// errorDisplayLanguage are optional.
        /// </summary>
        [Permissions.NonAuthorize]
        void CheckInstallation(string installId, bool includeInactive, string username=null, string errorDisplayLanguage=null);

        /// <summary>
        /// Prueft die Gueltigkeit eines Tokens
        /// </summary>
        bool ValidateToken(string tokenToValidate);

        /// <summary>
        /// Checks the validity of all passed tokens. The order of the returns can't be changed.
        /// </summary>
        bool[] ValidateTokenList(string[] tokenToValidate);

        /// <summary>
        /// Resetting and changing the supervisor password need the administrator permission.
        /// </summary>
        [Permissions.DataManagamentAdministratorPermission]
        void ResetSupervisorPassword(string installId);

        [Permissions.DataManagamentAdministratorPermission]
        void ChangeSupervisorPassword(string newPw);

        /// <summary>
        /// Get important rights settings
        /// </summary>
        RightsSettings GetRightsSetting();

        /// <summary>
        /// Change version of tokens
        /// </summary>
        /// <returns>New token</returns>
        SecurityToken ReplaceSecurityToken();


        /// <summary>
        /// Bind token to current session
        /// </summary>
        void BindToken();

        /// <summary>
        /// Switch to a given mandant
        /// </summary>
        /// <returns>New token</returns>
        SecurityToken SwitchMandator(int mandantId, TokenSource tokenSource);

        /// <summary>
        /// delete SecurityToken
        /// </summary>
        void RemoveSecurityToken(System.Guid uniqueId=default);

        /// <summary>
        /// Fragt ab, ob für einen User ein bestimmtes Passwortsetzen-Richtlinie gültig ist
        /// </summary>
        [Permissions.NonAuthorize]
        bool PasswordPolicyActive(string userId, string installId);

        /// <summary>
        /// Callable without authorization, so the password rules can be read before login.
        /// </summary>
        [Permissions.NonAuthorize]
        PasswordGuideline PasswordGuideLineOptions(string installId);

        /// <summary>
        /// Liefert Stammdaten für einen Mandanten
        /// Liegt die Mandantid außerhalb des gültigen Bereich, wird ein Zugriff auf TW_MANDATORS (Mandant 0) gesucht
        /// </summary>
        [Permissions.NonAuthorize]
        ClientData GetClientData(string installId, int clientd);

        /// <summary>
        /// Uses the default CacheSecurityTokenBehavior rather than IgnoreSecurityToken, which the
        /// other cached methods use.
        /// </summary>
        [Cache(default(CacheSecurityTokenBehavior))]
        string GetLicenceCustomerId();
        #endregion
    }

}
