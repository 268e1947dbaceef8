using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib.Exceptions;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Server.CoreApi.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Minimal;
using CyroTix.Toolkit.Session;
using ZalneVio.Common;
using ZalneVio.Common.Factory;
using ZalneVio.Common.Security;
using ZalneVio.Common.Session;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Server side of <see cref="IRightsApi"/>: sign-in against the installation's user table (VfmFactory), the
    /// session tokens, password rules, rights settings and client data.
    /// </summary>
    public class RightsApi : IRightsApi
    {
        #region ************************RightsControl*************************

        /// <summary>
        /// A salt that stays valid for <see cref="VfmFactory.MaxSaltAliveTime"/>; the client hashes the password with it.
        /// </summary>
        public int Salt()
        {
            return VfmFactory.GetTempSalt();
        }

        /// <summary>
        /// Checks the user and the salted password hash, then the licence; a failed check throws
        /// (<see cref="PwExpiredException"/> for an expired password, else <see cref="AuthenticationException"/>).
        /// </summary>
        public SecurityToken Authenticate(string installId, string version, int mandantId, string username, string pwHash, bool closeSessionWhenDisconnected, TokenSource tokenSource = TokenSource.FatClient)
        {
            var result = VfmFactoryPool.Instance.Get(installId).Authenticate(username, pwHash, mandantId, null, null, null, null, true, tokenSource);
            var token = CheckLicence(result, installId, mandantId, tokenSource);
            if (closeSessionWhenDisconnected)
            {
                var channel = ChannelManager.ResolveChannel();
                if (channel != null)
                    channel.OnClose += source => RemoveSecurityToken(token.Secret);
            }
            return token;
        }

        /// <summary>
        /// The token of a succeeded sign-in if the installation's licence allows one more session
        /// (without a licence the minimal guard answers); a refused session is removed again.
        /// </summary>
        internal static SecurityToken CheckLicence(Tuple<AuthenticationResult, SecurityToken> result, string installId, int mandantId, TokenSource tokenSource)
        {
            var authResult = result?.Item1 ?? AuthenticationResult.UserDoesNotExist;
            var token = authResult == AuthenticationResult.Succeeded ? result.Item2 : null;
            if (token != null)
            {
                LicenseLoginCheckResult licence;
                // bound, so that what the licence guard asks the server goes to this installation
                using (token.Bind())
                    licence = LicenseGuard.CanCreateSession(SecurityTokenAuthenticator.Instance, token.UserId, mandantId, tokenSource, installId);
                switch (licence)
                {
                    case LicenseLoginCheckResult.Success:
                        return token;
                    case LicenseLoginCheckResult.InvalidLicense:
                        authResult = AuthenticationResult.NoOpp;
                        break;
                    case LicenseLoginCheckResult.FeatureMissing:
                        authResult = AuthenticationResult.NoFeature;
                        break;
                    default:
                        authResult = AuthenticationResult.UserLimitHit;
                        break;
                }
                SecurityTokenAuthenticator.Instance.RemoveSecurityToken(token.Secret, true);
                LogWrapper.Write($"[INVALID LOGIN]: InstallId={installId}, Username={token.UserId}, MandantId={mandantId}, Reason={authResult}", LogCategories.Security);
            }

            if (authResult == AuthenticationResult.PwExpired)
                throw new PwExpiredException(LangHelper.T("7617#Ihr Passwort ist abgelaufen und muss geändert werden."));
            throw new AuthenticationException(LangHelper.T("8726#Anmeldung fehlgeschlagen.") + " (" + authResult + ")");
        }

        public SecurityToken InternalAuthenticateWebClient(string installId, string version, int mandantId, string username, string pwHash, bool closeSessionWhenDisconnected, TokenSource tokenSource = TokenSource.WebClient, string errorDisplayLanguage = null)
        {
            throw new NotSupportedException();
        }

        public SecurityToken InternalAuthenticateWebApplication(string installId, string version, int mandantId, string username, string pwHash)
        {
            throw new NotSupportedException();
        }

        public SecurityToken AuthenticateSimple(string installId, string version, int mandantId, string username, string pwHash, TokenSource source)
        {
            throw new NotSupportedException();
        }

        public SecurityToken InternalAuthenticateWebservice(string installId, int mandantId, string username, string pw, bool useSalt)
        {
            throw new NotSupportedException();
        }

        public void CheckInstallation(string installId, bool includeInactive, string username = null, string errorDisplayLanguage = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True while a session with the token's secret is known and not invalidated.
        /// </summary>
        public bool ValidateToken(string tokenToValidate)
        {
            var token = SecurityTokenManager.ResolveToken(SecurityToken.GuidFromToken(tokenToValidate));
            return token != null && !token.SessionInvalid;
        }

        public bool[] ValidateTokenList(string[] tokenToValidate)
        {
            throw new NotSupportedException();
        }

        public void ResetSupervisorPassword(string installId)
        {
            throw new NotSupportedException();
        }

        public void ChangeSupervisorPassword(string newPw)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The rights of the calling session's user.
        /// </summary>
        public RightsSettings GetRightsSetting()
        {
            return new RightsSettingsFactory().CreateRightsSettings(SecurityToken.FromThread());
        }

        public SecurityToken ReplaceSecurityToken()
        {
            throw new NotSupportedException();
        }

        public void BindToken()
        {
            throw new NotSupportedException();
        }

        public SecurityToken SwitchMandator(int mandantId, TokenSource tokenSource)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ends the session with the given secret (the calling session's when none is given) in every authenticator
        /// the server has registered.
        /// </summary>
        public void RemoveSecurityToken(Guid uniqueId = default)
        {
            var secret = uniqueId == Guid.Empty ? SecurityToken.FromThread()?.Secret ?? Guid.Empty : uniqueId;
            if (secret == Guid.Empty)
                return;
            var token = SecurityTokenManager.ResolveToken(secret);
            SecurityTokenManager.RemoveSecurityToken(secret, true);
            token?.RemoveToken();
        }

        /// <summary>
        /// True if one of the user's (valid) roles or sub roles has the password policy on.
        /// </summary>
        public bool PasswordPolicyActive(string userId, string installId)
        {
            var user = UserPool.Instance.Get(new UserKey(installId, userId));
            return user != null && user.PasswordPolicyActive(installId);
        }

        /// <summary>
        /// The installation's password rules (rights management settings).
        /// </summary>
        public PasswordGuideline PasswordGuideLineOptions(string installId)
        {
            var settings = SvoAccessManager.Instance(installId)[0];
            return new PasswordGuideline
            {
                MinLength = settings.IntEntry("Security.RightsManagement.MinimumPasswordLength", null, 0),
                Complexity = settings.BoolEntry("Security.RightsManagement.PwComplexity"),
                PreventLoginName = settings.BoolEntry("Security.RightsManagement.PreventLoginName")
            };
        }

        /// <summary>
        /// Time zone and currency of the client (T_MANDANT); null when the installation has no such client.
        /// </summary>
        public ClientData GetClientData(string installId, int clientd)
        {
            var sql = new Statement("SELECT TIMEZONE, CURRENCY FROM T_MANDANT WHERE CLIENTID = @clientid", new Dictionary<string, object> { { "clientid", clientd } });
            using (var set = DbConnectionPool.Pool(installId).ExecuteQuery<DataSetRecordSet>(sql, false, false))
            using (var reader = set.CreateDataReader())
            {
                if (!reader.Read())
                    return null;
                var timeZone = reader["TIMEZONE"] == DBNull.Value ? null : reader["TIMEZONE"].ToString();
                LHCurrencies currency;
                return new ClientData(string.IsNullOrEmpty(timeZone) ? null : timeZone,
                    Enum.TryParse(reader["CURRENCY"].ToString(), true, out currency) ? currency : (LHCurrencies?)null);
            }
        }

        /// <summary>
        /// Customer id of the calling session's installation licence (the minimal licence's when there is none).
        /// </summary>
        public string GetLicenceCustomerId()
        {
            var license = CallableFactory.Call<IAdminApi>().GetLicense(SecurityToken.InstallIdFromThread()) ?? MinimalLicenseGuard.Instance.License;
            return license.Customer?.CustomerId;
        }
        #endregion
    }
}
