/*
 * Answers license questions for one installation from the Opp passed at construction; every check
 * reads that same instance through CurrentLicense. The install id is used to count live sessions
 * through the authenticator and in log output. Tables and packages that LicenseHelper marks for
 * demo testing pass when the license is both a system scripter and a demo. CanCreateSession and
 * GetSessionInfo compare the counted fat and web clients with the counts in GeneralInfo.
 */
using System;
using System.Linq;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Security;

namespace CyroTix.Toolkit.License.Legacy
{
    public sealed class OppBasedLicenseGuard : ILicenseGuard
    {
        private string _installId;
        readonly Opp _opp;
        public OppBasedLicenseGuard(string installId, Opp opp)
        {
            _installId = installId;
            _opp = opp;
        }
        
        /// <summary>
        /// Matches by Name only; a null license or feature list gives false.
        /// </summary>
        public bool FeatureLicensed(FeatureEnum feature)
        {
            if (CurrentLicense?.Features?.Any(x => x.Name == feature) == true)
                return true;

            return false;
        }

        public bool IsValidLicense()
        {
            return true;
        }

        public bool IsSystemScripter()
        {
            return CurrentLicense?.GeneralInfo?.ChangeSystemScripts == true;
        }

        /// <summary>
        /// True when DemoVersion is set or the customer id is the one OppSerializeToXml also turns
        /// into DemoVersion; GeneralInfo and Customer must be set.
        /// </summary>
        public bool IsDemo()
        {
            return CurrentLicense.GeneralInfo.DemoVersion || CurrentLicense.Customer.CustomerId == "313";
        }

        public bool IsObjectLicensed(int tableNo)
        {
            // Demo test tables pass at once; otherwise the table number must be the Id of an
            // object item.
            if (IsTestTable(tableNo)) return true;
            if (CurrentLicense.Objects.Any(x => x.Id == tableNo))
                // Hat die Lizenz diese Objecttabelle ?
                return true;
            return false;
        }

        public bool IsCatalogLicensed(int tableNo)
        {
            if (IsTestTable(tableNo)) return true;
            // zu Testlizenzzwecken muss in Programmierung immer true sein
            return true;
        }

        /// <summary>
        /// Searches the trans types of every object and catalog, so a trans id counts under any
        /// parent.
        /// </summary>
        public bool IsTransLicensed(int transTblNo)
        {
            if (IsTestTable(transTblNo))
                return true;
            if (CurrentLicense.Objects.Any(x => x.Transes.Any(y => y.Id == transTblNo)))
                // Hat die Lizenz die Objecttabelle mit Transtabellenid ?
                return true;
            if (CurrentLicense.Catalogs.Any(x => x.Transes.Any(y => y.Id == transTblNo)))
                // Hat die Lizenz die Katalogtabelle mit Transtabellenid ?
                return true;
            
            return false;
        }

        public bool IsTransLicensed(int parentTblNo, int transTblNo)
        {
            if (!IsObjectLicensed(parentTblNo) && !IsCatalogLicensed(parentTblNo))
                // Hat die Lizenz das Parent
                return false;
            if (IsTestTable(parentTblNo))
                // zu Testlizenzzwecken muss in Programmierung immer true sein
                return true;
            // Objects are searched before Catalogs, so when both hold the parent id, the object's
            // trans types decide.
            Item liObj = CurrentLicense.Objects.FirstOrDefault(x => x.Id == parentTblNo) ??
                         CurrentLicense.Catalogs.FirstOrDefault(x => x.Id == parentTblNo);
            if (liObj != null && liObj.Transes.Any(x => x.Id == transTblNo))
                // Hat die Lizenz die Transtabelle mit entsprechenden Parentid ?
                return true;
            return false;
        }

        bool IsTestTable(int tblNo)
        {
            // A demo license without ChangeSystemScripts gets no test tables.
            return (CurrentLicense.GeneralInfo.ChangeSystemScripts &&
                    IsDemo() &&
                    LicenseHelper.IsDemoTestTable(tblNo));
        }

        public bool ClientAbility()
        {
            if (CurrentLicense?.GeneralInfo?.ClientAbility == true) return true;
            return false;
        }
        /// <summary>
        /// Package ID 1 = Base (immer freigegeben)
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public bool IsPackageLicensed(int packageId)
        {
            // Package 1 always passes, demo packages pass for system-scripter demos, and any other
            // package must be listed in Packages.
            if (packageId == 1)
                return true;
            if (IsSystemScripter() && IsDemo() && LicenseHelper.IsDemoPackage(packageId))
                return true;
            return CurrentLicense.Packages.Contains(packageId);

        }


        public LicenseLoginCheckResult CanCreateSession(ISecurityTokenAuthenticator authenticator,
            string username, int mandantId, TokenSource source)
        {
            if (!IsValidLicense())
            {
                LogWrapper.Write($"[INVALID LOGIN]: InstallId={_installId}, Username={username}, MandantId={mandantId}, Reason=NoOpp", LogCategories.Security);
                return LicenseLoginCheckResult.InvalidLicense;
            }

            // Fat clients are limited by the combined count. Example: with NumberOfLicenses 10 and
            // 7 fat plus 3 web sessions, the total is 10, so another fat login gets UserLimitHit.
            if (source == TokenSource.FatClient)
            {
                var terminalClients = authenticator.CountClients(_installId, TokenSource.FatClient);
                var webClients = authenticator.CountClients(_installId, TokenSource.WebClient);
                
                var totalClients = terminalClients + webClients;

                var totalTerminalLics = CurrentLicense.GeneralInfo.NumberOfLicenses;

                if (totalClients >= totalTerminalLics)
                    return LicenseLoginCheckResult.UserLimitHit;
            }

            // Web logins need the Web feature and must stay under both limits: with
            // NumberOfWebLicenses 3 and NumberOfLicenses 10, a fourth web session is refused even
            // with only 5 sessions in total.
            if (source == TokenSource.WebClient)
            {
                if (!FeatureLicensed(FeatureEnum.Web))
                    return LicenseLoginCheckResult.FeatureMissing;

                var terminalClients = authenticator.CountClients(_installId, TokenSource.FatClient);
                var webClients = authenticator.CountClients(_installId, TokenSource.WebClient);
                
                var total = terminalClients + webClients;

                var totalWebLics = CurrentLicense.GeneralInfo.NumberOfWebLicenses;


                if (webClients >= totalWebLics)
                    return LicenseLoginCheckResult.UserLimitHit;
                if (total >= CurrentLicense.GeneralInfo.NumberOfLicenses)
                    return LicenseLoginCheckResult.UserLimitHit;

            }
            return LicenseLoginCheckResult.Success;
        }


        public string GetSessionInfo(ISecurityTokenAuthenticator authenticator)
        {

            // Fat clients are shown against NumberOfLicenses because that limit covers both kinds.
            var terminalClients = authenticator.CountClients(_installId, TokenSource.FatClient);
            var webClients = authenticator.CountClients(_installId, TokenSource.WebClient);
            return LangHelper.T("8994#Gesamtlizenzen {0}, davon Windows-Clients {1} und Webclients {2}",
                                    $"{terminalClients + webClients}/{CurrentLicense.GeneralInfo.NumberOfLicenses}",
                                    $"{terminalClients}/{CurrentLicense.GeneralInfo.NumberOfLicenses}",
                                   $"{webClients}/{CurrentLicense.GeneralInfo.NumberOfWebLicenses}");
        }

        public bool CanCreateRecord(int tblNo, int existingCount)
        {
            // A table missing from Objects or with Maximum 0 has no limit; with Maximum 5, an
            // existingCount of 4 allows one more record and 5 refuses it.
            int max = CurrentLicense.Objects.FirstOrDefault(o => o.Id == tblNo)?.Maximum ?? 0;
            if (max == 0) return true;   // Kann beliebig viele anlegen
            return existingCount < max;
        }

        public bool IsValidCustomer(string customerId)
        {
            if (CurrentLicense.Customer.CustomerId == "313") return true; // 313 sind Demolizenzen, 313 darf einlesen
            if (CurrentLicense.Customer.CustomerId == "666") return true; // 666 ist Entwicklerlizenz, programmier sollen immer durch die Sperre

            // Other licenses accept only their own customer id, compared as exact, case-sensitive
            // text.
            if (CurrentLicense.Customer.CustomerId == customerId) return true;

            return false;
        }

        public bool LanguageLicensed(LHLangs lang)
        {
            // Compares the enum's integer value with the stored ids, the reverse of the cast in
            // AvailableLangs.
            if (CurrentLicense.Languages.Contains((int)lang))
                return true;
            return false;
        }
         
        public ILicense License
        {
            get { return CurrentLicense; }
        }
        
        private Opp CurrentLicense
        {
            get
            {
                return _opp; 
            }
        }
        
    }

}
