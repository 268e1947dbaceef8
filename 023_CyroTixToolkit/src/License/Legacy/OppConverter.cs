/*
 * Converts a legacy Opp license into a ConcurrentLicense, but only for license model 0; any other
 * model gives null. Limits, features, table permissions, seat counts and languages come from the
 * Opp and go into a single Fill call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License.Concurrent;

namespace CyroTix.Toolkit.License.Legacy
{
    public static class OppConverter
    {
        public static ILicense Convert(Opp opp)
        {
            switch (opp.GeneralInfo.LicenseModel)
            {
                case 0:
                    // Maps each object or catalog id to its Maximum, skipping any Maximum of zero
                    // or less. Catalogs are added after objects, so a catalog with the same id as
                    // an object replaces that object's limit.
                    var limitations = new Dictionary<int, int>();
                    foreach (var oppObject in opp.Objects)
                    {
                        if (oppObject.Maximum > 0)
                            limitations[oppObject.Id] = oppObject.Maximum;
                    }
                    foreach (var oppCatalog in opp.Catalogs)
                    {
                        if (oppCatalog.Maximum > 0)
                            limitations[oppCatalog.Id] = oppCatalog.Maximum;
                    }

                    // Starts from the Opp's feature names and appends features for set GeneralInfo
                    // flags. Customer id "313" also adds Demo.
                    var features = new List<FeatureEnum>(opp.Features.Select(x => x.Name));
                    if (opp.GeneralInfo.ClientAbility) features.Add(FeatureEnum.MultiClientSupport);
                    if (opp.Customer.CustomerId == "313" || opp.GeneralInfo.DemoVersion)
                        features.Add(FeatureEnum.Demo);
                    if (opp.GeneralInfo.ChangeSystemScripts) features.Add(FeatureEnum.SystemScripter);
                    var convert = new ConcurrentLicense();
                    // Branding uses a fixed default when DisplayName is null or empty. Object and
                    // catalog tables are converted separately.
                    convert.Fill(opp.Customer, 
                        new MetaInformation
                        {
                            CreatedBy = "OppConverter",
                            CreationDateTime = DateTime.UtcNow,
                            Remarks = "old license converted to new format",
                            ValidUntil = opp.GeneralInfo.ExpiryDate,
                            Branding = string.IsNullOrEmpty(opp.DisplayName) ? "lanrono" : opp.DisplayName
                        }, 
                        features.ToArray(), 
                        ConvertedTables(opp.Objects), 
                        ConvertedTables(opp.Catalogs), 
                        opp.Packages.ToArray(),
                        opp.GeneralInfo.NumberOfLicenses, 
                        opp.GeneralInfo.NumberOfWebLicenses,
                        opp.GeneralInfo.NumberOfMobileLicenses, 
                        opp.Languages.Select(x => (LHLangs)x).ToArray(),
                        limitations,
                        false
                    );
                    return convert;
            }

            // Every license model other than 0 ends here, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Maps each table id to the set of its Transes ids. A table without Transes still gets an
        /// empty set, and a repeated table id replaces the earlier set.
        /// </summary>
        private static Dictionary<int, HashSet<int>> ConvertedTables(List<Item> oppTables)
        {
            var tableTrans = new Dictionary<int, HashSet<int>>();
            foreach (var oppTable in oppTables)
            {
                var transes = new HashSet<int>();
                tableTrans[oppTable.Id] = transes;
                foreach (var trans in oppTable.Transes)
                {
                    if (!transes.Contains(trans.Id))
                        transes.Add(trans.Id);
                }
            }

            return tableTrans;
        }
    }
}
