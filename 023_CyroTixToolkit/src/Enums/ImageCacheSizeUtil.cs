/*
 * Converts between ImageCacheSize values, the names of image folders and cache keys. The folder
 * name of a size comes from its integer value, except for Misc and Print. The reverse mapping
 * accepts both the pixel form and the Small, Medium and Large names, and it falls back to Misc.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Logging;
using CyroTix.Shared.Controls.DrawingContext;

namespace CyroTix.Toolkit.Enums
{
    public static class ImageCacheSizeUtil
    {
        /// <summary>
        /// Lists the folder names that ImageCacheSizeFromFolderString recognises.
        /// </summary>
        public static List<string> ImageFolderList = new List<string>() { "16x16", "24x24", "32x32", "64x64", "96x96", "128x128", "Small", "Medium", "Large", "Print", "Misc" };

        public static readonly int[] AvailableSizes = new[] { 16, 24, 32, 64, 96 };

        /// <summary>
        /// Contains all values of ImageCacheSize
        /// </summary>
        public static readonly ImageCacheSize[] AllCacheSizes = (ImageCacheSize[])Enum.GetValues(typeof(ImageCacheSize));

        /// <summary>
        /// Keys are lowercased, so different casings of the same file name share one cache entry.
        /// The size part is the enum's ToString text.
        /// </summary>
        public static string ImageKey(string installId, ImageCacheSize size, string fileName)
        {
            return $"{installId}/{size}/{fileName}".ToLower();
        }

        public static string ImageKey(string installId, ImageCacheSize size, int pkgId, string fileName)
        {
            // Puts the package id and '#' before the file name, so package 7 with "Icon.png" ends
            // in "7#icon.png".
            return ImageKey(installId, size, $"{pkgId}#{fileName}").ToLower();
        }

        public static ImageCacheSize ImageSize(int size)
        {
            // This is an unchecked cast, so any integer is accepted, even one that matches no
            // member.
            return (ImageCacheSize)size;
        }

        public static ImageCacheSize ImageCacheSizeFromFolderString(string folder)
        {
            var imageCacheSize = ImageCacheSize.Misc;
            // Matching is case-sensitive. Both the pixel name and the word name map to the same
            // value, for example "16x16" and "Small" both give Small.
            switch (folder)
            {
                case "16x16":
                case "Small":
                    imageCacheSize = ImageCacheSize.Small;
                    break;
                case "24x24":
                case "Medium":
                    imageCacheSize = ImageCacheSize.Medium;
                    break;
                case "32x32":
                case "Large":
                    imageCacheSize = ImageCacheSize.Large;
                    break;
                case "64x64":
                    imageCacheSize = ImageCacheSize.Size64;
                    break;
                case "96x96":
                    imageCacheSize = ImageCacheSize.Size96;
                    break;
                case "128x128":
                    imageCacheSize = ImageCacheSize.Size128;
                    break;
                case "Misc":
                    imageCacheSize = ImageCacheSize.Misc;
                    break;
                case "Print":
                    imageCacheSize = ImageCacheSize.Print;
                    break;
                default:
                    // Unknown names, and null as well, are logged and leave the Misc default in
                    // place.
                    LogWrapper.Write("Andere Bilder-Ordner gibt es nicht");
                    break;
            }
            return imageCacheSize;
        }

        public static string ImageFolder(ImageCacheSize size)
        {
            // Uses the enum's integer value for both the width and the height, so a member with
            // value 32 becomes "32x32".
            return ImageFolder(size, (int)size, (int)size);
        }

        private static string ImageFolder(ImageCacheSize size, int width, int height)
        {
            string folder;

            // Misc and Print have fixed folder names and ignore the width and height.
            switch (size)
            {
                case ImageCacheSize.Misc:
                    folder = "Misc";
                    break;
                case ImageCacheSize.Print:
                    folder = "Print";
                    break;
                default:
                    folder = $"{width}x{height}";
                    break;
            }
            return folder;
        }

        public static string GetSizeName(ImageCacheSize size)
        {
            return ImageFolder(size);
        }
    }
}
