/*
 * Builds the expandable tree of Service Coordinator entries. The page hosts a
 * ServiceCoordinatorView, and each group or favorite becomes a bordered row showing an icon and a
 * name bound to its info. Every row adds itself to the view's ContentControl in its constructor,
 * so a group is added before the children it creates. The result is a flat stack in depth-first
 * order that looks nested through growing left margins. Groups start collapsed; tapping one shows
 * or hides its children and swaps its plus and minus icons.
 */
using System;
using System.Collections.Generic;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Selection.Common.ServiceCoordinator;
using CyroTix.Shared.Controls.DrawingContext;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.ServiceCoordinator
{
    public class ServiceCoordinatorPage : NavPage
    {
        public ServiceCoordinatorPage(NavPage previousPage)
        {
            BuildPage(previousPage, () => new ServiceCoordinatorView(this));
        }

        public override string PageName { get { return "ServiceCoordinator"; } }
    }

    public class ServiceCoordinatorGroupItem : ServiceCoordinatorItem
    {
        /// <summary>
        /// These are the direct child rows, favorites and nested groups, in the order of
        /// info.Children. Entries of any other type are skipped.
        /// </summary>
        public List<ServiceCoordinatorItem> Items;
        public GroupInfo GroupInfo { get; }

        /// <summary>
        /// This is the expanded state of this group only. A row is visible only when every ancestor
        /// group is both visible and expanded.
        /// </summary>
        public bool AreChildrenExpanded { get; set; }

        private readonly Image _expandImage;
        private readonly Image _collapsImage;

        public ServiceCoordinatorGroupItem(ServiceCoordinatorView page, Thickness
            thickness, GroupInfo info) : base(page, thickness, info)
        {
            _expandImage = new Image
            {
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.plus.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 8,
                WidthRequest = 8,
                Margin = new Thickness(5, 0, 0, 0)
            };

            _collapsImage = new Image
            {
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.minus.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 8,
                WidthRequest = 8,
                Margin = new Thickness(5, 0, 0, 0),
                IsVisible = false
            };

            Items = new List<ServiceCoordinatorItem>();
            GroupInfo = info;

            // Relies on the base constructor having set Content to a StackLayout. Both icons are
            // inserted at index 0, so the order becomes minus, plus, then the base icon and label,
            // with only one of the two showing at a time.
            var children = ((StackLayout) Content).Children;
            children.Insert(0, _expandImage);
            children.Insert(0, _collapsImage);
            // Thickness is a struct, so this changes only the local copy passed on to the
            // children. Each level indents 15 more: a group at 0 gives its children 15 and its
            // grandchildren 30. This group's own Margin keeps the value the base constructor set.
            thickness.Left += 15;

            foreach (var serviceCoordinatorItem in info.Children)
            {
                if (serviceCoordinatorItem is FavoriteInfo fav)
                {
                    var item = new ServiceCoordinatorFavoriteItem(page, thickness, fav);
                    Items.Add(item);
                }

                if (serviceCoordinatorItem is GroupInfo group)
                {
                    var item = new ServiceCoordinatorGroupItem(page, thickness, group);
                    Items.Add(item);
                }
            }

            // The group starts collapsed, so its children are hidden right after they are created
            // and added to the stack.
            AreChildrenExpanded = false;
            SetItemsIsVisible(AreChildrenExpanded);
            RegisterTappedEvent(page);
        }

        /// <summary>
        /// Each tap flips AreChildrenExpanded and shows or hides every direct child to match. Child
        /// groups then apply their own expanded state to their subtrees. Finally the plus and minus
        /// icons are swapped.
        /// </summary>
        public sealed override void RegisterTappedEvent(ServiceCoordinatorView page)
        {
            var tgr = new TapGestureRecognizer();
            tgr.Tapped +=
                (s, e) =>
                {
                    AreChildrenExpanded = !AreChildrenExpanded;
                    foreach (var serviceCoordinatorItem in Items)
                    {
                        serviceCoordinatorItem.SetIsVisible(AreChildrenExpanded);
                    }

                    _expandImage.IsVisible = !AreChildrenExpanded;
                    _collapsImage.IsVisible = AreChildrenExpanded;
                };
            this.GestureRecognizers.Add(tgr);
        }


        /// <summary>
        /// Hiding a group hides its whole subtree. Showing a group reveals its children only if the
        /// group is expanded.
        /// </summary>
        public sealed override void SetIsVisible(bool value)
        {
            IsVisible = value;
            SetItemsIsVisible(value);
        }

        private void SetItemsIsVisible(bool value)
        {
            foreach (var serviceCoordinatorItem in Items)
            {
                serviceCoordinatorItem.SetIsVisible(AreChildrenExpanded && value);
            }
        }
    }

    /// <summary>
    /// Gives groups and favorites the same row look and placement; subclasses decide visibility and
    /// tap handling.
    /// </summary>
    public abstract class ServiceCoordinatorItem : Frame
    {
        public abstract void SetIsVisible(bool value);
        public abstract void RegisterTappedEvent(ServiceCoordinatorView page);

        protected ServiceCoordinatorItem(ServiceCoordinatorView page, Thickness thickness, IInfo info)
        {
            Margin = thickness;
            Padding = 1;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
            BackgroundColor = Color.White;
            BorderColor = Color.FromHex("#3A9CCE");
            HeightRequest = 40;
            HasShadow = false;

            var sl = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            ImageSource src;
            // An IconFilename of "favorite", in any casing, uses the bundled favorite icon. Any
            // other name is requested from ImageCache in medium size from the "catalogue" set.
            if (info.IconFilename.ToLower() == "favorite")
            {
                src = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.favorite_24.png");
            }
            else
            {
                src = ImageCache.Instance().Uri(
                    ImageCacheSize.Medium, info.IconFilename, "catalogue", null);
            }


            var image = new Image
            {
                Margin = new Thickness(5, 0, 0, 0),
                HeightRequest = 24,
                WidthRequest = 24,
                Source = src,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            var label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            // This is a one-way binding to the info's Name, with the info as its explicit source,
            // so the label does not depend on this frame's BindingContext.
            label.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneWay, null, null, null, info));

            sl.Children.Add(image);
            sl.Children.Add(label);

            Content = sl;
            // A subclass constructor body runs after this line, so every row is in the stack
            // before any row it creates.
            page.ContentControl.Children.Add(this);
        }
    }
}
