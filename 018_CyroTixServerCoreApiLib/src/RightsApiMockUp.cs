/*
 * Implements IRightsApi by passing each call, by name and with its arguments in parameter order,
 * to IProxy.FakeInvoke and casting the answer. It covers the salt, several authentication variants
 * that return a SecurityToken, token validation and replacement, mandator switching, supervisor
 * password handling, password policy queries and client data. Several members send no install id
 * or token at all, only the operation name and their own parameters. A value-typed result (int or
 * bool) throws when the proxy returns null, and any other result must already be of the declared
 * type.
 */
using System;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Server.CoreApi.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.CoreApi.Lib
{
    public class RightsApiMockUp : IRightsApi
    {
        private readonly IProxy _proxy;
        public RightsApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public int Salt()
        {
            // Unboxing to int: the proxy must return a boxed int, and null throws.
            return (int)_proxy.FakeInvoke("Salt",new object[0]);
        }

        public SecurityToken Authenticate(string installId,  string version, int mandantId, string username , string pwHash , bool closeSessionWhenDisconnected, TokenSource tokenSource)
        {
            // Seven arguments are sent positionally, from installId through tokenSource; the order
            // here must match the parameter list.
            return (SecurityToken)_proxy.FakeInvoke("Authenticate",installId , version, mandantId, username , pwHash , closeSessionWhenDisconnected, tokenSource);
        }

        public SecurityToken InternalAuthenticateWebClient(string installId,  string version, int mandantId, string username , string pwHash , bool closeSessionWhenDisconnected, TokenSource tokenSource, string errorDisplayLanguage)
        {
            // Same argument order as Authenticate, with errorDisplayLanguage appended as the
            // eighth argument.
            return (SecurityToken)_proxy.FakeInvoke("InternalAuthenticateWebClient",installId , version, mandantId, username , pwHash , closeSessionWhenDisconnected, tokenSource, errorDisplayLanguage);
        }

        public SecurityToken InternalAuthenticateWebApplication(string installId, string version, int mandantId, string username,
            string pwHash)
        {
            return (SecurityToken)_proxy.FakeInvoke("InternalAuthenticateWebApplication",installId, version, mandantId, username,
                pwHash);
        }


        public SecurityToken AuthenticateSimple(string installId, string version , int mandantId, string username, string pwHash, TokenSource source)
        {
            return (SecurityToken)_proxy.FakeInvoke("AuthenticateSimple",installId, version , mandantId, username, pwHash, source);
        }

        /// <summary>
        /// Unlike the other variants, this sends no version and no token source; it sends pw and
        /// useSalt as given.
        /// </summary>
        public SecurityToken InternalAuthenticateWebservice(string installId, int mandantId, string username, string pw , bool useSalt)
        {
            return (SecurityToken)_proxy.FakeInvoke("InternalAuthenticateWebservice",installId, mandantId, username, pw , useSalt);
        }

        public void CheckInstallation(string installId, bool includeInactive, string username,
            string errorDisplayLanguage)
        {
            // Returns nothing, so the caller learns the outcome only from whether FakeInvoke
            // throws.
            _proxy.FakeInvoke("CheckInstallation",installId, includeInactive, username,
                errorDisplayLanguage);
        }

        public bool ValidateToken(string tokenToValidate)
        {
            return (bool)_proxy.FakeInvoke("ValidateToken",tokenToValidate);
        }

        public bool[] ValidateTokenList(string[] tokenToValidate)
        {
            // A reference-typed cast, so a null array from the proxy is returned as null.
            return (bool[])_proxy.FakeInvoke("ValidateTokenList",tokenToValidate);
        }

        public void ResetSupervisorPassword(string installId)
        {
            _proxy.FakeInvoke("ResetSupervisorPassword",installId);
        }

        public void ChangeSupervisorPassword(string newPw)
        {
            _proxy.FakeInvoke("ChangeSupervisorPassword",newPw);
        }

        public RightsSettings GetRightsSetting()
        {
            // Only the operation name is sent; there are no arguments.
            return (RightsSettings)_proxy.FakeInvoke("GetRightsSetting");
        }

        public SecurityToken ReplaceSecurityToken()
        {
            return (SecurityToken)_proxy.FakeInvoke("ReplaceSecurityToken");
        }

        public void BindToken()
        {
            _proxy.FakeInvoke("BindToken");
        }

        public SecurityToken SwitchMandator(int mandantId, 
            TokenSource tokenSource)
        {
            return (SecurityToken)_proxy.FakeInvoke("SwitchMandator",mandantId,tokenSource);
        }

        public void RemoveSecurityToken(Guid uniqueId)
        {
            _proxy.FakeInvoke("RemoveSecurityToken",uniqueId);
        }

        public bool PasswordPolicyActive(string userId, string installId)
        {
            return (bool)_proxy.FakeInvoke("PasswordPolicyActive",userId,installId);
        }

        public Model.PasswordGuideline PasswordGuideLineOptions(string installId)
        {
            // The result is cast to PasswordGuideline from the imported Model namespace, the same
            // type as the declared Model.PasswordGuideline.
            return (PasswordGuideline)_proxy.FakeInvoke("PasswordGuideLineOptions",installId);
        }

        public ClientData GetClientData(string installId, int clientd)
        {
            // clientd is sent as the second argument after installId; the result must be the
            // ClientData type from the Util namespace.
            return (ClientData)_proxy.FakeInvoke("GetClientData", installId, clientd);
        }

        public string GetLicenceCustomerId()
        {
            return (string)_proxy.FakeInvoke("GetLicenceCustomerId");
        }
    }
}
