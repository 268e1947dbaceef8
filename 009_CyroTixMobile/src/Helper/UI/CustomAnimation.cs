namespace CyroTix.Mobile.Helper.UI
{
    /// <summary>
    /// CustomAnimation.
    /// </summary>
    using System.Threading;
    using System.Threading.Tasks;

    using Xamarin.Forms;

    /// <summary>
    /// CustomAnimation.
    /// </summary>
    public class CustomAnimation
    {
        #region Fields

        /// <summary>
        /// The animation timer.
        /// </summary>
        private Timer AnimationTimer;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAnimation"/> class.
        /// </summary>
        public CustomAnimation()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// AnimateImagePress.
        /// </summary>
        /// <returns>The image press.</returns>
        /// <param name="view">View.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="length">Length.</param>
        /// <param name="easing">Easing.</param>
        /// <param name="backAnimation">Back animation.</param>
        /// <param name="delay">Delay.</param>
        /// <param name="animBackColor">Anim back color.</param>
        /// <param name="finalBackColor">Final back color.</param>
        public static async Task<bool> AnimateImagePress(View view, double scale, uint length, Easing easing, Easing backAnimation, int delay, Color animBackColor, Color finalBackColor)
        {
            // Scaling starts without awaiting so the color change shows during the grow.
            var t1 = view.ScaleTo(scale, length, easing);

            view.BackgroundColor = animBackColor;
            // Total press time is length + delay + length, e.g. 100 + 100 + 100 = 300 ms.
            await Task.WhenAll(t1);
            await Task.Delay(delay);
            view.BackgroundColor = finalBackColor;

            await view.ScaleTo(1, length, backAnimation);
            return true;
        }

        /// <summary>
        /// AnimateBoxViewPress.
        /// </summary>
        /// <returns>The box view press.</returns>
        /// <param name="boxView">Box view.</param>
        /// <param name="animBackColor">Anim back color.</param>
        /// <param name="finalBackColor">Final back color.</param>
        public bool AnimateBoxViewPress(BoxView boxView, Color animBackColor, Color finalBackColor)
        {
            // Color changes go through the main thread because the timer callback later runs off
            // it.
            Device.BeginInvokeOnMainThread(() =>
            {
                boxView.Color = animBackColor;
            });

            // Fires after 350 ms; the callback disposes the timer, so the 5000 ms period should
            // never repeat.
            AnimationTimer = new Timer(RemoveBoxViewHighlight, new object[] { boxView, finalBackColor }, 350, 5000);

            return true;
        }

        /// <summary>
        /// RemoveBoxViewHighlight.
        /// </summary>
        /// <param name="o">O.</param>
        private void RemoveBoxViewHighlight(object o)
        {
            // The field must be assigned before the first tick; a second press on the same
            // instance replaces it.
            AnimationTimer.Dispose();
            var parameters = o as object[];
            // The state must be an object[] of a BoxView and a Color, as built by
            // AnimateBoxViewPress.
            var boxview = parameters[0] as BoxView;
            var finalBackColor = (Color)parameters[1];

            Device.BeginInvokeOnMainThread(() =>
            {
                boxview.Color = finalBackColor;
            });
        }

        /// <summary>
        /// AnimateObjectPress.
        /// </summary>
        /// <returns>The object press.</returns>
        /// <param name="view">View.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="length">Length.</param>
        /// <param name="easing">Easing.</param>
        /// <param name="backAnimation">Back animation.</param>
        /// <param name="delay">Delay.</param>
        /// <param name="frame">Frame.</param>
        /// <param name="animBackColor">Anim back color.</param>
        /// <param name="finalBackColor">Final back color.</param>
        public static async Task<bool> AnimateObjectPress(View view, double scale, uint length, Easing easing, Easing backAnimation, int delay, Layout frame, Color animBackColor, Color finalBackColor)
        {
            // The original padding is saved and restored after the hold so the 2-unit highlight
            // padding is temporary.
            var padding = frame.Padding;
            frame.Padding = new Thickness(2, 2, 2, 2);

            var t1 = view.ScaleTo(scale, length, easing);

            frame.BackgroundColor = animBackColor;

            await Task.WhenAll(t1);
            await Task.Delay(delay);

            frame.BackgroundColor = finalBackColor;
            frame.Padding = padding;

            // Scaling back happens after the colors and padding are restored.
            await view.ScaleTo(1, length, backAnimation);
            return true;
        }

        /// <summary>
        /// AnimateFramePress.
        /// </summary>
        /// <returns>The frame press.</returns>
        /// <param name="frame">Frame.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="length">Length.</param>
        /// <param name="easing">Easing.</param>
        /// <param name="backAnimation">Back animation.</param>
        /// <param name="delay">Delay.</param>
        /// <param name="animBackColor">Anim back color.</param>
        public static async Task<bool> AnimateFramePress(Frame frame, double scale, uint length, Easing easing, Easing backAnimation, int delay, Color animBackColor)
        {
            // Padding and border color are both saved first and restored before the frame scales
            // back.
            var padding = frame.Padding;
            frame.Padding = new Thickness(2, 2, 2, 2);

            var t1 = frame.ScaleTo(scale, length, easing);

            var outlineColor = frame.BorderColor;
            frame.BorderColor = animBackColor;

            await Task.WhenAll(t1);
            await Task.Delay(delay);

            frame.BorderColor = outlineColor;
            frame.Padding = padding;

            await frame.ScaleTo(1, length, backAnimation);
            return true;
        }

        #endregion
    }
}
