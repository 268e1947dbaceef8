using CyroTix.Framework.Collection;
using CyroTix.Server.Network.Lib.Attributes;
using Permissions = CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Toolkit.Serialization;
using System;
using System.Collections.Generic;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Diese Klasse beinhaltet alle Controller/Services, die für Tweedback benötigt werden
    /// alle diese Controller/Services sind durch die Proxy-Mechanismen programmiert worden
    /// </summary>
    public interface IImageApi
    {
        #region ************************Images*************************
        ///<summary>
        /// Internal use for all Warehouse Image methods.
        /// Allows access to Images with any filename-extension. If the extension is unknown, the image will be treated as gif-format.
        ///</summary>
        byte[] ImageInternal(ImageCacheSize size, string fileName, string defaultFilename);

        /// <summary>
        /// Takes an installId; GetAllInstallIdImages, GetInstallIdImage and ClearAllInstallIdImages
        /// take none.
        /// </summary>
        void CacheAllImages(string installId);

        /// <summary>
        /// Returns a ThreadSafeDictionary keyed by file name, with the image bytes as values.
        /// </summary>
        ThreadSafeDictionary<string, byte[]> GetAllInstallIdImages();

        byte[] GetInstallIdImage(string fileName);

        /// <summary>
        /// Marked for caching with IgnoreSecurityToken, so the answer should be the same whoever
        /// calls it.
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        bool ImageExists(ImageCacheSize size, string fileName);

        /// <summary>
        /// Takes and returns FileModification arrays.
        /// </summary>
        FileModification[] ImageSync(FileModification[] files);

        /// <summary>
        /// getEssentialsOnly defaults to true here and in Image, but GetResource defaults it to
        /// false.
        /// </summary>
        FileSurrogate[] AllImages(string installId, int pkgId, ImageCacheSize imageSize, bool getEssentialsOnly = true);

        FileSurrogate Image(int pkgId, ImageCacheSize imageSize, string filename, bool getEssentialsOnly = true);

        /// <summary>
        /// Writing, renaming and deleting images need the customizer permission. The read methods
        /// in this interface carry no permission marker.
        /// </summary>
        [Permissions.DataManagementCustomizerPermission]
        void ImageWrite(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate);

        [Permissions.DataManagementCustomizerPermission]
        void ImageRename(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate, string newfileName);

        [Permissions.DataManagementCustomizerPermission]
        void ImageDelete(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate);

        /// <summary>
        /// Returns the names only. Use Image or ImageContent to get the content.
        /// </summary>
        string[] AllImageNames(int pkgId, ImageCacheSize size);

        /// <summary>
        /// Ermittelt das Datum und den Zeitpunkt, an dem alle Bilder zuletzt geändert wurden
        /// </summary>
        DateTime GetLastUpdateMark(string installId = null, List<int> unitTestPackageList = null);

        /// <summary>
        /// Both this and GetLastUpdateMark accept a null installId by default.
        /// </summary>
        void ResetLastUpdateMark(string installId = null);

        /// <summary>
        /// Gets the content of an Image
        /// </summary>
        byte[] ImageContent(int pkgId, ImageCacheSize size, string fileName);

        /// <summary>
        /// Clears what GetAllInstallIdImages returns.
        /// </summary>
        void ClearAllInstallIdImages();

        /// <summary>
        /// Cached ignoring the security token. The result has one flag per ImagePackageSizeKey.
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.Ignore)]
        IReadOnlyDictionary<ImagePackageSizeKey, bool> PackageImageFolderExists(string installId);
        #endregion
    }
}
