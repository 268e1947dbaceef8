/*
 * Folds other Opp objects into a main Opp in place. The path-based overload reads every *.oppx
 * file in a folder except the one named by oppFile, deserializes each one, and passes them to the
 * list overload. That overload keeps only Opps for the same customer id or the literal id "313",
 * and skips non-demo sources when the main Opp is a demo. It then unions objects, catalogs,
 * features, packages and languages, and raises the license counts to the larger value. Nothing is
 * returned; mainOpp is the only thing changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyroTix.Toolkit.License.Legacy
{
public static class BuildUpOpp
    {

        /// <summary>
        /// A missing dataPath leaves the list empty, so the merge step still runs but changes
        /// nothing.
        /// </summary>
        public static void MergeOpp(string oppFile, Opp mainOpp, string dataPath)
        {
            var listofOpps = new List<Opp>();
            if (Directory.Exists(dataPath))
            {
                var files = Directory.GetFiles(dataPath, "*.oppx").ToList();
                if (files.Count != 0 && files.Contains(Path.Combine(dataPath, oppFile)))
                {
                    // The main Opp's own file is taken out so it is not merged into itself; the
                    // match is on Path.Combine(dataPath, oppFile) exactly as GetFiles returns it.
                    files.Remove(Path.Combine(dataPath, oppFile));
                }
                listofOpps.AddRange(files.Select(otherOpp => Opp.OppDeserializeFromFile(Path.Combine(dataPath, otherOpp))));
            }
            MergeOpp(mainOpp, listofOpps);
        }

        public static void MergeOpp(Opp mainOpp, IEnumerable<Opp> listOfOpp)
        {
            // Sources for another customer are ignored. Those whose customer id is the literal
            // "313" are merged into any main Opp.
            foreach (var otherOpp in listOfOpp.Where(x => x.Customer.CustomerId == mainOpp.Customer.CustomerId || x.Customer.CustomerId == "313"))
            {
                // A demo main Opp only accepts demo sources; a full main Opp accepts both kinds.
                if (mainOpp.GeneralInfo.DemoVersion && !otherOpp.GeneralInfo.DemoVersion)
                {
                    continue;
                }

                // ChangeSystemScripts is only ever switched on here: one source with it set is
                // enough, and a true value is never cleared.
                if (!mainOpp.GeneralInfo.ChangeSystemScripts && otherOpp.GeneralInfo.ChangeSystemScripts)
                {
                    mainOpp.GeneralInfo.ChangeSystemScripts = true;
                }

                foreach (var i in otherOpp.Objects)
                {
                    var otherI = i;
                    // For an object Id already present, only trans types whose Id is missing from
                    // the existing object are appended, and the existing entries stay as they are.
                    // An unknown Id adds the source object itself, not a copy, so later changes to
                    // it show in both Opps.
                    if (mainOpp.Objects.Any(ob => ob.Id == otherI.Id))
                    {
                        foreach (var t in otherI.Transes.Select(trans => new { trans1 = trans, trans = trans })
                            .Where(b => !mainOpp.Objects.FirstOrDefault(ob => ob.Id == otherI.Id).Transes.Any(t => t.Id == b.trans1.Id))
                            .Select(b => b.trans))
                        {
                            mainOpp.Objects.FirstOrDefault(ob => ob.Id == otherI.Id).Transes.Add(t);
                        }
                    }
                    else
                    {
                        mainOpp.Objects.Add(i);
                    }
                }

                foreach (var j in otherOpp.Catalogs)
                {
                    var otherJ = j;
                    // Catalogs follow the same Id-based union as objects.
                    if (mainOpp.Catalogs.Any(ob => ob.Id == otherJ.Id))
                    {
                        foreach (var t in otherJ.Transes.Select(trans => new { trans1 = trans, trans = trans })
                            .Where(b => mainOpp.Catalogs.FirstOrDefault(ob => ob.Id == otherJ.Id).Transes.All(t => t.Id != b.trans1.Id))
                            .Select(b => b.trans))
                        {
                            mainOpp.Catalogs.FirstOrDefault(ob => ob.Id == otherJ.Id).Transes.Add(t);
                        }
                    }
                    else
                    {
                        mainOpp.Catalogs.Add(j);
                    }
                }

                // Features are unioned by Name, so a source feature whose name is already present
                // is dropped.
                foreach (var feature in from feature in otherOpp.Features
                                        where mainOpp.Features.All(i => i.Name != feature.Name)
                                        select feature)
                {
                    mainOpp.Features.Add(feature);
                }
                // Packages and languages are merged only when both lists exist; a null list on
                // either side skips that step and leaves the main Opp's list as it was.
                if (otherOpp.Packages != null && mainOpp.Packages != null)
                {
                    foreach (var package in from package in otherOpp.Packages
                                            where mainOpp.Packages.All(pa => pa != package)
                                            select package)
                    {
                        mainOpp.Packages.Add(package);
                    }
                }

                if (otherOpp.Languages != null && mainOpp.Languages != null)
                {
                    foreach (var language in from language in otherOpp.Languages
                                             where mainOpp.Languages.All(pa => pa != language)
                                             select language)
                    {
                        mainOpp.Languages.Add(language);
                    }
                }

                // Counts take the maximum, not the sum: main 5 licenses and source 8 give 8, and
                // merging a further source with 3 leaves 8.
                mainOpp.GeneralInfo.NumberOfDashboardUsers = Math.Max(mainOpp.GeneralInfo.NumberOfDashboardUsers, otherOpp.GeneralInfo.NumberOfDashboardUsers);
                mainOpp.GeneralInfo.NumberOfLicenses = Math.Max(mainOpp.GeneralInfo.NumberOfLicenses, otherOpp.GeneralInfo.NumberOfLicenses);
                mainOpp.GeneralInfo.NumberOfWebLicenses = Math.Max(mainOpp.GeneralInfo.NumberOfWebLicenses, otherOpp.GeneralInfo.NumberOfWebLicenses);
            }
        }
    }
}
