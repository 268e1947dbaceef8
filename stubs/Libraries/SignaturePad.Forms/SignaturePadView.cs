// Stand-in for SignaturePad.Forms (SignaturePadView, SignatureImageFormat), which no package registry serves here.
// Only the members the app calls. There is no drawing surface here, so the pad stays blank and, as the library does
// for a blank pad, GetImageStreamAsync gives null.
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// Image formats of an exported signature.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }

    /// <summary>
    /// Signature pad: a drawing area with a signature line, caption, prompt and clear text.
    /// </summary>
    public class SignaturePadView : Grid
    {
        private int _strokeCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignaturePadView"/> class.
        /// </summary>
        public SignaturePadView()
        {
            SignatureLine = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            Children.Add(SignatureLine);
        }

        /// <summary>
        /// The line the signature is written on.
        /// </summary>
        public BoxView SignatureLine { get; }

        public float StrokeWidth { get; set; }

        public Color StrokeColor { get; set; }

        public Color SignatureLineColor
        {
            get => SignatureLine.Color;
            set => SignatureLine.Color = value;
        }

        public string CaptionText { get; set; }

        public string ClearText { get; set; }

        public string PromptText { get; set; }

        /// <summary>
        /// Whether nothing has been drawn.
        /// </summary>
        public bool IsBlank => _strokeCount == 0;

        /// <summary>
        /// Removes all strokes.
        /// </summary>
        public void Clear()
        {
            _strokeCount = 0;
        }

        /// <summary>
        /// The signature as an image; null for a blank pad.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            return Task.FromResult<Stream>(null);
        }
    }
}
