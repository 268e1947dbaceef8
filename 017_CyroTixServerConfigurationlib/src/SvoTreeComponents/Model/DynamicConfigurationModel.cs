/*
 * Holds a package's SVO tree as a list of nodes and offers static helpers around it: fetching the
 * XML for a package, deserializing it, collecting editors, and deciding whether a
 * package-qualified target string belongs to a secure editor. The security check builds a cached
 * array of target prefixes for each install and package, taken from the secure editors of that
 * package's model. A callback registered in the static constructor for the package SVO cache type
 * empties that cache, so the arrays are rebuilt on the next check.
 */
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.Properties;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Serialization;
using CyroTix.Package.Server;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Cache;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model
{
    [Serializable]
	public sealed class DynamicConfigurationModel
	{
        /// <summary>
        /// Group 1 takes the digits before a slash as the package id and group 2 takes the rest.
        /// The pattern is not anchored, so for "x12/a" the leftmost match "12/a" is used.
        /// </summary>
        private static readonly Regex PackageIdTargetString = new Regex("([0-9]+)/(.*)", RegexOptions.Compiled);
        /// <summary>
        /// Cache of distinct secure target prefixes, keyed by installId and package id joined with
        /// an underscore, and filled lazily by IsSecure.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, string[]> PackageEditors = new ThreadSafeDictionary<string, string[]>();

	    static DynamicConfigurationModel()
	    {
            CacheAggregator.Register(CacheType.PackageSvo, (token, s) =>
            {
                // Clears every entry at once, so the prefixes of all installs and packages are
                // recomputed when this cache type is signalled.
                PackageEditors.Clear();
                return;
            });
        }

        #region Properties

        public List<Node> Nodes { get; set; } = new List<Node>();

        #endregion Properties

        #region Constructor

        // serializable classes need an empty constructor
        public DynamicConfigurationModel()
		{
		}

        #endregion Constructor
        
        /// <summary>
        /// Splits targetString into a package id and a path, finds the model with that id, and
        /// returns true if the path starts with any secure prefix of that model. Example:
        /// "12/Mail/Server" gives (12, "Mail/Server"); a secure editor with target "Mail#Pw" in
        /// model 12 yields the prefix "Mail", so the result is true.
        /// </summary>
        public static bool IsSecure(string installId, string targetString, IReadOnlyDictionary<int, DynamicConfigurationModel> allModels)
        {
            if (allModels == null)
            {
                throw new ArgumentException("So nicht!");
            }
            if (!targetString.Contains("/")) return false;
            var pair = ParseTargetString(targetString);
            if (pair == null) return false;

            foreach (var opt in allModels)
            {
                if (opt.Key == pair.Item1)
                {
                    var lookupString = installId + "_" + opt.Key;

                    var optCopy = opt;
                    foreach (var sv in PackageEditors.TryGetValueOrCreate(lookupString, () =>
                    {
                        var editors = optCopy.Value.GetSimpleEditorCollection(optCopy.Key).Where(x => x.IsSecure).ToArray();
                        var result = new HashSet<string>();
                        foreach (var editor in editors)
                        {
                            var tg = editor.TargetString;
                            // Targets are cut at the first '#' when it is past position 0, so
                            // "Mail#Pw" becomes "Mail". Targets without '#', or starting with it,
                            // are kept whole, and the set drops duplicates.
                            var n = tg.IndexOf("#", StringComparison.Ordinal);
                            if (n > 0)
                            {
                                var substring = tg.Substring(0, n);
                                if (!result.Contains(substring))
                                {
                                    result.Add(substring);
                                }
                            }
                            else if (!result.Contains(editor.TargetString))
                            {
                                result.Add(editor.TargetString);    
                            }
                        }

                        return result.ToArray();
                    }))
                    {
                        if (pair.Item2.StartsWith(sv))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when no digits-slash pattern is found, which IsSecure treats as not secure.
        /// </summary>
        private static Tuple<int, string> ParseTargetString(string targetString)
        {
            var match = PackageIdTargetString.Match(targetString);
            if (!match.Success)
            {
                return null;
            }

            return new Tuple<int, string>(int.Parse(match.Groups[1].Value), match.Groups[2].Value);
        }

        #region Methods

        /// <summary>
        /// Null or empty XML yields a model with no nodes. A deserialization failure is logged with
        /// the package id and the full XML, then rethrown unchanged.
        /// </summary>
        public static DynamicConfigurationModel LoadFromXmlString(int packageId, string xmlString)
        {
            try
            {
                if (string.IsNullOrEmpty(xmlString))
                {
                    return new DynamicConfigurationModel(); //empty model
                }
                return XmlSerializerCache.Deserialize<DynamicConfigurationModel>(xmlString);
            }
            catch (Exception exc)
            {
                LogWrapper.LogException(exc, "unable to deserialize DynamicConfigurationModel in package " +
                    packageId + " xml: " + xmlString, LogCategories.None);
                throw;
            }

        }

        public static string GetSvoXmlFromPackage(string installId, int packageId)
        {
            // Id 0 is answered from the embedded resource instead of the package API.
            if (packageId == 0) //Invalid or system plugin
                return Resources.SystemSupervisorOptions;
			return CallableFactory.Call <IPackageApi>().PackageSvoConfiguration(installId, packageId);
        }
        
        public List<SvoBrickInfo> GetEditorsForBrickDefinition()
        {
            var toReturn = new List<SvoBrickInfo>();
            foreach (var s in this.Nodes)
            {
                toReturn.AddRange(s.GetEditorsForBrickDefinition());
            }
            return toReturn;
        }

        /// <summary>
        /// Editors found directly in designs get packageId assigned and come first, followed by the
        /// editors that each DesignWithChildren gathers through its own GetEditors.
        /// </summary>
        public static IEnumerable<Editor> GetEditors(IEnumerable<Design> designs, int packageId)
        {
            var toReturn = new List<Editor>();
            foreach (var e in designs.OfType<Editor>())
            {
                e.PackageId = packageId;
                toReturn.Add(e);
            }
            foreach (var d in designs.OfType<DesignWithChildren>())
            {
                toReturn.AddRange(d.GetEditors(packageId));
            }
            return toReturn.ToArray();
        }

        public List<Editor> GetSimpleEditorCollection(int packageId)
        {
            var toReturn = new List<Editor>();
            foreach (var node in Nodes)
            {
                toReturn.AddRange(node.GetSimpleEditorCollection(packageId));
            }
            return toReturn;
        }

        #endregion Methods
	}
}
