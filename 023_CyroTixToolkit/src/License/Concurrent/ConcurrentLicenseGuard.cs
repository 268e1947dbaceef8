/*
 * Decides whether a new session may start. It first checks that the license is valid, then
 * compares the live client counts from the authenticator with the limits of the current license.
 * Each token source has its own limit rule, and system sessions skip all counting.
 */
using System.Diagnostics.CodeAnalysis;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Framework.Security;

namespace CyroTix.Toolkit.License.Concurrent
{
    public class ConcurrentLicenseGuard : LicenseGuardAdapter
    {
        public ConcurrentLicenseGuard(string installId, string licenseCustomerId, ConcurrentLicense license) : base(installId, licenseCustomerId)
        {
            _license = license;
        }


        /// <summary>
        /// Checks run in this order: an invalid license rejects every source, System included; a
        /// valid license then admits System at once; only after that are the per-source limits
        /// compared. Sources not named below succeed.
        /// </summary>
        public override LicenseLoginCheckResult CanCreateSession(ISecurityTokenAuthenticator authenticator, string username, int mandantId, TokenSource source)
        {
            
            if(!IsValidLicense())
            {
                LogWrapper.Write($"[INVALID LOGIN]: InstallId={InstallId}, Username={username}, MandantId={mandantId}, Reason=NoOpp", LogCategories.Security);
                return LicenseLoginCheckResult.InvalidLicense;
            }
            if(source == TokenSource.System)
                return LicenseLoginCheckResult.Success;
            
            // Fat clients share a limit with web clients. With WindowsClientCount 5, three fat and
            // two web clients give 5 >= 5, so the next fat client gets UserLimitHit.
            if (source == TokenSource.FatClient)
            {
                int windowsClientsCount = authenticator.CountClients(InstallId, TokenSource.FatClient);
                int webClientsCount = authenticator.CountClients(InstallId, TokenSource.WebClient);
                int clientsCount = windowsClientsCount + webClientsCount;
                
                int licensedClientsCount = CurrentLicense.WindowsClientCount;
                if(clientsCount >= licensedClientsCount)
                    return LicenseLoginCheckResult.UserLimitHit;
            }
            // Both mobile kinds share MobileClientCount. With a limit of 2 and two clients
            // counted, 2 >= 3 is false and the login succeeds; with three counted it is refused.
            if (source == TokenSource.Mobile || source == TokenSource.MobileCompact)
            {
                int pdaClientsCount = authenticator.CountClients(InstallId, TokenSource.Mobile);
                int mobileAppClientsCount = authenticator.CountClients(InstallId, TokenSource.MobileCompact);
                int clientsCount = pdaClientsCount + mobileAppClientsCount;
                
                int licensedClientsCount = CurrentLicense.MobileClientCount;
                
                // +1 die eigene Instanz
                if(clientsCount >= licensedClientsCount + 1)
                    return LicenseLoginCheckResult.UserLimitHit;
            }
            // The Web feature is checked before any counting. Both the web count alone and the
            // combined fat and web count are held to WebClientCount; with a limit of 4, one web
            // and three fat clients give 4 and are refused.
            if (source == TokenSource.WebClient)
            {
                if (!FeatureLicensed(FeatureEnum.Web))
                    return LicenseLoginCheckResult.FeatureMissing;
                
                int windowsClients = authenticator.CountClients(InstallId, TokenSource.FatClient);
                int webClients = authenticator.CountClients(InstallId, TokenSource.WebClient);
                int allClients = windowsClients + webClients;
                
                int licensedClients = CurrentLicense.WebClientCount;
                
                if(webClients >= licensedClients)
                    return LicenseLoginCheckResult.UserLimitHit;

                if(allClients >= CurrentLicense.WebClientCount)
                    return LicenseLoginCheckResult.UserLimitHit;
            }
            
            return LicenseLoginCheckResult.Success;
        }
        
        
    }
}
