using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Toolkit.License;

namespace CyroTix.Framework.Session
{
    /// <summary>
    /// Answers what the licence of one installation allows: logins, features, tables, packages,
    /// languages and record counts.
    /// </summary>
    public interface ILicenseGuard
    {
        ILicense License { get; }

        /// <summary>
        /// existingCount is the number of records the table already holds, not counting the one to
        /// be created.
        /// </summary>
        bool CanCreateRecord(int tblNo, int existingCount);

        LicenseLoginCheckResult CanCreateSession(ISecurityTokenAuthenticator authenticator, string username, int mandantId, TokenSource source);

        bool ClientAbility();

        bool FeatureLicensed(FeatureEnum feature);

        string GetSessionInfo(ISecurityTokenAuthenticator authenticator);

        bool IsCatalogLicensed(int catalogTblNo);

        bool IsDemo();

        bool IsObjectLicensed(int objTblNo);

        bool IsPackageLicensed(int packageId);

        bool IsSystemScripter();

        bool IsTransLicensed(int transTblNo);

        /// <summary>
        /// Same check as the one-table overload, with the parent table given as well.
        /// </summary>
        bool IsTransLicensed(int parentTblNo, int transTblNo);

        bool IsValidCustomer(string customerId);

        bool IsValidLicense();

        bool LanguageLicensed(LHLangs lang);
    }
}
