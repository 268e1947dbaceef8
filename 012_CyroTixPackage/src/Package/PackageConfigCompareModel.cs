/*
 * Compares an installed package config with its repository config and works out a display state, a
 * read-only flag and update details for one package install. The first constructor resolves the
 * installed config, runs LoadPackageState, then asks the package API whether user changes block an
 * update. LoadPackageState checks rules in a fixed order, and the first rule that fails sets State
 * and usually IsReadOnly and stops. The remaining properties read from the installed config first
 * and fall back to the repository config. The package, admin and file APIs are all reached through
 * CallableFactory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.Package.Helper;
using CyroTix.Package.Server;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.Server;

namespace CyroTix.Package.Package
{
    [DebuggerDisplay("PackageCompareModel: {Id}/{Name}")]
    public class PackageConfigCompareModel
    {
        /// <summary>
        /// config is the installed config and may be null; repoConfig is the repository copy the
        /// package would be installed or updated from.
        /// </summary>
        public PackageConfigCompareModel(string installId, Config config, Config repoConfig)
        {
            PackageConfig = config;
            RepoPackageConfig = repoConfig;
            InstallId = installId;
            try
            {
                // When no installed config is passed but the package is listed as active for this
                // install, the installed config is fetched so the state reflects what is really
                // installed.
                if (PackageConfig == null && CallableFactory
                    .Call<IPackageApi>().GetActivePackages(installId)
                    .Contains(repoConfig.Id))
                {
                    PackageConfig =
                        CallableFactory.Call<IPackageApi>().GetPackageConfig(installId,
                                                                    repoConfig.Id);
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is only logged; construction continues with whatever
                // PackageConfig holds.
                LogWrapper.LogException(ex,
                    "unable to retrieve package config for: " +
                    repoConfig?.Id);
            }
            // Must run after PackageConfig is resolved, because Id, IsSystem and the version
            // compare all read it.
            LoadPackageState();
            // UserChanges is true when CheckUpdatePackage returns at least one entry for this
            // package.
            UserChanges = CallableFactory
                .Call<IPackageApi>()
                .CheckUpdatePackage(installId, Id)
                .Any();
        }


        /// <summary>
        /// Loads only the installed config and uses it as the repository config too;
        /// LoadPackageState is not called, so State stays null and IsUpdate is false.
        /// </summary>
        public PackageConfigCompareModel(string installId, int id)
        {
            InstallId = installId;
            try
            {
                PackageConfig =
                    CallableFactory.Call<IPackageApi>().GetPackageConfig(installId,
                                                                id);
                RepoPackageConfig = PackageConfig;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex,
                    "unable to retrieve package config for: " + id);
            }
        }

        /// <summary>
        /// Rules run in this order, and the first match wins: unlicensed, system package, repo
        /// config excludes an installed package, an installed package excludes this one, server too
        /// old, then install/update/up-to-date. Only the ToInstall and UpdateAvailable results go
        /// on to the missing-dependency check. Any exception sets an Error state holding the
        /// exception message and makes the entry read-only.
        /// </summary>
        private void LoadPackageState()
        {
            try
            {
                if (!LicenseGuard.IsPackageLicensed(Id))
                {
                    State = new PackageState(PackageStateEnum.NotOppChecked, "",
                        false);
                    IsReadOnly = true;
                    return;
                }
                // System packages keep IsReadOnly at its current value rather than setting it.
                if (PackageConfig != null && PackageConfig.IsSystem)
                {
                    State = new PackageState(PackageStateEnum.SystemPackage, "",
                        false);
                    return;
                }


                // The true argument is passed through as given; the result is every installed
                // config for this install.
                var installedPackages = CallableFactory
                    .Call<IPackageApi>().GetAllPackageConfigs(InstallId, true).Values.ToList();

                if (RepoPackageConfig?.Dependencies?.ExcludingPackages?.Count > 0)
                {
                    // Keeps the excluded ids that are actually installed.
                    List<int> ExEx = RepoPackageConfig.Dependencies.ExcludingPackages
                        .Where(excludedPackage =>
                            installedPackages.Any(p => p.Id == excludedPackage)).ToList();

                    if (ExEx.Any())
                    {
                        // Joins ids with ", " and then cuts the trailing separator, so ids 12 and
                        // 40 give "12, 40, " and then "12, 40".
                        string additionalRemark = ExEx.Aggregate("",
                            (current, foundPackage) =>
                                current + (foundPackage + ", "));
                        additionalRemark = additionalRemark.Substring(0,
                            additionalRemark.Length - 2);
                        State = new PackageState(
                            PackageStateEnum.ExcludesPackages,
                            additionalRemark, false);
                        IsReadOnly = true;
                        return;
                    }
                }
                // The reverse check: installed packages whose own exclusion list names this
                // package's Id.
                var Exc = installedPackages
                    .Where(p => p.Dependencies?.ExcludingPackages != null && p.Dependencies.ExcludingPackages.Contains(Id)).ToList();
                if (Exc.Count > 0)
                {
                    // The remark lists the ids of the installed packages that do the excluding.
                    string additionalRemark = Exc.
                        Aggregate("", (current, pa) => current + (pa.Id + ", "));
                    additionalRemark = additionalRemark.Substring(0,
                        additionalRemark.Length - 2);
                    State = new PackageState(PackageStateEnum.ExcludesPackages,
                        additionalRemark, false);
                    IsReadOnly = true;
                    return;
                }
                // An empty string means the server is new enough; any text is the message to show.
                string additionalServerRemark = CheckServerVersion();
                if (!String.IsNullOrEmpty(additionalServerRemark))
                {
                    // Line breaks are removed so the remark shows on a single line.
                    State = new PackageState(PackageStateEnum.Serverversion, additionalServerRemark.Replace("\r\n", ""), false);
                    IsReadOnly = true;
                    return;
                }

                if (PackageConfig == null)
                {
                    State = new PackageState(PackageStateEnum.ToInstall, "",
                        false);
                    IsReadOnly = false;
                    
                }
                else if (CallableFactory.Call<IPackageApi>()
                    .ComparePackageVersion(RepoPackageConfig?.Version,
                                           PackageConfig?.Version))
                {
                    State = new PackageState(PackageStateEnum.UpdateAvailable, "",
                        false);
                    IsReadOnly = false;
                    
                }
                else
                {
                    State = new PackageState(PackageStateEnum.UpToDate, "", false);
                    IsReadOnly = false;
                    // An up-to-date package returns here and never gets a dependency state.
                    return;
                }

                // A required package counts as missing when no installed config has its id; a
                // package that lists itself as required is ignored.
                List<int> missingPackages = RepoPackageConfig
                    ?.Dependencies
                    ?.RequiredPackages
                    ?.Where(requiredPackage =>
                                installedPackages
                                    .All(p =>
                                             p.Id !=
                                             requiredPackage) && Id != requiredPackage)
                    .ToList();

                if (missingPackages?.Any() == true)
                {
                    string dependencies = missingPackages.Aggregate("",
                        (current, foundPackage) =>
                            current + (foundPackage + ", "));
                    if (!String.IsNullOrEmpty(dependencies))
                    {
                        dependencies = dependencies.Substring(0,
                            dependencies.Length - 2);
                    }
                    // A missing dependency turns ToInstall into RequiresPackages and
                    // UpdateAvailable into UpdateRequiresPackages; IsReadOnly stays false, and the
                    // joined ids become the remark.
                    State = State.State == PackageStateEnum.ToInstall
                                ? new PackageState(PackageStateEnum.RequiresPackages,
                                    dependencies, false)
                                : new PackageState(
                                    PackageStateEnum.UpdateRequiresPackages,
                                    dependencies, false);
                }
            }
            catch (Exception ex)
            {
                State = new PackageState(PackageStateEnum.Error, ex.Message,
                    false);
                IsReadOnly = true;
            }
        }

        /// <summary>
        /// The repository config's ServerVersion is preferred over the installed one, and any 'X'
        /// becomes '0', so "5.2.X" is read as 5.2.0. If parsing fails, packageVersion stays equal
        /// to the server version, so the comparison below is false and "" is returned. With server
        /// 5.1.3 and package 5.2.0, a translated message naming both versions is returned.
        /// </summary>
        public string CheckServerVersion()
        {
            Version version = CallableFactory.Call<IAdminApi>().GetServerVersion();
            Version packageVersion = version;

            try
            {
                if (!String.IsNullOrEmpty(RepoPackageConfig
                                              ?.ServerVersion))
                {
                    packageVersion =
                        new Version(RepoPackageConfig.ServerVersion
                                        .Replace('X', '0'));
                }
                else if (!String.IsNullOrEmpty(PackageConfig
                                                   ?.ServerVersion))
                {
                    packageVersion =
                        new Version(PackageConfig.ServerVersion.Replace(
                            'X', '0'));
                }
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex,
                    String.Format(
                        "package {0} has an invalid version number", Id));
            }

            if (version < packageVersion)
            {
                return
                    MultiLang.LangHelper.T(
                        "4224#Das System, mit dem dieses Paket erstellt wurde, hat einen höheren Updatestand als Ihr System. Paket-Version: {0}, Version Ihres Systems: {1}",
                        packageVersion.ToString(), version.ToString());
            }
            return "";
        }


        /// <summary>
        /// Asks the API for the highest critical version found under PackagePath; true only when
        /// the installed version is lower than that version. A null answer means there is no
        /// critical change.
        /// </summary>
        public bool HasCriticalChange
        {
            get
            {
                var ver = CallableFactory.Call<IPackageApi>()
                    .GetHighestCriticalVersion(InstallId, PackagePath, Id);
                if (ver == null) return false;
                if (new LhVersion(ActualVersion) < ver)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True when ChangeLog.txt exists in the package folder and there is no critical change.
        /// </summary>
        public bool HasChangeLog
        {
            get
            {
                return CallableFactory
                           .Call<IFileOperationApi>()
                           .FileExists(
                               Path.Combine(PackagePath,
                                            "ChangeLog.txt"), false) &&
                       !HasCriticalChange;
            }
        }

        /// <summary>
        /// Installed id first, then repository id, and 0 when neither config is present.
        /// </summary>
        public int Id => PackageConfig?.Id ?? RepoPackageConfig?.Id ?? 0;
        public string IdString => Id.ToString();
        public Config PackageConfig { get; }
        public Config RepoPackageConfig { get; }
        public string InstallId { get; }
        public PackageState State { get; set; }

        public bool IsReadOnly { get; set; }

        public virtual bool IsChecked { get; set; }

        public string RepoVersion => RepoPackageConfig?.Version;
        public string RepoServerVersion => RepoPackageConfig?.ServerVersion;

        public virtual bool DemoDataImport { get; set; }

        public bool UserChanges { get; set; }

        /// <summary>
        /// System packages report null, so no package state is shown for them.
        /// </summary>
        public PackageStates? PackageState
        {
            get
            {
                return PackageConfig?.IsSystem == true
                           ? null
                           : PackageConfig?.PackageState;
            }
        }

        public PackageStates? RepoPackageState => RepoPackageConfig?.PackageState;

        public MultiLangString Name => PackageConfig?.Name ?? RepoPackageConfig.Name;

        public MultiLangString DefaultFolder => PackageConfig?.DefaultFolder ?? RepoPackageConfig.DefaultFolder;

        public string ActualVersion => PackageConfig?.Version;

        /// <summary>
        /// Directory of the repository config's Path, or of the installed config's Path when there
        /// is no repository config.
        /// </summary>
        public string PackagePath
        {
            get
            {
                if (RepoPackageConfig == null)
                    return Path.GetDirectoryName(PackageConfig.Path);
                return Path.GetDirectoryName(RepoPackageConfig.Path);
            }
        }

        public string FolderName => (string)(PackageConfig?.DefaultFolder ??
                                             RepoPackageConfig?.DefaultFolder);

        /// <summary>
        /// Covers both update states, including an update that still needs missing packages.
        /// </summary>
        public bool IsUpdate
        {
            get
            {
                return State?.State == PackageStateEnum.UpdateAvailable ||
                       State?.State == PackageStateEnum.UpdateRequiresPackages;
            }
        }
    }
}
