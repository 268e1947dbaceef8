using CyroTix.Server.Network.Lib.Attributes.Permissions;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Provides file operations for admins.
    /// </summary>
    public interface IFileOperationApi
    {
        /// <summary>
        /// Checks if specfied file exists on server.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        bool FileExists(string path, bool relToDataPath = false);

        /// <summary>
        /// Reads the file content as string. Can be used to access log file.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>       
        [DataManagamentAdministratorPermission]
        string FileReadAllLines(string path, bool relToDataPath = false);

        /// <summary>
        /// Checks if spedified path exists on server.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        bool DirectoryExists(string path, bool relToDataPath = false);

        /// <summary>
        /// Gets files in specified path.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>      
        [DataManagamentAdministratorPermission]
        string[] GetFiles(string path, string searchPattern = "*", System.IO.SearchOption searchOption = System.IO.SearchOption.TopDirectoryOnly, bool relToDataPath = false);

        /// <summary>
        /// Gets directories in specified path.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>       
        [DataManagamentAdministratorPermission]
        string[] GetDirectories(string path, string searchPattern = "*", System.IO.SearchOption searchOption = System.IO.SearchOption.TopDirectoryOnly, bool relToDataPath = false);

        /// <summary>
        /// Reads server file or directory to local machine. Can be used to copy files to local machine.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>     
        [DataManagamentAdministratorPermission]
        byte[] FileReadAllBytes(string path, bool relToDataPath = false);

        /// <summary>
        /// Writes data to specified path on server.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        void FileWriteAllText(string path, string content, bool relToDataPath = false);

        ///<summary>
        /// Copies source to destination file.
        /// </summary>
        /// <param name="relToDataPath">Whether fully qualified paths are relative to the server's data directory.</param>       
        [DataManagamentAdministratorPermission]
        void CopyFile(string sourceFileNamen, string destFileName, bool overwrite, bool relToDataPath = false);

        /// <summary>
        /// Replaces destFileName by sourceFileName in the same folder
        /// </summary>
        /// <param name="relToDataPath">Whether fully qualified paths are relative to the server's data directory.</param>
        [DataManagamentAdministratorPermission]
        void FileReplace(string sourceFileName, string destFileName, bool relToDataPath = false);

        /// <summary>
        /// Move sourceFileName to destFileName on external location
        /// </summary>
        /// <param name="relToDataPath">Whether fully qualified paths are relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        void FileMoveTo(string sourceFileName, string destFileName, bool relToDataPath = false);

        /// <summary>
        /// Creates directory.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>       
        [DataManagamentAdministratorPermission]
        void CreateDirectory(string path, bool relToDataPath = false);

        /// <summary>
        /// Deletes directory.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        void DeleteDirectory(string path, bool relToDataPath = false);

        /// <summary>
        /// Deletes a file on specified path.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>       
        [DataManagamentAdministratorPermission]
        void DeleteFile(string path, bool relToDataPath = false);

        /// <summary>
        /// Copies the local file content to server file.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="destFileName" /> is relative to the server's data directory.</param>       
        [DataManagamentAdministratorPermission]
        void CopyLocalFileToServer(byte[] data, string destFileName, bool relToDataPath = false);

        /// <summary>
        /// Writes bytes to specified path on server.
        /// </summary>
        /// <param name="relToDataPath">Whether <see cref="path" /> is relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        void FileWriteAllBytes(string path, byte[] content, bool relToDataPath = false);

        /// <summary>
        /// Get path of server temp folder
        /// </summary>
        [DataManagamentAdministratorPermission]
        string GetTempFolder();

        /// <summary>
        /// Copies whole directory.
        /// </summary>
        /// <param name="relToDataPath">Whether fully qualified paths are relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        bool DirectoryCopy(string path, string destPath, bool overwrite, bool relToDataPath = false);

        /// <summary>
        /// Moves whole directory.
        /// </summary>
        /// <param name="relToDataPath">Whether fully qualified paths are relative to the server's data directory.</param>        
        [DataManagamentAdministratorPermission]
        void DirectoryMove(string path, string destPath, bool relToDataPath = false);

        /// <summary>
        /// Returns a zipped packet of CyroTix server logs
        /// </summary>
        [DataManagamentAdministratorPermission]
        byte[] CollectServerLogs();
    }
}
