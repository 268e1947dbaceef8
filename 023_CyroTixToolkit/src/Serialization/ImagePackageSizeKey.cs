using System;
using CyroTix.Shared.Controls.DrawingContext;

namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// Key of the image folder of one package and image size.
    /// </summary>
    [Serializable]
    public struct ImagePackageSizeKey : IEquatable<ImagePackageSizeKey>
    {
        /// <summary>
        /// Creates the key.
        /// </summary>
        public ImagePackageSizeKey(int pkgId, ImageCacheSize imageSize)
        {
            PkgId = pkgId;
            ImageSize = imageSize;
        }

        /// <summary>
        /// Id of the package.
        /// </summary>
        public int PkgId { get; }

        /// <summary>
        /// Size of the images.
        /// </summary>
        public ImageCacheSize ImageSize { get; }

        /// <inheritdoc />
        public bool Equals(ImagePackageSizeKey other)
        {
            return PkgId == other.PkgId && ImageSize == other.ImageSize;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is ImagePackageSizeKey other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (PkgId * 397) ^ (int)ImageSize;
        }
    }
}
