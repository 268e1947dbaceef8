namespace CyroTix.Mobile.Helper.UI
{
    using CyroTix.MultiLang;
    using CyroTix.Framework.Data;
    using CyroTix.Mobile.Model;
    using CyroTix.Mobile.UI.Settings;
    using CyroTix.Shared.Controls.DrawingContext;

    using Xamarin.Forms;

    /// <summary>
    /// ButtonBarHelper.
    /// </summary>
    public static class ButtonBarHelper
    {
        #region Constants

        /// <summary>
        /// The height of the label image image
        /// </summary>
        private const int ImageHeight = 30;

        /// <summary>
        /// The height of the label
        /// </summary>
        private const int LabelHeight = 25;

        /// <summary>
        /// The width of the label
        /// </summary>
        private const int LabelWidth = 60;

        /// <summary>
        /// The font-size of the label
        /// </summary>
        private const int FontSize = 10;

        /// <summary>
        /// The font family
        /// </summary>
        private const string FontFamily = "Helvetica";
        #endregion

        #region Fields

        /// <summary>
        /// The label text color
        /// </summary>
        private static readonly Color LabelTextColor = Color.White;

        /// <summary>
        /// The label margin
        /// </summary>
        private static readonly Thickness LabelMargin = new Thickness(0, 0, 0, 0);
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes static members of the <see cref="ButtonBarHelper"/> class.
        /// </summary>
        static ButtonBarHelper()
        {
            // iOS footer bars are 48 units tall, other platforms 40.
            BarHeight = Device.RuntimePlatform == Device.iOS
                ? 48
                : 40;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the height of the bar
        /// </summary>
        /// <value>The height of the bar.</value>
        public static int BarHeight { get; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates icon image with edge enhancing
        /// </summary>
        /// <param name="model">Source model for image button</param>
        /// <returns>Created image</returns>
        public static Image CreateButtonImageFromCustomButtonModel(CustomButtonModel model)
        {
            var image = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageCache.Instance().Uri(ImageCacheSize.Large, model.Image, "defaultcatalog")
            };
            // One unit smaller than the bar image height, e.g. 30 - 1 = 29, leaving room inside
            // the half-unit edging.
            image.HeightRequest = ImageHeight - 1;
            image.WidthRequest =  ImageHeight - 1;
            return image;
        }

        /// <summary>
        /// Creates button image from ressource
        /// </summary>
        /// <param name="resourceName">Name of the resource</param>
        /// <returns>Build image</returns>
        public static Image CreateButtonImageFromResource(string resourceName)
        {
            var image = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = UiConst.LoadMobileResourceImage(resourceName)
            };
            // Same 29-unit size as CreateButtonImageFromCustomButtonModel so both kinds of button
            // images line up.
            image.HeightRequest = ImageHeight - 1;
            image.WidthRequest = ImageHeight - 1;
            return image;
        }

        /// <summary>
        /// Creates the button footer.
        /// </summary>
        /// <returns>The button footer.</returns>
        /// <param name="buttonImage">Button image.</param>
        /// <param name="label">Label.</param>
        /// <param name="gestureRecognizer">Gesture recognizer.</param>
        public static RelativeLayout CreateButtonFooter(Image buttonImage, string label, System.EventHandler gestureRecognizer, object bindingContext = null)
        {
            //Set up gesture recognition
            var gestureRecognizerTap = new TapGestureRecognizer();
            // The caller's handler is attached once; the same recognizer instance is then shared
            // by all three nested layouts.
            gestureRecognizerTap.Tapped += gestureRecognizer;

            // Overrides any alignment the caller set so the image always sits centered in the
            // stack.
            buttonImage.HorizontalOptions = LayoutOptions.Center;
            buttonImage.VerticalOptions = LayoutOptions.Center;

            //Create stack layout in which the image and text are put on
            StackLayout innerStack = new StackLayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(4, 4, 4, 4)
            };

            //Add image and text to stack layout
            innerStack.Children.Add(buttonImage);

            // An empty label gives an image-only button with no text row.
            if (!string.IsNullOrEmpty(label))
            {
                Label innerLabel = new Label
                {
                    TextColor = LabelTextColor,
                    Margin = LabelMargin,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = label,
                    FontSize = FontSize,
                    FontFamily = FontFamily,
                    HeightRequest = LabelHeight
                };

                innerStack.Children.Add(innerLabel);
            }

            // relative layout to be added as user control into footer outer stack layout
            var relLayoutUser = new RelativeLayout
            {
                HeightRequest = ImageHeight - 1,
                WidthRequest = LabelWidth - 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UiConst.FooterBackgroundColor,
                Padding = 0,
                Margin = 0,
                GestureRecognizers = { gestureRecognizerTap }
            };

            // The inner stack fills the user layout minus its padding, which is zero here.
            relLayoutUser.Children.Add(
                innerStack, Constraint.RelativeToParent(parent => parent.Padding.Left),
                Constraint.RelativeToParent(parent => parent.Padding.Top),
                Constraint.RelativeToParent(parent => parent.Width - parent.Padding.Left - parent.Padding.Right),
                Constraint.RelativeToParent(parent => parent.Height - parent.Padding.Bottom - parent.Padding.Top));

            // layout needed to increase the size of the buttons a bit so that the image will be shown with some padding
            var relLayoutOuter = new RelativeLayout
            {
                Padding = 0,
                Margin = 0,
                HeightRequest = ImageHeight - 1,
                WidthRequest = LabelWidth - 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UiConst.FooterBackgroundColor,
                GestureRecognizers = { gestureRecognizerTap }
            };

            // The inner layout fills the outer one; both are 59 by 29 and share the footer
            // background.
            relLayoutOuter.Children.Add(
                relLayoutUser, Constraint.RelativeToParent(parent => parent.Padding.Left),
                Constraint.RelativeToParent(parent => parent.Padding.Top),
                Constraint.RelativeToParent(parent => parent.Width - parent.Padding.Left - parent.Padding.Right),
                Constraint.RelativeToParent(parent => parent.Height - parent.Padding.Bottom - parent.Padding.Top));

            // another outer layout, needed because the edging must be hidden first for an imulsed button state
            var relLayoutEdging = new RelativeLayout
            {
                Margin = 0,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = ImageHeight,
                WidthRequest = LabelWidth,
                Padding = new Thickness(0.5, 0.5, 0.5, 0.5),
                GestureRecognizers = {  gestureRecognizerTap }
            };

            // The 0.5 padding lets the white background show as a half-unit edge around the 60 by
            // 30 button.
            relLayoutEdging.Children.Add(
                relLayoutOuter, Constraint.RelativeToParent(parent => parent.Padding.Left),
                Constraint.RelativeToParent(parent => parent.Padding.Top),
                Constraint.RelativeToParent(parent => parent.Width - parent.Padding.Left - parent.Padding.Right),
                Constraint.RelativeToParent(parent => parent.Height - parent.Padding.Bottom - parent.Padding.Top));

            // Only set when given, so otherwise the layout inherits its binding context from its
            // parent.
            if (bindingContext != null)
            {
                relLayoutEdging.BindingContext = bindingContext;
            }

            return relLayoutEdging;
        }
        #endregion
    }
}
