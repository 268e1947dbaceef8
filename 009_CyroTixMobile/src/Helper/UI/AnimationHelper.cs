/*
 * Wraps the CustomAnimation press effects with default colors and scales, for tapped views,
 * images, layouts, frames and box views. The string overloads parse hex colors, falling back to
 * the UI press color and to transparent. They then hand off to one Color overload that scales and
 * tints the view. Several methods return an already completed task when they cannot act on their
 * input.
 */
namespace CyroTix.Mobile.Helper.UI
{
    using System.Threading.Tasks;

    using Xamarin.Forms;

    using CyroTix.Mobile.UI.Settings;

    /// <summary>
    /// AnimationHelper.
    /// </summary>
    public static class AnimationHelper
    {
        #region Methods

        /// <summary>
        /// AnimatePress.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="fromColor">From color.</param>
        /// <param name="toColor">To color.</param>
        public static Task AnimatePress(object view, string fromColor = null, string toColor = null)
        {
            // This overload accepts any sender, so that tap event handlers can pass it directly. A
            // sender that is not a View gets a completed false task and no animation.
            if (!(view is View mView))
            {
                return Task.FromResult(false);
            }

            // A null color falls back to the default: the press color to start with and
            // transparent to end with. Any other string is parsed as hex.
            var fromColorX = fromColor != null ? Color.FromHex(fromColor) : UiConst.ImagePressColor;
            var toColorX = toColor != null ? Color.FromHex(toColor) : Color.Transparent;

            // Calls the Color overload with its default scale of 1.1.
            return AnimatePress(mView, fromColorX, toColorX);
        }

        /// <summary>
        /// AnimatePress.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="fromColor">From color.</param>
        /// <param name="toColor">To color.</param>
        public static Task AnimatePress(View view, string fromColor = null, string toColor = null)
        {
            // A null view is passed on as well, and the Color overload guards against it.
            var fromColorX = fromColor != null ? Color.FromHex(fromColor) : UiConst.ImagePressColor;
            var toColorX = toColor != null ? Color.FromHex(toColor) : Color.Transparent;
            return AnimatePress(view, fromColorX, toColorX);
        }

        /// <summary>
        /// AnimatePress.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="fromColor">From color.</param>
        /// <param name="toColor">To color.</param>
        /// <param name="scale">Scale.</param>
        public static Task AnimatePress(View view, Color fromColor, Color toColor, double scale = 1.1)
        {
            // A null view ends at once with a completed task.
            if (view == null)
            {
                return Task.FromResult(false);
            }

            // The view grows to the given scale over 100 ms with the start color, holds for 100
            // ms, switches to the end color, then shrinks back to scale 1 over 100 ms.
            return CustomAnimation.AnimateImagePress(view, scale, 100, Easing.Linear, Easing.Linear, 100, fromColor, toColor);
        }

        /// <summary>
        /// LayoutPress.
        /// </summary>
        /// <param name="img">Image.</param>
        /// <param name="color">Color.</param>
        public static Task LayoutPress(Image img, string color = null)
        {
            // The color is parsed before the parent check, so an invalid hex string fails even
            // when there is no parent.
            var colorx = color != null ? Color.FromHex(color) : UiConst.ImagePressColor;

            // The tint goes on the image's parent layout, so a null image or a parent that is not
            // a Layout makes the method do nothing.
            if (!(img?.Parent is Layout myLayout))
            {
                return Task.FromResult(false);
            }

            // The image grows to 1.2 while the parent gets padding 2 and the color. The parent's
            // own padding comes back afterwards, but it ends white, not with its earlier
            // background.
            return CustomAnimation.AnimateObjectPress(img, 1.2, 100, Easing.Linear, Easing.Linear, 100, myLayout, colorx, Color.White);
        }

        /// <summary>
        /// LabelTapAnimateParent.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="color">Color.</param>
        public static Task LabelTapAnimateParent(View view, Color? color = null)
        {
            var mColor = color ?? UiConst.ImagePressColor;

            // Here the view itself must be a Layout. It is both scaled to 0.99 and tinted, and it
            // ends transparent.
            if (!(view is Layout myLayout))
            {
                return Task.FromResult(false);
            }

            return CustomAnimation.AnimateObjectPress(view, 0.99, 50, Easing.Linear, Easing.Linear, 50, myLayout, mColor, Color.Transparent);
        }

        /// <summary>
        /// FrameTapAnimate.
        /// </summary>
        /// <param name="frame">Frame.</param>
        /// <param name="color">Color.</param>
        public static Task FrameTapAnimate(Frame frame, Color? color = null)
        {
            var mColor = color ?? UiConst.ImagePressColor;

            // The frame's border color and padding are changed during the press, and both original
            // values are restored afterwards.
            return CustomAnimation.AnimateFramePress(frame, 0.99, 50, Easing.Linear, Easing.Linear, 50, mColor);
        }

        /// <summary>
        /// AnimateBoxViewClick.
        /// </summary>
        /// <param name="boxView">BoxView.</param>
        public static bool AnimateBoxViewClick(BoxView boxView)
        {
            var fromColorX = UiConst.ImagePressColor;
            var toColorX = Color.Transparent;

            // Each click gets a new instance, so its timer field holds only this click's timer.
            // The highlight is cleared on the main thread after 350 ms, and true is returned at
            // once without waiting for that.
            CustomAnimation customAnimation = new CustomAnimation();
            return customAnimation.AnimateBoxViewPress(boxView, fromColorX, toColorX);
        }
        #endregion
    }
}
