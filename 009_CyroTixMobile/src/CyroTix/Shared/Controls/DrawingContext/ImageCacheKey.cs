/*
 * Identifies a cached image by name, size and image type, with padding counted only for the padded
 * type, so it can serve as a key in a hash-based cache.
 */
using System;

namespace CyroTix.Shared.Controls.DrawingContext
{
    class ImageCacheKey
    {
        private readonly string _name;

        private readonly int _padLeft, _padTop, _padRight, _padBottom;

        private readonly ImageTypes _imageType;

        private readonly ImageCacheSize _size;

        public enum ImageTypes
        {
            ImageTypeBitmap,
            ImageTypeImage,
            ImageTypeBitmapImage,
            ImageTypeBitmapImagePadded,
        }

        public ImageCacheKey(string name, ImageCacheSize size, ImageTypes imageType, int padLeft = 0, int padTop = 0, int padRight = 0, int padBottom = 0)
        {
            // Lowercasing makes names case-insensitive, so "Logo" and "logo" give equal keys; a
            // null name throws here.
            _name = name.ToLowerInvariant();
            _padLeft = padLeft;
            _padTop = padTop;
            _padRight = padRight;
            _padBottom = padBottom;
            _imageType = imageType;
            _size = size;

        }

        public override bool Equals(object obj)
        {

            ImageCacheKey ick2 = obj as ImageCacheKey;
            // The cast to object makes this a reference null check, so the overloaded == is not
            // re-entered.
            if ((object)ick2 == null)
                return false;

            if ((_imageType != ick2._imageType)
                || (_size != ick2._size)
                || (_name != ick2._name)
            )
            {
                return false;
            }
            // For any type but the padded one, pad values are ignored, so keys that differ only in
            // padding are equal.
            if (_imageType != ImageTypes.ImageTypeBitmapImagePadded)
                return true;
            return _padLeft == ick2._padLeft
                && _padTop == ick2._padTop
                && _padRight == ick2._padRight
                && _padBottom == ick2._padBottom;

        }

        public override int GetHashCode()
        {
            // Shifts put size, type and each pad at different bit offsets before the XOR, so
            // swapping two pad values usually changes the hash.
            return ((int)_size << 10)
                   ^ ((int)_imageType <<12)
                   ^ _name.GetHashCode()
                   ^(_padLeft << 2)
                   ^(_padTop << 4)
                   ^(_padRight << 6)
                   ^(_padBottom << 8);
        }

        public static bool operator ==(ImageCacheKey ick1, ImageCacheKey ick2)
        {
            // Two null keys are equal; a null key and a non-null key are not.
            if ((object)ick1 == null)
                return (object)ick2 == null;
            return ick1.Equals(ick2);
        }

        public static bool operator !=(ImageCacheKey ick1, ImageCacheKey ick2)
        {
            return !(ick1 == ick2);
        }
    }
}
