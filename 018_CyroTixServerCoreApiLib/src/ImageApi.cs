using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Server side of <see cref="IImageApi"/>: the installation's images in its data path, one folder per size named as
    /// the clients' image cache names it (<see cref="ImageCacheSizeUtil.ImageFolder(ImageCacheSize)"/>, e.g.
    /// <c>Images/24x24/name.png</c>); a package's own images lie in <c>Packages/&lt;id&gt;/Images/...</c>, package 0 is
    /// the installation's. Images are named without extension ("&lt;package&gt;#&lt;name&gt;"), in any case.
    /// </summary>
    public class ImageApi : IImageApi
    {
        private const string ImageFolder = "Images";

        private static string DataPath(string installId) =>
            CallableFactory.Call<IAdminApi>().GetDataPath(installId ?? SecurityToken.InstallIdFromThread());

        private static string PackageImageFolder(string installId, int pkgId) =>
            pkgId == 0 ? Path.Combine(DataPath(installId), ImageFolder)
                : Path.Combine(DataPath(installId), "Packages", pkgId.ToString(CultureInfo.InvariantCulture), ImageFolder);

        private static IEnumerable<string> ImageFiles(string installId, int pkgId, ImageCacheSize size)
        {
            var folder = Path.Combine(PackageImageFolder(installId, pkgId), ImageCacheSizeUtil.ImageFolder(size));
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : Enumerable.Empty<string>();
        }

        /// <summary>
        /// The bytes of the image "&lt;package&gt;#&lt;name&gt;" (package 0 without prefix); null when there is none.
        /// </summary>
        private static byte[] ReadImage(string installId, ImageCacheSize size, string fileName)
        {
            var split = fileName.Split(new[] { '#' }, 2);
            int pkgId = 0;
            if (split.Length == 2 && !int.TryParse(split[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out pkgId))
                return null;
            var name = split[split.Length - 1];
            var file = ImageFiles(installId, pkgId, size).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            return file == null ? null : File.ReadAllBytes(file);
        }

        /// <summary>
        /// The image of the calling session's installation, else its default image; null when neither exists.
        /// </summary>
        public byte[] ImageInternal(ImageCacheSize size, string fileName, string defaultFilename)
        {
            var image = ReadImage(null, size, fileName);
            if (image != null || string.IsNullOrEmpty(defaultFilename))
                return image;
            return ReadImage(null, size, defaultFilename);
        }

        public void CacheAllImages(string installId)
        {
            throw new NotSupportedException();
        }

        public ThreadSafeDictionary<string, byte[]> GetAllInstallIdImages()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The image named by the clients' image key ("&lt;installid&gt;/&lt;size&gt;/&lt;package&gt;#&lt;name&gt;"); null when there is none.
        /// </summary>
        public byte[] GetInstallIdImage(string fileName)
        {
            var parts = fileName.Split(new[] { '/' }, 3);
            ImageCacheSize size;
            if (parts.Length != 3 || !Enum.TryParse(parts[1], true, out size))
                return null;
            return ReadImage(parts[0], size, parts[2]);
        }

        public bool ImageExists(ImageCacheSize size, string fileName)
        {
            throw new NotSupportedException();
        }

        public FileModification[] ImageSync(FileModification[] files)
        {
            throw new NotSupportedException();
        }

        public FileSurrogate[] AllImages(string installId, int pkgId, ImageCacheSize imageSize, bool getEssentialsOnly = true)
        {
            throw new NotSupportedException();
        }

        public FileSurrogate Image(int pkgId, ImageCacheSize imageSize, string filename, bool getEssentialsOnly = true)
        {
            throw new NotSupportedException();
        }

        public void ImageWrite(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate)
        {
            throw new NotSupportedException();
        }

        public void ImageRename(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate, string newfileName)
        {
            throw new NotSupportedException();
        }

        public void ImageDelete(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The names (without extension) of the package's images of the size, sorted.
        /// </summary>
        public string[] AllImageNames(int pkgId, ImageCacheSize size)
        {
            return ImageFiles(null, pkgId, size).Select(Path.GetFileNameWithoutExtension).OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// When an image of the installation was last changed (UTC): the latest write of a file in its image folders
        /// and those of its packages (of the listed packages only, when a list is given); <see cref="DateTime.MinValue"/>
        /// without images.
        /// </summary>
        public DateTime GetLastUpdateMark(string installId = null, List<int> unitTestPackageList = null)
        {
            var folders = new List<string> { PackageImageFolder(installId, 0) };
            var packages = Path.Combine(DataPath(installId), "Packages");
            if (unitTestPackageList != null)
                folders.AddRange(unitTestPackageList.Select(pkgId => PackageImageFolder(installId, pkgId)));
            else if (Directory.Exists(packages))
                folders.AddRange(Directory.GetDirectories(packages).Select(package => Path.Combine(package, ImageFolder)));

            return folders.Where(Directory.Exists).SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                .Select(File.GetLastWriteTimeUtc).DefaultIfEmpty(DateTime.MinValue).Max();
        }

        public void ResetLastUpdateMark(string installId = null)
        {
            throw new NotSupportedException();
        }

        public byte[] ImageContent(int pkgId, ImageCacheSize size, string fileName)
        {
            throw new NotSupportedException();
        }

        public void ClearAllInstallIdImages()
        {
            throw new NotSupportedException();
        }

        public IReadOnlyDictionary<ImagePackageSizeKey, bool> PackageImageFolderExists(string installId)
        {
            throw new NotSupportedException();
        }
    }
}
