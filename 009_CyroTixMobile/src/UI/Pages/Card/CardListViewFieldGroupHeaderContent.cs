using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.DropDown;
using Xamarin.Forms;
using CyroTix.Mobile.UI.Settings;
using static CyroTix.Mobile.UI.Settings.UiConst;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// Represents the header content of a group body which contains
    /// a widgets with error warning images (red exclamation marks).
    /// Afterwards it's added in the content container as the last column
    /// stack layout.
    /// </summary>
    class CardListViewFieldGroupHeaderContent : FieldGroupHeaderContent
    {
        private readonly StackLayout _imageLayout;

        public CardListViewFieldGroupHeaderContent()
        {
            var alertImage = new Image()
            {
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Info.info_warning.png"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 25,
                WidthRequest = 25,
            };

            _imageLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 5, 0),
                Children =
                {
                    alertImage,
                }
            };

            // The warning image goes in column 2 and spans three rows so it stays centred on the
            // right of the header.
            Children.Add(_imageLayout, 2, 0);
            Grid.SetRowSpan(_imageLayout, 3);
            
            // Hidden at first; it is shown only after a failed save.
            IsErrorImageVisible = false;
        }

        /// <summary>
        /// Shows or hides the whole image layout, so the right padding is hidden together with the
        /// image.
        /// </summary>
        public bool IsErrorImageVisible
        {
            get
            {
                return _imageLayout.IsVisible;
            }
            set
            {
                _imageLayout.IsVisible = value;
            }
        }
    }
}
