/*
 * Maps the shared ProgressMaskType to Android's MaskTypeNative through one extension method.
 */
using Android.Views;
using CyroTix.Mobile.Droid.Control;
using CyroTix.Mobile.Model.Enum;

namespace CyroTix.Mobile.Droid.Helper
{
    public static class ProgressDialogHelper
    {
        public static MaskTypeNative ToNative(this ProgressMaskType maskType)
        {
            switch (maskType)
            {
                // None, Black and any unlisted value all give Black.
                case ProgressMaskType.None:
                case ProgressMaskType.Black:
                    return MaskTypeNative.Black;

                case ProgressMaskType.Clear:
                    return MaskTypeNative.Clear;

                // Custom maps to MaskTypeNative.None, so the enum names do not line up one to one.
                case ProgressMaskType.Custom:
                    return MaskTypeNative.None;

                default:
                    return MaskTypeNative.Black;
            }
        }
    }
}
