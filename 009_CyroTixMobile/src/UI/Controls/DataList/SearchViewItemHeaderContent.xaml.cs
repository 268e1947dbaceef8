// ReSharper disable once RedundantUsingDirective
using Xamarin.Forms;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.DataList;
using CyroTix.Mobile.Helper.UI;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.DefLib.Access.View;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Framework.Global.Model;
using CyroTix.Mobile.Model.ViewModel;

namespace CyroTix.Mobile.UI.Controls.DataList
{
    /// <summary>
    /// Header for a search result item: an image in the first column spanning three rows, and an
    /// italic, tail-truncated text line in the second column on the third row.
    /// </summary>
    public class SearchViewItemHeaderContent : FieldGroupHeaderContent
    {
        private Image _image;
        private readonly StackLayout _imageLayout;
        private readonly Label _headerTextLabel;

        /// <summary>
        /// Setting a new image removes the previous one from the image stack, centres the new one,
        /// then adds it, so the stack holds at most one image from this setter.
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set
            {
                if (_image != null)
                {
                    _imageLayout.Children.Remove(_image);
                }
                _image = value;
                _image.VerticalOptions = LayoutOptions.Center;
                _image.HorizontalOptions = LayoutOptions.Center;
                _imageLayout.Children.Add(_image);
            }
        }

        /// <summary>
        /// Empty or null text collapses the label to height 0; any other text sets -1, which
        /// restores automatic sizing.
        /// </summary>
        public string HeaderText
        {
            get { return _headerTextLabel.Text; }
            set
            {
                _headerTextLabel.Text = value;
                _headerTextLabel.HeightRequest = string.IsNullOrEmpty(value) ? 0 : -1;
            }
        }

        public SearchViewItemHeaderContent()
        {
            _imageLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(5, 0, 0, 0)
            };
            // Placed at column 0, row 0 and spanning three rows, so the image stays vertically
            // centred beside the text.
            Children.Add(_imageLayout, 0, 0);
            Grid.SetRowSpan(_imageLayout, 3);

            _headerTextLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = UiConst.SearchViewHeaderTextSize,
                FontFamily = UiConst.FieldsFontFamily,
                FontAttributes = FontAttributes.Italic,
                Margin = new Thickness(MarginHelper.GetEntrySideMargin(), 0, 0, 0),
                TextColor = UiConst.EditModeGroupTitleColor,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Placed at column 1, row 2, which is the bottom row of those the image spans.
            Children.Add(_headerTextLabel, 1, 2);
        }
    }
}
