using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Server.VfmApi.Lib.Model;
using System.Collections.Generic;
using System.IO;

namespace CyroTix.Server.VfmApi.Lib.Web
{
    /// <summary>
    /// File and folder operations inside web packages; paths are relative to the package folder.
    /// </summary>
    public interface IWebPackageEditorApi
    {
        #region Ordner-Funktionen

        /// <summary>
        /// Die Unterordner eines Ordnerpfades auflisten. Ist der Ordnerpfad leer, wird das Root-Verzeichnis genutzt.
        /// </summary>
        /// <param name="pkgId">INT Package Id</param>
        /// <param name="folderPath">STRING FolderPath</param>
        /// <returns>LIST DirectoryInfo</returns>
        [DataManagamentAdministratorPermission()]
        List<DirectoryInfo> GetWebFolders(int pkgId, string folderPath = "", SearchOption searchOption = SearchOption.TopDirectoryOnly);
        


        /// <summary>
        /// Gets the web folders and files of all packages
        /// </summary>
        [DataManagamentAdministratorPermission()]
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        Dictionary<int, Dictionary<string, WebFolderInfo>> GetWebFoldersAndFilesForAllPackages(string installId);
         


        /// <summary>
        /// Erstellt einen Ordner in einem Package
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="foldePath">STRING Folder Path</param>
        [DataManagamentAdministratorPermission()]
        void CreateWebFolder(int packageId, string foldePath);



        /// <summary>
        /// Löscht einen Ordner in einem Package
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="folderPath">STRING FolderPath</param>
        [DataManagamentAdministratorPermission()]
        void DeleteWebFolder(int packageId, string folderPath);



        /// <summary>
        /// Benennt einen Ordner um
        /// </summary>
        /// <param name="packageId">INT PackageId</param>
        /// <param name="oldFolderPath">STRING OldFolderPath</param>
        /// <param name="newFolderPath">STRING NewFolderPath</param>
        [DataManagamentAdministratorPermission()]
        void RenameWebFolder(int packageId, string oldFolderPath, string newFolderPath);

        #endregion



        #region File-Funktionen

        /// <summary>
        /// Holt alle Dateien, die im einem Packageordner sind und erstellt eine Liste mit diesen Items
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="folderPath">STRING Folder Path</param>
        /// <returns>LIST WebFile</returns>
        [DataManagamentAdministratorPermission()]
        List<WebFile> GetWebFiles(int packageId, string folderPath = "", SearchOption searchOption = SearchOption.TopDirectoryOnly);
        


        /// <summary>
        /// Holt eine Datei aus einem Package
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="filePath">STRING Filepath</param>
        /// <returns>WebFile</returns>
        [DataManagamentAdministratorPermission()]
        WebFile GetWebFile(int packageId, string filePath);

        
        
        /// <summary>
        /// Holt den Inhalt einer Datei im Web-Paket und gibt diesen als String zurück
        /// </summary>
        [DataManagamentAdministratorPermission()]
        string GetWebFileContent(string filePath);



        /// <summary>
        /// Speichert den übergebenen Inhalt in eine Datei im Package
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="filePath">STRING Filepath</param>
        /// <param name="content">STRING</param>
        [DataManagamentAdministratorPermission()]
        void SaveWebFile(int packageId, string filePath, string content);



        /// <summary>
        /// Löscht eine WebDatei im Package
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="filePath">STRING Filepath</param>
        [DataManagamentAdministratorPermission()]
        void DeleteWebFile(int packageId, string filePath);
        


        /// <summary>
        /// Benennt eine WebDatei in einem Package um
        /// </summary>
        /// <param name="packageId">INT PAckage Id</param>
        /// <param name="oldFilePath">STRING OldFilePath</param>
        /// <param name="newFilePath">STRING NewFilePath</param>
        [DataManagamentAdministratorPermission()]
        void RenameWebFile(int packageId, string oldFilePath, string newFilePath);
        


        /// <summary>
        /// Kopiert eine WebDatei in einem Package in ein anderes Verzeichnis
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="oldFilePath">STRING Old File Path</param>
        /// <param name="newFilePath">STRING New File Path</param>
        [DataManagamentAdministratorPermission()]
        void CopyWebFile(int packageId, string oldFilePath, string newFilePath);

        #endregion

        #region Helper-Funktionen

        /// <summary>
        /// Prüft einen Ordner in einem Package auf Systemdateien
        /// </summary>
        /// <param name="packageId">INT Package Id</param>
        /// <param name="folderPath">STRING Folder Path</param>
        [DataManagamentAdministratorPermission()]
        bool CheckForSystemFiles(int packageId, string folderPath, SearchOption searchOption = SearchOption.TopDirectoryOnly);
        #endregion
    }
}
