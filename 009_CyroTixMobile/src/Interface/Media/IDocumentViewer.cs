/*
 * Declares a platform-facing contract for saving, locating, reading, deleting and opening document
 * files, and for picking files from the gallery or file system. Picked or downloaded files come
 * back as FileInformation.
 */
using CyroTix.Mobile.Model.Media;
using System.Threading.Tasks;

namespace CyroTix.Mobile.Interface.Media
{
    public interface IDocumentViewer
    {
        /// <summary>
        /// The optional flags all default to false. viaPicker also appears on
        /// GetDownloadDirectoryPath, so a caller can target a folder the user picked.
        /// </summary>
        Task<FileInformation> DownloadDocumentFile(byte[] content, string name, bool overwrite = false, bool withoutContent = false, bool viaPicker = false);

        void ShowDocumentFile();

        void ViewDocumentFromLocal(string docName);

        Task<FileInformation> TakeFileFromGallery();

        Task<FileInformation> TakeFileFromFiles(System.Action<FileInformation> fileSelectedEventHandeler);

        Task<string> GetDownloadDirectoryPath(bool viaPicker = false);

        Task<byte[]> GetFileContent(string path);

        void DeleteFile(string path);

        bool IsPathExists(string path);

        Task<string> GetPickedFolderPath();

        Task<bool> SaveFileAsync(byte[] content, string path, string documentName, bool isLocal = false);

        bool IsFileExists(string path, string documentName);
    }
}
