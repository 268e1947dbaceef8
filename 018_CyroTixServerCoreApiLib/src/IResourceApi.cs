/*
 * Declares the package resource contract: files and folders addressed by package id and folder
 * name, with reading, writing, renaming, deleting and existence checks, plus cross-package folder
 * listings and path and hash lookups. The write, rename, delete, folder-creation and existence
 * members carry the customizer permission attribute, while plain reads and lookups carry none.
 */
using CyroTix.Server.Network.Lib.Attributes;
using Permissions = CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Toolkit.Serialization;
using System.Collections.Generic;
using CyroTix.Server.CoreApi.Model;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Diese Klasse beinhaltet alle Controller/Services, die für Tweedback benötigt werden
    /// alle diese Controller/Services sind durch die Proxy-Mechanismen programmiert worden
    /// </summary>
    public interface IResourceApi
    {
        #region ************************Resources*************************

        /// <summary>
        /// Gets all resources of a certain type within a specific folder
        /// </summary>
        FileSurrogate[] AllResources(int pkgId, string foldername, bool getEssentialsOnly = true, string[] allowedExtensions = null);

        /// <summary>
        /// Defaults getEssentialsOnly to false, whereas AllResources defaults it to true.
        /// </summary>
        FileSurrogate GetResource(int pkgId, string filename, bool getEssentialsOnly = false);

        [Permissions.DataManagementCustomizerPermission]
        void ResourceWrite(int pkgId, string folderName, FileSurrogate file);

        /// <summary>
        /// folderName defaults to an empty string, as do the folder parameters of
        /// AddResourceFolder, GetFolders and RenameFolder.
        /// </summary>
        [Permissions.DataManagementCustomizerPermission]
        void ResourceRename(int pkgId, FileSurrogate file, string newFileName, string folderName = "");

        [Permissions.DataManagementCustomizerPermission]
        void ResourceDelete(int pkgId, string foldername, FileSurrogate file);

        [Permissions.DataManagementCustomizerPermission]
        void AddResourceFolder(int pkgId, string newFoldername, string foldername = "");

        string[] GetFolders(int pkgId, string foldername = "");

        /// <summary>
        /// Carries a Cache attribute with CacheSecurityTokenBehavior.Ignore in addition to the
        /// permission attribute.
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        [Permissions.DataManagementCustomizerPermission]
        Dictionary<int, ResourceFolderItem[]> GetFoldersForAllPackages(string installId);

        [Permissions.DataManagementCustomizerPermission]
        void RenameFolder(int pkgId, string newFolderName, string oldFolderName, string parentFolderNames = "");

        /// <summary>
        /// Returns a bool, unlike the void ResourceDelete.
        /// </summary>
        [Permissions.DataManagementCustomizerPermission]
        bool DeleteFolder(int pkgId, string foldername);

        [Permissions.DataManagementCustomizerPermission]
        bool ResourceExist(int pkgId, FileSurrogate file, string foldername = "");

        [Permissions.DataManagementCustomizerPermission]
        bool HasResources(int pkgId, string foldername);

        List<int> AllPackagesWithResourceFolder(string foldername, string installId);

        string InternalGetFullResourcePath(int pkgId, string foldername);

        /// <summary>
        /// Takes an install id besides package id and folder name, as AllPackagesWithResourceFolder
        /// does.
        /// </summary>
        string GetResourceFolderHash(int pkgId, string foldername, string installId);

        #endregion
    }
}
