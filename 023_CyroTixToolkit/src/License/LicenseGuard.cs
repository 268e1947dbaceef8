using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Security;

namespace CyroTix.Toolkit.License
{
    /// <summary>
    /// allows you to ask questions about the license and to let you compare the sessions compatibility with the license
    /// </summary>
    public static class LicenseGuard
    {
        /// <summary>
        /// volatile so that a factory stored by one thread is seen by others. No lock is taken, so
        /// concurrent first calls may each resolve a factory, and the last write is kept.
        /// </summary>
        private static volatile ILicenseGuardFactory _licenseGuardFactory;

        #region static convinience functions

        /// <summary>
        /// gets a value indicating if the license is valid
        /// </summary>
        /// <returns>true if the license is valid</returns>
        public static bool IsValidLicense(string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsValidLicense();
        }

        /// <summary>
        /// true if the license is a demo and not a full license
        /// </summary>
        public static bool IsDemo(string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsDemo();
        }

        /// <param name="customerId">the customer id the license shall belong to</param>
        public static bool IsValidCustomer(string customerId, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsValidCustomer(customerId);
        }

        /// <summary>
        /// gets the license of the session
        /// </summary>
        /// <returns>the license of the session</returns>
        public static ILicense GetLicense(string installId = null) => ResolveGuard(installId).License;

        /// <summary>
        /// test if the the package is licensed
        /// </summary>
        /// <param name="packageId">the package id to test</param>
        /// <returns>true if the package is licensed</returns>
        public static bool IsPackageLicensed(int packageId, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsPackageLicensed(packageId);
        }

        /// <summary>
        /// test if the feature is enabled in the license
        /// </summary>
        /// <param name="feature">the feature to test</param>
        /// <returns>true if the feature is enabled</returns>
        public static bool FeatureLicensed(FeatureEnum feature, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.FeatureLicensed(feature);
        }

        /// <summary>
        /// informs about the scope and the roles the client may operate as
        /// </summary>
        /// <returns>true if a multi client support, ala slup server or slw is installed</returns>
        public static bool ClientAbility(string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.ClientAbility();
        }

        /// <summary>
        /// gets a value indicating whether the license comes with the ability of system scripting
        /// </summary>
        /// <returns>true if system scripting shall be possible</returns>
        public static bool IsSystemScripter(string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsSystemScripter();
        }

        /// <summary>
        /// gets a value indicating whether the license comes with the ability of user scripting
        /// </summary>
        /// <returns>true if user scripting shall be possible</returns>
        public static bool IsUserScripter(string installId = null)
        {
            // Defined as the negation of IsSystemScripter, so exactly one of the two is true for
            // any install.
            return !IsSystemScripter(installId);
        }

        /// <summary>
        /// test is the catalog is licensed
        /// </summary>
        /// <param name="catalogTblNo">the catalog table no to test</param>
        /// <returns>true if the catalog is licensed</returns>
        public static bool IsCatalogLicensed(int catalogTblNo, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsCatalogLicensed(catalogTblNo);
        }

        /// <summary>
        /// test if the object is licensed
        /// </summary>
        /// <param name="objTblNo">the object table no to test</param>
        public static bool IsObjectLicensed(int objTblNo, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsObjectLicensed(objTblNo);
        }

        /// <summary>
        /// test if the trans is licensed
        /// </summary>
        /// <param name="transTblNo">the trans table no to test</param>
        public static bool IsTransLicensed(int transTblNo, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsTransLicensed(transTblNo);
        }

        /// <summary>
        /// test if the table is a child of the parent and is licensed
        /// </summary>
        /// <param name="parentTblNo">the parent table to check against</param>
        /// <param name="transTblNo">the table no to test</param>
        public static bool IsTransLicensed(int parentTblNo, int transTblNo, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.IsTransLicensed(parentTblNo, transTblNo);
        }

        /// <summary>
        /// Forwards clientId as the guard's mandantId argument; the admission rule lives in the
        /// concrete guard.
        /// </summary>
        public static LicenseLoginCheckResult CanCreateSession(ISecurityTokenAuthenticator authenticator,
            string username, int clientId, TokenSource source, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.CanCreateSession(authenticator, username, clientId, source);
        }

        /// <summary>
        /// informs about the used license items and the total amount of licenses
        /// </summary>
        /// <returns>the current concurrent session state</returns>
        public static string GetSessionInfo(ISecurityTokenAuthenticator authenticator, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.GetSessionInfo(authenticator);
        }

        /// <summary>
        /// existingCount is the number of records already stored. The result turns false once it
        /// reaches the table's limit.
        /// </summary>
        public static bool CanCreateRecord(int tblNo, int existingCount, string installId = null) {
            var guard = ResolveGuard(installId);
            return guard.CanCreateRecord(tblNo, existingCount);
        }

        /// <summary>
        /// gets if the language is allowed to be used
        /// </summary>
        public static bool LanguageLicensed(LHLangs lang, string installId = null)
        {
            var guard = ResolveGuard(installId);
            return guard.LanguageLicensed(lang);
        }
        #endregion

        /// <summary>
        /// A null installId falls back to the id bound to the current thread. Nothing is cached
        /// here: every static helper asks the factory for a guard again, so the helpers depend
        /// entirely on what the factory returns per id.
        /// </summary>
        private static ILicenseGuard ResolveGuard(string installId = null)
        {
            installId = installId ?? SecurityToken.InstallIdFromThread();
            // Resolved from the container on first use only; later calls reuse the stored factory.
            var factory = _licenseGuardFactory ??
                          (_licenseGuardFactory = UnityBase.Resolve<ILicenseGuardFactory>());
            return factory.Create(installId);
        }
    }
}
