/*
 * Reads files from a directory in which each base file can be shadowed by a user copy whose
 * extension carries a ".lhu_" prefix, for example eu1_001.car and eu1_001.lhu_car.
 * BuildDirectoryName and BuildFileName validate names and expand a "{DataPath}" placeholder
 * through the admin API. AllFiles and FileSurrogate use BuildFileName to get both the base path
 * and the user path, and wrap what they find in FileSurrogate objects with content and write time.
 * In AllFiles user copies count only when the license check for the install id allows it; a user
 * copy then replaces its base file and records whether it overrides one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Server.CoreApi.Lib.Util
{
    public static partial class ServerFileUtil
    {
        /// <summary>
        /// Returns null when the resolved directory is missing, otherwise one surrogate per base
        /// name. getEssentialsOnly leaves the content null, and keepExtension decides whether the
        /// returned name carries the base extension.
        /// </summary>
        public static FileSurrogate[] AllFiles(string installId, bool getEssentialsOnly, bool keepExtension, string[] allowedExtensions, string basePath)
        {
            // Invalid characters in basePath throw here, before any disk access.
            basePath = BuildDirectoryName(installId, basePath);
            // only return a collection - mostly configuration files - if the directory exists
            if (Directory.Exists(basePath))
            {
                var schemaFiles = new List<string>();
                if (allowedExtensions != null && allowedExtensions.Length > 0)
                {
                    var availableFiles = Directory.GetFiles(basePath);
                    foreach (var extension in allowedExtensions)
                    {
                        // The comparison is exact and case-sensitive, so ".car" does not match
                        // "X.CAR".
                        schemaFiles.AddRange(availableFiles.Where(file => Path.GetExtension(file) == extension));
                        // For scripter installs the matching user extension is collected too, e.g.
                        // ".car" becomes ".lhu_car".
                        if (LicenseGuard.IsUserScripter(installId))
                        {
                            // get userfiles too
                            schemaFiles.AddRange(availableFiles.Where(file => Path.GetExtension(file) == extension.Replace(".", ".lhu_")));
                        }
                    }
                }
                var fileSurrogates = new Dictionary<string, FileSurrogate>();
                // Only a null list falls back to all files. A non-null empty array leaves
                // schemaFiles empty, so the result is an empty array.
                var filesOrSchemaFiles = (allowedExtensions != null ? schemaFiles.ToArray() : Directory.GetFiles(basePath));
                foreach (var file in filesOrSchemaFiles)
                {
                    var surrogateFileName = Path.GetFileName(file);
                    var extension = Path.GetExtension(file) ?? ""; // e.g. .car, .lhu_car
                    var fileName = Path.GetFileNameWithoutExtension(file);  // e.g. eu1_001
                    // remove .lhu_ to identify duplicates
                    var cleanedExtension = extension.StartsWith(".lhu_") ? !extension.Equals(".lhu_") ? extension.Replace(".lhu_", ".") : "" : extension;
                    // The key joins the name with the extension stripped of ".lhu_", so
                    // eu1_001.car and eu1_001.lhu_car both map to "eu1_001.car" and end up in a
                    // single surrogate.
                    var key = fileName + cleanedExtension;
                    // Once a user file holds a key, later entries for that key are skipped. A base
                    // entry can still be reached again, and is then stored again under the same
                    // key.
                    if (!fileSurrogates.ContainsKey(key) || !fileSurrogates[key].IsUserFile) // only override if it's not already a userfile
                    {
                        var isUserFile = false;
                        var overrides = false;
                        // BuildFileName strips ".lhu_" from the name, so this yields the base path
                        // even while the loop is on a user file. With allowedExtensions set, it
                        // throws for an extension that is not allowed.
                        FileInfo fileInfo = BuildFileName(false, basePath, surrogateFileName, allowedExtensions);
                        if (LicenseGuard.IsUserScripter(installId))
                        {
                            // The user path is derived from the same name. When that file exists
                            // it wins, and overrides records whether a base file exists beside it.
                            var userFile = BuildFileName(true, basePath, surrogateFileName, allowedExtensions);
                            if (userFile.Exists)
                            {
                                isUserFile = true;
                                if (fileInfo.Exists)
                                {
                                    overrides = true;
                                }
                                fileInfo = userFile;
                            }
                        }
                        // If neither file exists, for example because the file vanished after
                        // listing, the key is skipped.
                        if (fileInfo.Exists)
                        {
                            // The name is rebuilt from the file found. For eu1_001.lhu_car it
                            // becomes "eu1_001.car" with keepExtension and "eu1_001" without it; a
                            // bare ".lhu_" extension adds nothing.
                            fileSurrogates[key] = new FileSurrogate(Path.GetFileNameWithoutExtension(fileInfo.Name) + (keepExtension ? (extension.Equals(".lhu_") ? "" : extension.Replace(".lhu_", ".")) : ""), isUserFile, overrides, getEssentialsOnly ? null : File.ReadAllBytes(fileInfo.FullName), fileInfo.LastWriteTime);
                        }
                    }
                }

                return fileSurrogates.Values.ToArray();
            }

            return null; // there were no config files
        }

        public static string BuildDirectoryName(string installId, string basePath, params string[] folders)
        {
            if (basePath == null)
            {
                throw new ArgumentNullException("basePath");
            }

            if (!IsFolderValid(basePath))
            {
                throw new ArgumentException("path contains invalid characters", "basePath");
            }

            if (folders != null)
            {
                if (folders.Any(folder => !IsFolderValid(folder)))
                {
                    throw new ArgumentException("path contains invalid characters", "folders");
                }
            }

            if (basePath.Contains("{DataPath}"))
            {
                // Uses the install id passed in. BuildFileName instead takes it from the current
                // thread's security token, so the two methods can resolve "{DataPath}"
                // differently.
                var dataPath = CallableFactory.Call<CyroTix.Server.CoreApi.Lib.IAdminApi>().GetDataPath(installId);
                // A separator is appended after the data path, so "{DataPath}cfg" becomes the data
                // path, a separator, then cfg.
                basePath = basePath.Replace("{DataPath}", dataPath + Path.DirectorySeparatorChar);
            }

            // Folders are appended in order with Path.Combine. A null folders array returns the
            // expanded base path unchanged.
            return folders == null ? basePath : folders.Aggregate(basePath, Path.Combine);
        }

        public static FileInfo BuildFileName(bool buildUserFileName, string basePath, string fileName, string[] allowedExtensions, params string[] folders)
        {
            if (basePath == null)
            {
                throw new ArgumentNullException("basePath");
            }

            if (!IsFolderValid(basePath))
            {
                throw new ArgumentException("4520#Der Pfad beinhaltet ungültige Zeichen");
            }

            if (!IsFileNameValid(fileName, allowedExtensions))
            {
                throw new ArgumentException("4519#Der Dateiname beinhaltet ungültige Zeichen oder eine ungültige Endung");
            }

            if (folders != null)
            {
                if (folders.Any(folder => !IsFolderValid(folder)))
                {
                    throw new ArgumentException("4521#Der Ordnername beinhaltet ungültige Zeichen");
                }
            }

            if (basePath.Contains("{DataPath}"))
            {
                var dataPath = CallableFactory.Call<CyroTix.Server.CoreApi.Lib.IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread());
                basePath = basePath.Replace("{DataPath}", dataPath + Path.DirectorySeparatorChar);
            }

            if (folders != null)
            {
                basePath = folders.Aggregate(basePath, Path.Combine);
            }

            // if a user enters a malicious filename with .lhu_ it should be ignored to prevent fileSurrogates duplicates
            var extension = (Path.GetExtension(fileName) ?? "");
            // Any ".lhu_" in the caller's name is folded back to the base form: "eu1_001.lhu_car"
            // becomes "eu1_001.car" and "eu1_001.lhu_" becomes "eu1_001". Base and user names
            // therefore build the same base path.
            fileName = Path.GetDirectoryName(fileName) + Path.GetFileNameWithoutExtension(fileName) + (extension.Equals(".lhu_", StringComparison.InvariantCultureIgnoreCase) ? "" : extension.Replace(".lhu_", "."));

            var info = new FileInfo(Path.Combine(basePath, fileName));

            if (buildUserFileName)
            {
                // The user path swaps the extension's dot for ".lhu_": "eu1_001.car" gives
                // "eu1_001.lhu_car", and a name without an extension gives "eu1_001.lhu_".
                info = new FileInfo(Path.Combine(basePath, Path.GetFileNameWithoutExtension(fileName) + (string.IsNullOrEmpty(info.Extension) ? ".lhu_" : info.Extension.Replace(".", ".lhu_") ) ));
            }

            return info;
        }

        public static FileSurrogate FileSurrogate(bool getEssentialsOnly, bool keepExtension, string[] allowedExtensions, string basePath, string filename)
        {
            FileSurrogate result = null;
            var fileInfo = BuildFileName(false, basePath, filename, allowedExtensions);
            if (fileInfo.Exists)
            {
                // The returned name comes from the caller's filename, not from the file on disk.
                result = new FileSurrogate(keepExtension ? filename : Path.GetFileNameWithoutExtension(filename), false, false, getEssentialsOnly ? null : File.ReadAllBytes(fileInfo.FullName), fileInfo.LastWriteTime);
            }

            // Unlike AllFiles, no license check gates the user copy here. When it exists it
            // replaces the base result, and its overrides flag is true only if the base file was
            // found. If neither file exists, the result stays null.
            var userFile = BuildFileName(true, basePath, filename, allowedExtensions);
            if (userFile.Exists)
            {
                result = new FileSurrogate(keepExtension ? filename : Path.GetFileNameWithoutExtension(filename), true, result != null, getEssentialsOnly ? null : File.ReadAllBytes(userFile.FullName), userFile.LastWriteTime);
            }

            return result;
        }

        public static bool IsFolderValid(string folderName)
        {
            if (folderName == null)
            {
                throw new ArgumentNullException("folderName");
            }
            // Uses the invalid path characters, which are fewer than the invalid file name
            // characters, so separators are allowed in folder names.
            var invalidFileNameChars = Path.GetInvalidPathChars();
            var valid = true;
            foreach (var invalidFileNameChar in invalidFileNameChars)
            {
                if (folderName.Contains(invalidFileNameChar))
                {
                    valid = false;
                }
            }
            // Rejects a path that ends in "..": "cfg\.." fails while "cfg" passes.
            return valid && !folderName.EndsWith("..");
        }

        /// <summary>
        /// A file name is valid without invalid file name characters and "..", and, when allowedExtensions are given,
        /// with one of them as extension (a user copy ".lhu_car" counts as ".car").
        /// </summary>
        public static bool IsFileNameValid(string fileName, string[] allowedExtensions)
        {
            // Separators count as invalid file name characters, so a name cannot reach into
            // subfolders, and ".." anywhere in the name fails.
            if (string.IsNullOrEmpty(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fileName.Contains(".."))
            {
                return false;
            }

            // Only the lowercase ".lhu_" prefix is folded, but the final match ignores case, so
            // ".lhu_car" matches ".CAR".
            var extension = (Path.GetExtension(fileName) ?? "").Replace(".lhu_", ".");
            return allowedExtensions == null || allowedExtensions.Length == 0 || allowedExtensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }

        public static bool FileExists(string basePath, string filename)
        {
            // No validation or "{DataPath}" expansion happens here, so basePath must already be a
            // real directory path.
            return File.Exists(Path.Combine(basePath, filename));
        }
    }
}
