/*
 * Draws a group header built in code: an icon on the left, a title above a description in the
 * middle and an expand arrow on the right. These sit in a three-column grid that fills an
 * AbsoluteLayout. Each child uses the view itself as its binding context, so setting GroupTitle,
 * GroupDescription, GroupIconSource or ArrowSource updates the display. A transparent BoxView
 * covering the whole header takes taps and forwards them to TapOnGroup. IsActive switches the
 * arrow between its collapsed and expanded images and resizes and moves it to match.
 */
using System;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Group
{
    public class GroupHeaderView : AbsoluteLayout
    {
        private Image image;
        /// <summary>
        /// This is a public delegate field rather than an event, so any holder can replace or
        /// invoke it. It is called with the header as sender.
        /// </summary>
        public EventHandler TapOnGroup;

        public static readonly BindableProperty GroupTitleProperty = BindableProperty.Create("GroupTitle",
            typeof(string), typeof(GroupHeaderView), string.Empty);

        public string GroupTitle
        {
            get => (string) GetValue(GroupTitleProperty);
            set => SetValue(GroupTitleProperty, value);
        }

        public static readonly BindableProperty GroupDescriptionProperty = BindableProperty.Create(
            "GroupDescription", typeof(string), typeof(GroupHeaderView), string.Empty);

        public string GroupDescription
        {
            get => (string) GetValue(GroupDescriptionProperty);
            set => SetValue(GroupDescriptionProperty, value);
        }

        public static readonly BindableProperty GroupIconSourceProperty = BindableProperty.Create(
            "GroupIconSource", typeof(ImageSource), typeof(GroupHeaderView), null);

        public ImageSource GroupIconSource
        {
            get => (ImageSource) GetValue(GroupIconSourceProperty);
            set => SetValue(GroupIconSourceProperty, value);
        }

        /// <summary>
        /// The default image is loaded once when the type is initialised and is shared by every
        /// header until ArrowSource is set.
        /// </summary>
        public static readonly BindableProperty ArrowSourceProperty = BindableProperty.Create("ArrowSource",
            typeof(ImageSource), typeof(GroupHeaderView), UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Group.arrow.png"));

        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
            "IsActive",
            typeof(bool), typeof(GroupHeaderView), false);

        public bool IsActive
        {
            get => (bool) GetValue(IsActiveProperty);
            // Only this CLR setter updates the arrow. Setting IsActiveProperty through SetValue or
            // a binding changes the stored flag without touching the image.
            set
            {
                SetValue(IsActiveProperty, value);
                ArrowSource =
                    value
                        ? UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Group.arrow_down.png")
                        : UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Group.arrow.png");
                // When active, the arrow is 24 wide by 10 high, with a 48 top margin and a 29
                // right margin. When inactive, it is 10 wide by 24 high, with a 42 top margin and
                // a 36 right margin.
                image.WidthRequest = IsActive ? 24 : 10;
                image.HeightRequest = IsActive ? 10 : 24;
                image.Margin = IsActive ? new Thickness(0, 48, 29, 0) : new Thickness(0, 42, 36, 0);
            }
        }

        public int CommandParameter { get; set; }

        public ImageSource ArrowSource
        {
            get => (ImageSource) GetValue(ArrowSourceProperty);
            set => SetValue(ArrowSourceProperty, value);
        }

        public GroupHeaderView()
        {
            image = new Image
            {
                Source = IsActive ? UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Group.arrow.png") : UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Group.arrow_down.png"),
                HeightRequest = IsActive ? 10 : 24,
                WidthRequest = IsActive ? 24 : 10,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                BindingContext = this,
                Margin = IsActive ? new Thickness(0, 48, 29, 0) : new Thickness(0, 42, 36, 0)
            };

            // This binding replaces the initial Source at once, so the arrow then follows whatever
            // IsActive or callers assign to ArrowSource.
            image.SetBinding(Image.SourceProperty, "ArrowSource");

            var iconImage = new Image
            {
                Source = GroupIconSource,
                HeightRequest = 65,
                WidthRequest = 65,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                BindingContext = this,
                Margin = new Thickness(20, 20, 0, 0),
            };

            iconImage.SetBinding(Image.SourceProperty, "GroupIconSource");

            var groupTitle = new Label
            {
                Text = GroupTitle,
                FontSize = 24,
                TextColor = Color.FromRgb(0, 80, 146),
                VerticalTextAlignment = TextAlignment.Start,
                BindingContext = this,
                Margin = new Thickness(12, 15, 0, 0)
            };

            groupTitle.SetBinding(Label.TextProperty, "GroupTitle");

            var groupDescription = new Label
            {
                Text = GroupTitle,
                FontSize = 16,
                TextColor = Color.FromRgb(141, 141, 141),
                VerticalTextAlignment = TextAlignment.Start,
                BindingContext = this,
                Margin = new Thickness(12, 7, 0, 0)
            };

            groupDescription.SetBinding(Label.TextProperty, "GroupDescription");

            // Columns are 100 units for the icon, the remaining width for the texts and 55 for the
            // arrow. The two star rows split the height evenly between title and description.
            var grid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    }
                },
                ColumnSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(100)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(55)
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            grid.Children.Add(groupTitle, 1, 0);
            grid.Children.Add(groupDescription, 1, 1);
            // Children.Add with left, right, top and bottom uses exclusive ends, so the arrow
            // takes column 2 and the icon column 0, each spanning both rows.
            grid.Children.Add(image, 2, 3, 0, 2);
            grid.Children.Add(iconImage, 0, 1, 0, 2);
            // Proportional bounds of (0,0,1,1) with all flags make the grid fill the whole layout.
            SetLayoutBounds(grid, new Rectangle(0,0,1,1));
            SetLayoutFlags(grid, AbsoluteLayoutFlags.All);

            Children.Add(grid);

            // Added after the grid, this invisible box lies on top over the same area, so a tap
            // anywhere on the header reaches its recognizer.
            var boxView = new BoxView()
            {
                Color = Color.Transparent
            };
            SetLayoutBounds(boxView, new Rectangle(0,0,1,1));
            SetLayoutFlags(boxView, AbsoluteLayoutFlags.All);
            Children.Add(boxView);

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += GroupHeaderOnTapped;
            boxView.GestureRecognizers.Add(tapRecognizer);
        }

        private void GroupHeaderOnTapped(object sender, EventArgs eventArgs)
        {
            TapOnGroup?.Invoke(this, eventArgs);
        }
    }
}
