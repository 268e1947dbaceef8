/*
 * Builds the header area of a drop-down as a 3×3 grid that holds one title label in its centre
 * cell. The outer rows and columns are sized to their content, so they take no space unless other
 * children are placed in them.
 */
using Xamarin.Forms;

using CyroTix.Mobile.UI.Settings;

namespace CyroTix.Mobile.UI.Controls.DropDown {
    public class DropDownHeaderContent : Grid {
        #region Public Properties
        /// <summary>
        /// Exposed only through TitleLabel, so callers can set its text and style but cannot
        /// replace the label.
        /// </summary>
        private readonly Label _titleLabel;
        public Label TitleLabel { get { return _titleLabel; } }
        #endregion

        #region Constructor
        /// <summary>
        /// Protected internal: only derived classes or code in the same assembly can create a
        /// header.
        /// </summary>
        protected internal DropDownHeaderContent() {
            HorizontalOptions = LayoutOptions.StartAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            RowSpacing = 0;
            ColumnSpacing = 0;

            // Auto, Star, Auto in both directions: the middle cell takes all remaining space, and
            // each outer cell shrinks to its content.
            RowDefinitions = new RowDefinitionCollection {
                new RowDefinition {Height = GridLength.Auto},
                new RowDefinition { Height = GridLength.Star},
                new RowDefinition {Height = GridLength.Auto}
            };
            ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
            };

            // Tail truncation keeps a long title on one line, cutting off the end.
            _titleLabel = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(MarginHelper.GetEntrySideMargin(), 0, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Column 1, row 1 is the centre star cell of the 3×3 grid.
            Children.Add(_titleLabel, 1, 1);
        }
        #endregion
    }
}
