/*
 * Turns dotted rule namespaces into display text. Segments named "process" are dropped, an
 * optional leading package id becomes the package's name, and #...# tags become localized labels
 * or table names from the definition database, with unresolved ids shown as numbers.
 * GetNiceNamespace rebuilds the whole path, while GetNicePartNamespace renders only the last
 * segment through GetNicePartName, which also appends the id in parentheses to table names. Each
 * call builds a new DefDbWorld and gets the LHLang instance for the current culture's two-letter
 * language.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Package.Server;
using CyroTix.Server.Network.Lib.Callable;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CyroTix.Package
{
    public class RuleNamespaceManager
    {
        /// <summary>
        /// Example with startsWithPackage true: "12.Process.#Trans5#.MyRule" gives the name of
        /// package 12 (or "12"), drops "Process", turns #Trans5# into the table name stored under
        /// key 5 (or "5"), and keeps "MyRule", joined by dots. If every segment is skipped, the
        /// input is returned unchanged.
        /// </summary>
        public static string GetNiceNamespace(string ruleNamespace, bool startsWithPackage = false)
        {

            string niceNs = "";
            DefDbWorld pww = DefDbWorld.CreateDefDbWorld();
            LHLang lang = LHLang.Instance(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            // Maps table keys to their names, using "" where a name is null, so the lookups below
            // never yield null.
            Dictionary<int, string> pobjects = pww.Tables.ToDictionary(table => table.Key, table => table.Value.Name is null ? "" : (string)table.Value.Name);
            string[] parts = ruleNamespace.Split(".".ToCharArray());
            foreach (string niceName in parts)
            {
                // This check comes before the package flag, so a leading "process" segment is
                // skipped and the flag then applies to the next segment.
                if (string.Equals(niceName, "process", System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (startsWithPackage)
                {
                    // Only the first segment kept is treated as the package; GetNicePartName
                    // resolves it through the package API and otherwise returns the segment text.
                    string niceName2 = GetNicePartName(niceName, true);
                    niceNs += niceName2;
                    niceNs += ".";
                    startsWithPackage = false;
                    continue;
                }
                if (niceName.StartsWith("#") && niceName.EndsWith("#"))
                {
                    // Lowercasing makes tag matching case-insensitive, then the surrounding #
                    // characters are stripped, e.g. "#UTrans7#" becomes "utrans7".
                    string pobjId = niceName.ToLower();
                    pobjId = pobjId.Remove(0, 1);
                    pobjId = pobjId.Remove(pobjId.Length - 1);
                    switch (pobjId)
                    {
                        case "objcat":
                            niceNs += lang.T("2159#Objects/Catalogs");
                            break;
                        case "trans":
                            niceNs += lang.T("15#Trans");
                            break;
                        case "utrans":
                            niceNs += lang.T("16#UTrans");
                            break;
                        default:
                            // The "u" test sends utrans ids to the next branch; here "trans5"
                            // becomes "5" and resolves to the name stored under table key 5.
                            if (pobjId.Contains("trans") && !pobjId.Contains("u"))
                            {
                                pobjId = pobjId.Replace("trans", "");

                                if (int.TryParse(pobjId, out int pobjIdNum))
                                {
                                    niceNs += pobjects.ContainsKey(pobjIdNum) ? pobjects[pobjIdNum] : pobjIdNum.ToString();
                                    // Leaving the switch here skips the general parse below.
                                    break;
                                }

                            }
                            else if (pobjId.Contains("utrans"))
                            {
                                pobjId = pobjId.Replace("utrans", "");

                                if (int.TryParse(pobjId, out int pobjIdNum))
                                {
                                    niceNs += pobjects.ContainsKey(pobjIdNum) ? pobjects[pobjIdNum] : pobjIdNum.ToString();
                                    break;
                                }
                            }
                            else if (pobjId.Contains("objcat"))
                            {
                                // Objcat ids and bare numbers such as "42" go on to the general
                                // parse below; a tag whose remainder is not numeric appends
                                // nothing, which leaves an empty segment before the dot.
                                pobjId = pobjId.Replace("objcat", "");
                            }

                            if (int.TryParse(pobjId, out int pobjIdNum1))
                            {
                                niceNs += pobjects.ContainsKey(pobjIdNum1) ? pobjects[pobjIdNum1] : pobjIdNum1.ToString();
                            }

                            break;
                    }
                    niceNs += ".";
                }
                else
                {
                    niceNs += niceName;
                    niceNs += ".";
                }

            }

            // Removes the separator added after the last segment.
            if (niceNs.EndsWith("."))
            {
                niceNs = niceNs.Remove(niceNs.Length - 1);
            }

            return string.IsNullOrEmpty(niceNs) ? ruleNamespace : niceNs;
        }


        /// <summary>
        /// Delegates with startsWithPackage left false, so the first segment is not resolved as a
        /// package.
        /// </summary>
        public static string GetNiceNamespace(SecurityToken securityToken, string ruleNamespace)
        {
            return GetNiceNamespace(ruleNamespace);
        }

        public static string GetNicePartNamespace(string fullNameSpace, bool isPackage = false)
        {
            string[] parts = fullNameSpace.Split('.');
            // Only the last segment is rendered, and it counts as a package id only when the
            // namespace has a single segment, e.g. "12" but not "A.12". An empty result, as from a
            // tag with no numeric id, falls back to the raw last segment.
            string name = GetNicePartName(parts.Last(), parts.Length == 1);
            return string.IsNullOrEmpty(name) ? fullNameSpace.Split('.').Last() : name;
        }

        /// <summary>
        /// Unlike GetNiceNamespace, a numeric tag resolves to "Name (id)", an id missing from the
        /// tables returns the original segment text, and a tag left without a number returns "".
        /// </summary>
        private static string GetNicePartName(string name, bool isPackage)
        {
            Dictionary<int, DefDb> defListe = DefDbWorld.CreateDefDbWorld().Tables;
            LHLang lang = LHLang.Instance(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            string nameLower = name.ToLower();
            // A numeric name is looked up in the package structure returned by the package API for
            // the current thread's install. Without a package config it goes on to the tag check,
            // which fails for plain digits, so the name is returned as is.
            if (isPackage && int.TryParse(nameLower, out int packageId))
            {
                var pkg = CallableFactory.Call<IPackageApi>().GetPackageStructure(SecurityToken.InstallIdFromThread())[packageId];
                if (pkg != null && pkg.Package != null)
                {
                    return (string)pkg.Package.Name;
                }
            }

            if (nameLower.StartsWith("#") && nameLower.EndsWith("#"))
            {
                nameLower = nameLower.Remove(0, 1);
                nameLower = nameLower.Remove(nameLower.Length - 1);
                switch (nameLower)
                {
                    case "objcat":
                        return lang.T("2159#Objects/Catalogs");
                    case "trans":
                        return lang.T("15#Trans");
                    case "utrans":
                        return lang.T("16#UTrans");
                    default:
                        string ns = "";
                        // E.g. "#Trans5#" with table 5 present yields its name followed by " (5)";
                        // the general parse below repeats the lookup on the stripped id and sets
                        // the same value.
                        if (nameLower.Contains("trans") && !nameLower.Contains("u"))
                        {
                            nameLower = nameLower.Replace("trans", "");

                            if (int.TryParse(nameLower, out int pobjIdNum))
                            {
                                if (defListe.TryGetValue(pobjIdNum, out var defdb))
                                {
                                    ns = (string)defdb.Name + " (" + pobjIdNum + ")";
                                }
                                else
                                {
                                    ns = name;
                                }
                            }

                        }
                        else if (nameLower.Contains("utrans"))
                        {
                            nameLower = nameLower.Replace("utrans", "");

                            if (int.TryParse(nameLower, out int pobjIdNum))
                            {
                                if (defListe.TryGetValue(pobjIdNum, out var defdb))
                                {
                                    ns = (string)defdb.Name + " (" + pobjIdNum + ")";
                                }
                                else
                                {
                                    ns = name;
                                }
                            }
                        }
                        else if (nameLower.Contains("objcat"))
                        {
                            nameLower = nameLower.Replace("objcat", "");
                        }

                        if (int.TryParse(nameLower, out int pobjIdNum1))
                        {
                            if (defListe.TryGetValue(pobjIdNum1, out var defdb))
                            {
                                ns = (string)defdb.Name + " (" + pobjIdNum1 + ")";
                            }
                            else
                            {
                                ns = name;
                            }
                        }

                        return ns;
                }
            }
            return name;
        }
    }
}
