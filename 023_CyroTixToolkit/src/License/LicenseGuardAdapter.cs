using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Security;
using static CyroTix.MultiLang.LangHelper;

namespace CyroTix.Toolkit.License
{
    /// <summary>
    /// Base for guards that answer license questions for one install. Subclasses set _license and
    /// decide session admission. Most members dereference CurrentLicense without a null check, so
    /// they require _license to be set; only IsValidLicense tolerates null.
    /// </summary>
    public abstract class LicenseGuardAdapter : ILicenseGuard
    {
        protected string InstallId;
        protected string LicenseCustomerId;
        protected LicenseAdapter _license;
        protected HashSet<FeatureEnum> _machineLicenseFeatures;

        public abstract LicenseLoginCheckResult CanCreateSession(ISecurityTokenAuthenticator authenticator, string username, int mandantId, TokenSource source);
        protected LicenseGuardAdapter(string installId, string licenseCustomerId)
        {
            InstallId = installId;
            LicenseCustomerId = licenseCustomerId;
            // Machine license features arrive as strings. Names that do not parse to FeatureEnum
            // are dropped, as is Invalid itself. Enum.TryParse is case-sensitive here and also
            // accepts numeric strings.
            _machineLicenseFeatures = new HashSet<FeatureEnum>(LicenseHelper.GetMachineLicense().Features.
                Select(x => Enum.TryParse(x, out FeatureEnum f) ? f : FeatureEnum.Invalid)
                .Where(x => x != FeatureEnum.Invalid));
        }

        public ILicense License => CurrentLicense;

        /// <summary>
        /// test if the feature is enabled in the license or the machine license
        /// </summary>
        /// <returns>true if the feature is enabled</returns>
        public bool FeatureLicensed(FeatureEnum feature)
        {
            // A feature counts as licensed when either the loaded license or the machine license
            // has it. Demo additionally grants Telerik.
            if (CurrentLicense.Features.Contains(feature))
                return true;

            if (this._machineLicenseFeatures.Contains(feature))
                return true;

            if (CurrentLicense.Features.Contains(FeatureEnum.Demo) &&  feature == FeatureEnum.Telerik)
                return true;

            return false;
        }

        /// <summary>
        /// gets a value indicating if the license is valid
        /// </summary>
        /// <returns>true if the license is valid</returns>
        public bool IsValidLicense()
        {
            return CurrentLicense != null && CurrentLicense.IsValid;
        }

        public bool IsSystemScripter()
        {
            return FeatureLicensed(FeatureEnum.SystemScripter);
        }

        /// <summary>
        /// true if the license is a demo and not a full license
        /// </summary>
        public bool IsDemo()
        {
            // Customer id "313" counts as a demo whatever features the license has.
            return FeatureLicensed(FeatureEnum.Demo) || CurrentLicense.Customer.CustomerId == "313";
        }

        /// <summary>
        /// test if the object is licensed
        /// </summary>
        /// <param name="tableNo">the object table no to test</param>
        public bool IsObjectLicensed(int tableNo)
        {
            // Test tables are granted only to a demo license that also has SystemScripter.
            if (IsTestTable(tableNo))
                return true;

            if (FeatureLicensed(FeatureEnum.Bim) && LicenseHelper.IsBimTable(tableNo))
                return true;

            return CurrentLicense.ObjAndChildTables.ContainsKey(tableNo);
        }

        /// <summary>
        /// test is the catalog is licensed
        /// </summary>
        /// <param name="tableNo">the catalog table no to test</param>
        public bool IsCatalogLicensed(int tableNo)
        {
            if (IsTestTable(tableNo))
                return true;

            return true;
        }

        /// <summary>
        /// test if the trans is licensed
        /// </summary>
        /// <param name="transTblNo">the trans table no to test</param>
        public bool IsTransLicensed(int transTblNo)
        {
            if (IsTestTable(transTblNo))
                return true;

            return CurrentLicense.AllTranses.Contains(transTblNo);
        }

        /// <summary>
        /// test if the table is a child of the parent and is licensed
        /// </summary>
        /// <param name="parentTblNo">the parent table to check against</param>
        /// <param name="transTblNo">the table no to test</param>
        public bool IsTransLicensed(int parentTblNo, int transTblNo)
        {
            // Not parent licensed
            if (!IsObjectLicensed(parentTblNo) && !IsCatalogLicensed(parentTblNo))
                return false;

            // A test-table parent licenses every child table.
            if (IsTestTable(parentTblNo))
                return true;

            // A parent may appear in either map, and the child is accepted if it is listed under
            // the parent in either one.
            if (CurrentLicense.ObjAndChildTables.TryGetValue(parentTblNo, out var list) && list.Contains(transTblNo))
                return true;

            if (CurrentLicense.CatAndChildTables.TryGetValue(parentTblNo, out list) && list.Contains(transTblNo))
                return true;

            return false;
        }

        private bool IsTestTable(int tblNo)
        {
            return FeatureLicensed(FeatureEnum.SystemScripter) && IsDemo() && LicenseHelper.IsDemoTestTable(tblNo);
        }
        
        /// <summary>
        /// informs about the scope and the roles the client may operate as
        /// </summary>
        /// <returns>true if a multi client support, ala slup server or slw is installed</returns>
        public bool ClientAbility()
        {
            if (FeatureLicensed(FeatureEnum.MultiClientSupport))
                return true;
            
            return false;
        }

        /// <summary>
        /// test if the the package is licensed
        /// </summary>
        /// <param name="packageId">the package id to test</param>
        /// <returns>true if the package is licensed</returns>
        public bool IsPackageLicensed(int packageId)
        {
            // Package 1 is licensed even when the license lists no packages.
            if (packageId == 1) // base solution
                return true;

            // Same demo-plus-SystemScripter condition as IsTestTable, applied to packages.
            if (IsSystemScripter() && IsDemo() && LicenseHelper.IsDemoPackage(packageId))
                return true;

            return CurrentLicense.Packages.Contains(packageId);
        }

        /// <summary>
        /// informs about the used license items and the total amount of licenses
        /// </summary>
        /// <returns>the current concurrent session state</returns>
        public string GetSessionInfo(ISecurityTokenAuthenticator authenticator)
        {
            // WebClient and WebApplication sessions are shown against the web limit, and Mobile
            // and MobileCompact sessions against the mobile limit.
            var windowsClientCount = authenticator.CountClients(InstallId, TokenSource.FatClient);
            var webClientCount = authenticator.CountClients(InstallId, TokenSource.WebClient) + 
                                 authenticator.CountClients(InstallId, TokenSource.WebApplication);
            var mobileClientCount = authenticator.CountClients(InstallId, TokenSource.Mobile) + 
                                    authenticator.CountClients(InstallId, TokenSource.MobileCompact);
            
            return T("10049#Gesamtlizenzen {0}, davon Windows-Clients {1}, Webclients {2} und Mobileclients {3}",
                $"{windowsClientCount + webClientCount}/{CurrentLicense.WindowsClientCount}",
                $"{windowsClientCount}/{CurrentLicense.WindowsClientCount}", 
                $"{webClientCount}/{CurrentLicense.WebClientCount}",
                $"{mobileClientCount}/{CurrentLicense.MobileClientCount}"
            );          
        }

        /// <summary>
        /// determines whether a record can be created
        /// </summary>
        /// <returns>true if another record can be created</returns>
        public bool CanCreateRecord(int tblNo, int existingCount)
        {
            int limit;
            // A table with no constraint is unlimited. With a limit of 5, an existingCount of 4
            // gives true and 5 gives false.
            return !CurrentLicense.TableRecordCountConstraints.TryGetValue(tblNo, out limit) || existingCount < limit;
        }

        /// <summary>
        /// test if the customer id corresponds a valid license
        /// </summary>
        /// <param name="customerId">customer id to check</param>
        public bool IsValidCustomer(string customerId)
        {
            // These two checks compare the id given to the constructor, while the last check
            // compares the loaded license's customer. For ids "313" and "666", any customerId is
            // accepted.
            if (LicenseCustomerId == "313")
                return true;
            
            if (LicenseCustomerId == "666")
                return true;
            
            if (CurrentLicense.Customer.CustomerId == customerId)
                return true;

            return false;
        }

        /// <summary>
        /// gets if the language is allowed to be used
        /// </summary>
        public bool LanguageLicensed(LHLangs lang)
        {
            // English and German never need a license entry.
            if (lang == LHLangs.English || lang == LHLangs.German)
                return true;

            if (CurrentLicense.Languages.Contains(lang))
                return true;

            return false;
        }

        /// <summary>
        /// Read-only view of _license, which stays null until a subclass sets it.
        /// </summary>
        protected LicenseAdapter CurrentLicense => _license;
    }
}
