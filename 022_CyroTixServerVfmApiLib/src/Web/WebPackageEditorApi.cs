/*
 * Lists and edits files under each package's web folder, the asp directory under Packages and the
 * package id in the install's data path. Most methods first check that a given path resolves
 * inside that folder, or inside some package's asp folder, and throw UnauthorizedAccessException
 * otherwise. File listings pair system files with variants whose names contain .user_, showing the
 * user variant in place of its system file unless the caller is a system scripter, who sees only
 * system files. The all-packages listing walks every package folder and builds one WebFolderInfo
 * per directory.
 */
namespace CyroTix.Server.VfmApi.Lib.Web
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.IO;
    using System.Text;
    using CyroTix.Server.Network.Lib.Callable;
    using CyroTix.Package.Server;
    using CyroTix.Server.CoreApi.Lib;
    using CyroTix.Server.VfmApi.Lib.Model;
    using CyroTix.Package.Structure;
    using CyroTix.Toolkit.Enums;
    using CyroTix.Toolkit.License;
    using CyroTix.Framework.Session;

    public sealed class WebPackageEditorApi : IWebPackageEditorApi
    {
        public List<DirectoryInfo> GetWebFolders(int packageId, string folderPath = "", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var folderInfos = new List<DirectoryInfo>();

            // A missing folder, including the default empty path, returns an empty list before the
            // containment check; unlike GetWebFiles there is no fallback to the package folder.
            if (!Directory.Exists(folderPath))
            {
                return folderInfos;
            }

            EnsureInPackageWebFolder(packageId, folderPath);

            folderInfos.AddRange(Directory.GetDirectories(folderPath, "*", searchOption)
                .Select(directory => new DirectoryInfo(directory)));

            return folderInfos;
        }

        public Dictionary<int, Dictionary<string, WebFolderInfo>> GetWebFoldersAndFilesForAllPackages(string installId = null)
        {
            var packageIds = CallableFactory.Call<IPackageApi>().GetPackageStructure(SecurityToken.InstallIdFromThread()).AllPackages(installId).Select(n => n.Id).ToList();
            // The fallback follows the package lookup, so AllPackages receives installId as
            // passed, possibly null, while the data path below uses the resolved id.
            installId = installId ?? SecurityToken.FromThread().InstallId;
            var returnValues = new Dictionary<int, Dictionary<string, WebFolderInfo>>();
            foreach (var packageId in packageIds)
            {
                var webFilesPath = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId), "Packages", packageId.ToString(CultureInfo.InvariantCulture), "asp");

                if (!Directory.Exists(webFilesPath))
                {
                    // Creating the folder gives every package at least a root entry with empty
                    // lists.
                    Directory.CreateDirectory(webFilesPath);
                }

                // A package id listed twice keeps its first entry.
                if (!returnValues.ContainsKey(packageId))
                {
                    var directoryInfos = GetWebFolders(packageId, webFilesPath, SearchOption.AllDirectories);
                    // GetWebFolders returns descendants only, so the root is added for its own
                    // entry; keys are full paths, subfolders are immediate children and files are
                    // top-level, so each file appears once, under its own folder.
                    directoryInfos.Add(new DirectoryInfo(webFilesPath));
                    var folderData = new Dictionary<string, WebFolderInfo>();
                    foreach (var directoryInfo in directoryInfos)
                    {
                        var path = directoryInfo.FullName;
                        var subFolders = directoryInfo.GetDirectories().ToList();
                        var files = GetWebFiles(packageId, path);
                        folderData.Add(path, new WebFolderInfo { SubFolders = subFolders, Files = files });
                    }

                    returnValues.Add(packageId, folderData);
                }
            }

            return returnValues;
        }

        public void CreateWebFolder(int packageId, string foldePath)
        {
            EnsureInPackageWebFolder(packageId, foldePath);
            if (!Directory.Exists(foldePath))
            {
                Directory.CreateDirectory(foldePath);
            }
        }

        public void DeleteWebFolder(int packageId, string folderPath)
        {
            EnsureInPackageWebFolder(packageId, folderPath);
            if (Directory.Exists(folderPath))
            {
                Directory.Delete(folderPath, true);
            }
        }

        public void RenameWebFolder(int packageId, string oldFolderPath, string newFolderPath)
        {
            EnsureInPackageWebFolder(packageId, oldFolderPath);
            EnsureInPackageWebFolder(packageId, newFolderPath);
            // A missing source or an existing target makes this a silent no-op, as in the file
            // rename and copy below.
            if (Directory.Exists(oldFolderPath) && !Directory.Exists(newFolderPath))
            {
                Directory.Move(oldFolderPath, newFolderPath);
            }
        }

        public List<WebFile> GetWebFiles(int packageId, string folderPath = "", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var webFiles = new List<WebFile>();
            var isSystemScripter = LicenseGuard.IsSystemScripter(null);

            // An empty path falls back to the package's own web folder.
            if (string.IsNullOrEmpty(folderPath))
            {
                folderPath = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()),
                    "Packages", packageId.ToString(CultureInfo.InvariantCulture), "asp");
            }

            if (!Directory.Exists(folderPath))
            {
                return webFiles;
            }

            EnsureInPackageWebFolder(packageId, folderPath);
                
            var foundFiles = Directory.GetFiles(folderPath, "*.*", searchOption);
            foreach (var file in foundFiles)
            {
                FileExtensions fileType;
                // The type comes from the extension after .user_ becomes a dot, parsed ignoring
                // case, so page.user_js gives js; files whose extension names no FileExtensions
                // member are left out.
                if (Enum.TryParse(Path.GetExtension(file.Replace(".user_", ".")).Replace(".", ""), true, out fileType))
                {
                    var webFile = new WebFile(packageId, file, fileType, file.Contains(".user_"));

                    if (isSystemScripter && webFile.IsUserFile)
                    {
                        continue;
                    }

                    // A user variant removes its system counterpart when that was listed earlier,
                    // matched on FilePath ignoring case; Remove with no match does nothing. A
                    // later system file is skipped by the check below, so for page.js and
                    // page.user_js only the user file remains in either order.
                    if (webFile.IsUserFile)
                    {
                        var copiedFile = webFiles.FirstOrDefault(item => string.Equals(item.FilePath, file.Replace(".user_", "."), StringComparison.OrdinalIgnoreCase));
                        webFiles.Remove(copiedFile);
                    }
                    else if (webFiles.Any(item => item.IsUserFile && string.Equals(item.FilePath.Replace(".user_", "."), file, StringComparison.OrdinalIgnoreCase)))
                    {
                        continue;
                    }

                    webFiles.Add(webFile);
                }
            }

            return webFiles;
        }

        public WebFile GetWebFile(int packageId, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            FileExtensions fileType;
            // Replacing after GetExtension yields the same type as in GetWebFiles, but a failed
            // parse is ignored and the file keeps the enum's default value; missing files give
            // null above.
            Enum.TryParse(Path.GetExtension(filePath).Replace(".user_", ".").Replace(".", ""), true, out fileType);
            return new WebFile(packageId, filePath, fileType, filePath.Contains(".user_"));
        }

        public string GetWebFileContent(string filePath)
        {
            // With no package id, the path may lie in any package's web folder.
            EnsureInAnyPackageWebFolder(filePath);
            using (var sw = new StreamReader(filePath, Encoding.UTF8))
            {
                return sw.ReadToEnd();
            }
        }


        public void SaveWebFile(int packageId, string filePath, string content)
        {
            EnsureInPackageWebFolder(packageId, filePath);
            // Creates or overwrites the file; the parent folder must already exist.
            File.WriteAllText(filePath, content, Encoding.UTF8);
        }

        public void DeleteWebFile(int packageId, string filePath)
        {
            EnsureInPackageWebFolder(packageId, filePath);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public void RenameWebFile(int packageId, string oldFilePath, string newFilePath)
        {
            EnsureInPackageWebFolder(packageId, oldFilePath);
            EnsureInPackageWebFolder(packageId, newFilePath);
            if (File.Exists(oldFilePath) && !File.Exists(newFilePath))
            {
                File.Move(oldFilePath, newFilePath);
            }
        }

        public void CopyWebFile(int packageId, string oldFilePath, string newFilePath)
        {
            EnsureInPackageWebFolder(packageId, oldFilePath);
            EnsureInPackageWebFolder(packageId, newFilePath);
            // The existence check keeps File.Copy, which does not overwrite, from throwing when
            // the target exists.
            if (File.Exists(oldFilePath) && !File.Exists(newFilePath))
            {
                File.Copy(oldFilePath, newFilePath);
            }
        }

        public bool CheckForSystemFiles(int packageId, string folderPath, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                folderPath = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()),
                    "Packages", packageId.ToString(CultureInfo.InvariantCulture), "asp");
            }
                
            if (!Directory.Exists(folderPath))
            {
                return false;
            }

            EnsureInPackageWebFolder(packageId, folderPath);

            var foundFiles = Directory.GetFiles(folderPath, "*.*", searchOption);
            // The test runs on the full path, so .user_ in a folder name counts too.
            return foundFiles.Any(file => file.Contains(".user_"));
        }

        /// <summary>
        /// Both separators, used to trim trailing ones and to split relative paths.
        /// </summary>
        private static readonly char[] PathSeparators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        private static string GetPackagesPath()
        {
            return Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()), "Packages");
        }

        private static bool IsInFolder(string basePath, string path)
        {
            // Null or empty paths count as outside, so callers throw instead of GetFullPath
            // failing.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // GetFullPath resolves .. segments and one trailing separator is forced on both, so
            // for base .../7/asp the path .../7/asp2/a.js fails the prefix test, the base itself
            // passes and case is ignored.
            var fullBase = Path.GetFullPath(basePath).TrimEnd(PathSeparators) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path).TrimEnd(PathSeparators) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        private static void EnsureInPackageWebFolder(int packageId, string path)
        {
            // Rebuilt from the thread's install data path on every call.
            var webFolder = Path.Combine(GetPackagesPath(), packageId.ToString(CultureInfo.InvariantCulture), "asp");
            if (!IsInFolder(webFolder, path))
            {
                throw new UnauthorizedAccessException("The path is outside the web folder of the package.");
            }
        }

        private static void EnsureInAnyPackageWebFolder(string path)
        {
            var packagesPath = Path.GetFullPath(GetPackagesPath()).TrimEnd(PathSeparators);
            if (IsInFolder(packagesPath, path))
            {
                // The remainder must have more than two parts with asp second:
                // Packages/7/asp/site.js gives 7, asp, site.js and passes, while the asp folder
                // itself or a file outside asp throws.
                var parts = Path.GetFullPath(path).Substring(packagesPath.Length).Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 2 && parts[1].Equals("asp", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            throw new UnauthorizedAccessException("The path is outside the web folders of the packages.");
        }
    }
}
