using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls
{
    /// <summary>
    /// Image drawn in one colour: the platform renderer paints the image's opaque pixels with
    /// <see cref="TintColor"/>; Color.Default leaves the image as it is.
    /// </summary>
    public class TintedImage : Image
    {
        /// <summary>
        /// Bindable property of <see cref="TintColor"/>.
        /// </summary>
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            nameof(TintColor), typeof(Color), typeof(TintedImage), Color.Default);

        /// <summary>
        /// The colour the image is painted in.
        /// </summary>
        public Color TintColor
        {
            get => (Color) GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
