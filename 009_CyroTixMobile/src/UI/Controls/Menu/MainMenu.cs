/*
 * Vertical scrolling menu that turns a list of MasterMenuItem objects into rows stacked in a
 * StackLayout. Assigning Items sorts the list by Index and rebuilds every row. Separator items
 * become thin black bars, and every other item becomes a three-column row of icon, title and
 * additional info. Tapping a row plays a press animation and then raises MenuItemTapped with the
 * item, unless the item is disabled. FontSize, FontFamily, RowHeight and the icon sizes are read
 * only while rows are built, so they must be set before Items to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using LineBreakMode = Xamarin.Forms.LineBreakMode;

namespace CyroTix.Mobile.UI.Controls.Menu
{
    public class MainMenu : ScrollView
    {
        /// <summary>
        /// Row background for items whose Disabled flag is set; enabled rows use the menu
        /// background.
        /// </summary>
        private static readonly Color DisabledItemBackground = Color.FromHex("#909090");
        private static readonly Color Background = UiConst.MasterMenuBackground;
        private static readonly Color TextColor = UiConst.MasterMenuItemTextColor;
        /// <summary>
        /// Stays null until Items is first assigned a non-null list.
        /// </summary>
        private List<MasterMenuItem> _items;

        public Color SeparatorColor { get; set; } = Color.White;

        public event EventHandler<ItemTappedEventArgs>
            MenuItemTapped;

        /// <summary>
        /// Holds one built Grid per menu item in sorted order and is rebuilt from scratch on every
        /// Items assignment.
        /// </summary>
        public StackLayout ListView { get; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public int RowHeight { get; set; }
        public int IconHeight { get; set; }
        public int IconWidth { get; set; }

        public bool IsOpened { get; set; }

        public MainMenu()
        {
            BackgroundColor = Color.Transparent;

            // Настройка Scroll View.
            Orientation = ScrollOrientation.Vertical;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            IsVisible = true;
            IsOpened = false;
            Margin = new Thickness(0, 0, 0, 0);


            ListView = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Background,
                Margin = new Thickness(0, 0, 0, 0)
            };

            Content = new CustomContentView
            {
                Content = ListView
            };
        }

        /// <summary>
        /// Discards all existing rows and rebuilds them from _items. It is only reached from the
        /// Items setter, after _items has been set to a non-null list.
        /// </summary>
        private void UpdateItems()
        {
            ListView.Children.Clear();

            foreach (var dtMenuItem in _items)
            {
                var grid = this.CreateMenuItem(dtMenuItem);
                ListView.Children.Add(grid);
            }
        }

        private Grid CreateMenuItem(MasterMenuItem itm)
        {
            // The type test also matches subclasses of SeperatorMenuItem, so all of them render as
            // separators.
            if (itm is SeperatorMenuItem)
            {
                return BuildSeperatorMenuItem();
            }

            return BuildLabelMenuItem(itm);
        }

        public List<MasterMenuItem> Items { 
            get => _items;
            set {
                // Assigning null is ignored, so the previous list and its rows remain.
                if (value == null)
                {
                    return;
                }

                // OrderBy is a stable sort, so items with equal Index keep their input order.
                // ToList stores a new list, so later changes to the caller's list do not affect
                // the menu until Items is assigned again.
                _items = value.OrderBy(x => x.Index).ToList();
                UpdateItems();
            }
        }

        private Grid BuildLabelMenuItem(MasterMenuItem itm)
        {
            // The star row holds every child. The second, auto-height row never receives children.
            var titleRowDefinition = new RowDefinition
            {
                Height = GridLength.Star
            };
            var rowDefinitionCollection = new RowDefinitionCollection
            {
                titleRowDefinition,
                new RowDefinition
                {
                    Height = GridLength.Auto
                }
            };

            var grid = new Grid
            {
                HeightRequest = RowHeight,
                RowDefinitions = rowDefinitionCollection,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto,
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto,
                    }
                },
                RowSpacing = 2,
                BackgroundColor = itm.Disabled ? DisabledItemBackground : Background,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var icon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = IconWidth > 0 ? IconWidth : IconHeight,
                HeightRequest = Math.Min(RowHeight, IconHeight),
                Margin = new Thickness(5, 0, 0, 0),
                Source = itm.IconSource,
                Opacity = itm.Disabled ? 0.5 : 1
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var lab = new CustomLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = itm.Title,
                LineBreakMode = LineBreakMode.NoWrap,
                FontSize = FontSize,
                FontFamily = FontFamily,
                TextColor = TextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Grid.SetRow(lab, 0);
            Grid.SetColumn(lab, 1);
            grid.Children.Add(lab);

            // Additional info
            var additionalInfo = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = itm.AdditionalInfo,
                FontSize = FontSize,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 5, 0),
                TextColor = TextColor
            };

            Grid.SetRow(additionalInfo, 0);
            Grid.SetColumn(additionalInfo, 2);
            grid.Children.Add(additionalInfo);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            tapGestureRecognizer.Tapped += async (sender, ev) =>
            {
                // The press animation is awaited before the disabled check, so disabled rows still
                // animate on tap but raise no event.
                await AnimationHelper.AnimatePress(grid);

                if (itm.Disabled)
                {
                    return;
                }

                // The gesture sender is passed both as the event sender and as the group argument
                // of ItemTappedEventArgs, with the menu item as the tapped item.
                MenuItemTapped?.Invoke(sender, new ItemTappedEventArgs(sender, itm));
            };
            grid.GestureRecognizers.Add(tapGestureRecognizer);

            return grid;
        }

        private Grid BuildSeperatorMenuItem()
        {
            // The 3-unit row height leaves room for the 2-unit bar below.
            var grid = new Grid
            {
                HeightRequest = 3,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    }
                },
                RowSpacing = 2,
                BackgroundColor = Background,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // A label with no text, used only as a 2-unit black bar across the row.
            var sepa = new Label
            {
                HeightRequest = 2,
                TextColor = TextColor,
                BackgroundColor = Color.Black,
                IsVisible = true
            };

            Grid.SetRow(sepa, 0);
            Grid.SetColumn(sepa, 0);
            Grid.SetColumnSpan(sepa, 3);
            grid.Children.Add(sepa);

            return grid;
        }
    }
}
