/*
 * Builds a list of collapsible groups: each is a header with a horizontal strip of tappable tiles
 * under it, and ShowGroup leaves at most one strip attached. FillPage lets a mobile rule fill the
 * tab models, drops groups whose tables are hidden on mobile, and creates one group per remaining
 * tab. The strips are kept in _groups under the same index that is the header's CommandParameter,
 * its GroupsHeader key and its position in Groups. A header tap moves or clears the active flag
 * through UpdateGroupHeaders, so tapping the open group closes it. A tile tap opens a card search
 * or runs the group's action rule.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Session;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Helper;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Group;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Shared.Controls.DrawingContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using ScrollOrientation = Xamarin.Forms.ScrollOrientation;

namespace CyroTix.Mobile.UI.Pages.Overview
{
    public class OverviewView : ContentView, IContentView
    {
        /// <summary>
        /// Measures tile labels so that GetItemsRelativeLayout can shorten them to fit.
        /// </summary>
        private readonly ITextMeter _textMeter;

        /// <summary>
        /// Horizontal gap between grid items; GetItemX recomputes it from the available width.
        /// </summary>
        private double _marginX = 10;
        private readonly double _marginY = 10;

        /// <summary>
        /// Item size shared by label truncation and the grid math; GetMarginX shrinks both values
        /// and sets the height equal to the width.
        /// </summary>
        private double _itemWidth = 150;
        private double _itemHeight = 160;

        /// <summary>
        /// Backing field for ActiveGroup; ShowGroup does not update it and tracks the open group
        /// through the header IsActive flags instead.
        /// </summary>
        private int _activeGroup = 0;

        /// <summary>
        /// Group index to tile strip; a strip stays detached until ShowGroup adds it as the second
        /// child of that group's stack.
        /// </summary>
        private Dictionary<int, ScrollView> _groups = new Dictionary<int, ScrollView>();
        public Dictionary<int, GroupHeaderView> GroupsHeader { get; set; } = new Dictionary<int, GroupHeaderView>();

        /// <summary>
        /// FillPage is async void, but every await in it completes at once, so the content is fully
        /// built before the constructor returns.
        /// </summary>
        public OverviewView(OverviewPage page)
        {
            _textMeter = Bootstrapper.Container.Resolve<ITextMeter>();
            ContainerPage = page;
            FillPage();
        }
        private async void FillPage()
        {
            var allGroups = new StackLayout();
            var scrollView = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = allGroups,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Groups = allGroups;

            Content = scrollView;

            // Summary for MobileRule execution
            var tabModels = new List<TabViewModel>();

            // Mobile rule: Ok to open page
            MobileRules.OverviewOpening((OverviewPage)ContainerPage, tabModels);

            // Check any store or table visible
            var def = DefDbWorld.CreateDefDbWorld();
            // When no table is visible on mobile, the filter below is skipped and every group is
            // kept.
            var anyTableVisibleOnMobile = false;
            foreach (var t in def.Tables)
            {
                anyTableVisibleOnMobile |= t.Value.ShowOnMobile;
            }

            Groups.Spacing = 1;

            foreach (var ribbonTab in tabModels)
            {
                if (anyTableVisibleOnMobile)
                {
                    // Keeps groups that belong to no table (DefDbNo 0) and groups whose table
                    // shows on mobile; a tab left without groups gets no header.
                    ribbonTab.Groups =
                        ribbonTab.Groups.Where(x => x.DefDbNo == 0 || def.Tables[x.DefDbNo].ShowOnMobile).ToList();
                    if (ribbonTab.Groups.Count == 0)
                    {
                        continue;
                    }
                }

                var item = await CreateGroup(ribbonTab);
                Groups.Children.Add(item);
            }

            // Opens the first group without going through the header update, since CreateGroup
            // already marked that header active.
            ShowGroup(0, true);

            // Mobile rule: After page has been displayed
            MobileRules.OverviewOpened((OverviewPage)ContainerPage, tabModels);
        }

        #region Interface Implementation

        public NavPage ContainerPage { get; set; }

        public List<CustomButtonModel> StaticButtons => null;

        #endregion

        private double ItemWidth => _itemWidth;

        private double ItemHeight => _itemHeight;

        public StackLayout Groups { get; private set; }

        public int ActiveGroup
        {
            get{ return _activeGroup; }
            set { _activeGroup = value; }
        }

        private async Task<View> CreateGroup(TabViewModel ribbonTab)
        {
            // The current child count becomes this group's index, so the third tab gets 2 both as
            // its key and as its header's CommandParameter.
            var numberOfGroups = Groups.Children.Count;
            StackLayout temp = new StackLayout(){Spacing = 0 };
            temp.BackgroundColor = Color.FromRgb(238, 238, 238);
            var groupHeader = new GroupHeaderView()
            {
                GroupTitle = ribbonTab.Label,
                GroupDescription = ribbonTab.Description,
                GroupIconSource = ImageCache.Instance().Uri(ribbonTab.IconUri),
                HeightRequest = 100,
                CommandParameter = numberOfGroups,
                IsActive = numberOfGroups == 0

            };
            groupHeader.TapOnGroup += HeaderTap_Tapped;
            GroupsHeader.Add(numberOfGroups,groupHeader);
            temp.Children.Add(groupHeader);
            var itemsContainer = GetItemsRelativeLayout(ribbonTab.Groups);
            // The strip is stored but not added to the stack here; ShowGroup attaches it.
            _groups[numberOfGroups] = itemsContainer;

            // The task is already complete, so awaiting it in FillPage does not yield.
            return await Task.FromResult(temp);

        }

        private void OnCardClick(string cardName, int tableNo)
        {

            NavigationHelper.ShowPage(ContainerPage, () => new CardSearchPage(
                ContainerPage, cardName, tableNo));
        }

        /// <summary>
        /// firstLoad skips the header update and always shows the group; an index outside the
        /// stored strips changes nothing, including when no groups exist.
        /// </summary>
        public void ShowGroup(int index, bool firstLoad = false)
        {
            var isNewGroup = true;
            if (!firstLoad)
            {
                UpdateGroupHeaders(index, out isNewGroup);
            }
            if (_groups.Count > index && index >= 0)
            {
                // reset all groups to remove content
                var i = 0;
                // Each child is a group stack from CreateGroup with the header at 0 and, when
                // open, the strip at 1, so removing index 1 collapses it.
                foreach (StackLayout item in Groups.Children)
                {
                    if (item.Children.Count > 1)
                    {
                        item.Children.RemoveAt(1);
                    }
                    i++;
                }

                if (isNewGroup)
                {
                    var ele = (StackLayout)Groups.Children[index];
                    // Guards against adding the same strip twice.
                    if (ele.Children.Count == 1)
                    {
                        ele.Children.Add(_groups[index]);
                    }
                }

            }
        }

        /// <summary>
        /// Example: with group 2 active, tapping 2 clears its flag and returns false, so all groups
        /// collapse; tapping 1 clears 2, activates 1 and returns true.
        /// </summary>
        private  void UpdateGroupHeaders(int key, out bool showGroup)
        {
            // True only when the tapped group is the one that is already active.
            var anyActiveItem = GroupsHeader.Any(x => x.Value.IsActive) ? GroupsHeader.FirstOrDefault(x => x.Value.IsActive).Key == key : false;
            if (GroupsHeader.Any(x => x.Value.IsActive))
            {
                GroupsHeader.FirstOrDefault(x => x.Value.IsActive).Value.IsActive = false;
            }

            if (!anyActiveItem)
            {
                GroupsHeader.FirstOrDefault(x => x.Key == key).Value.IsActive = true;
                showGroup = true;
            }
            else
            {
                showGroup = false;
            }
        }

        private void HeaderTap_Tapped(object sender, EventArgs e)
        {
            var item = sender as GroupHeaderView;
            // CommandParameter holds the index assigned in CreateGroup.
            ShowGroup(item.CommandParameter);
        }

        private ScrollView GetItemsRelativeLayout(List<TabGroupViewModel> groups)
        {
            var scroll = new ScrollView()
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

            };
            var container = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 66,

                Spacing = 18,
                Padding = new Thickness(18, 18, 0, 18)
            };

            scroll.Content = container;

            for (var i = 0; i < groups.Count; i++)
            {
                var groupName = groups[i].Name;
                var tableNo = groups[i].DefDbNo;
                var label = groups[i].Name;
                bool overFlow = false;
                var length = _textMeter.MeasureTextSize(label, 8, "Helvetica");
                // Drops one character at a time until the label measures at most 90% of ItemWidth,
                // which is 135 for a width of 150; any removal adds an ellipsis afterwards.
                while (length.Width > ItemWidth* 0.9)
                {
                    label = label.Remove(label.Length - 1, 1);
                    length = _textMeter.MeasureTextSize(label, 8, "Helvetica");
                    overFlow = true;
                }

                if (overFlow)
                {
                    label = label + "...";
                }

                var itemLabel = new Label
                {
                    Text = label,
                    FontSize = 8,
                    FontFamily = "Proxima Nova",
                    TextColor = Color.FromHex("#598eb8"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start,
                };
                var itemImage = new Image
                {
                    Source = groups[i].IconSource, 
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // One recognizer is shared by the border layer and the white layer, so a tap on
                // either one fires it.
                var tap = new TapGestureRecognizer();
                var itemBg = new RelativeLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions =  LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                    GestureRecognizers = { tap }
                };
                // Centers the label on the background: with ItemWidth 150 it is 142.5 wide, so on
                // a 64-wide background its x is 32 - 71.25 = -39.25.
                itemBg.Children.Add(itemLabel, Constraint.RelativeToParent(parent => (parent.Width / 2) - ((ItemWidth * 0.95) / 2)), Constraint.Constant(5), Constraint.RelativeToParent(parent => (ItemWidth* 0.95)), Constraint.RelativeToParent(parent => (ItemHeight * 0.2)));
                // Centers the 36-unit image horizontally with x = width / 2 - 18, placed 18 units
                // from the top.
                itemBg.Children.Add(itemImage, Constraint.RelativeToParent(parent => (parent.Width / 2) - (36 / 2)), Constraint.Constant(18), Constraint.Constant(36), Constraint.Constant(36));

                // The blue background with a padding of 1 shows as a one-unit border around the
                // white layer inset by the constraints below.
                var itemContainer = new RelativeLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.FromHex("#598eb8"),
                    Padding = new Thickness(1, 1, 1, 1),
                    GestureRecognizers = { tap },
                    WidthRequest = 66
                };
                itemContainer.Children.Add(itemBg, Constraint.RelativeToParent(parent => parent.Padding.Left), Constraint.RelativeToParent(parent => parent.Padding.Top), Constraint.RelativeToParent(parent => parent.Width - parent.Padding.Left - parent.Padding.Right), Constraint.RelativeToParent(parent => parent.Height - parent.Padding.Bottom - parent.Padding.Top));

                // Copied into locals declared inside the loop, like groupName and tableNo, so each
                // tile's handler keeps its own values instead of reading groups[i] with the shared
                // loop variable.
                var actionRule = groups[i].ActionRule;
                var actionArguments = groups[i].Arguments;

                tap.Tapped += async (s, e) =>
                {
                    await AnimationHelper.LayoutPress(itemImage, "#FFFFFF");
                    // Without an action rule the tile opens a card search for the group name and
                    // its table number.
                    if (string.IsNullOrEmpty(actionRule))
                    {
                        OnCardClick(groupName, tableNo);
                    }
                    else
                    {
                        MobileRules.Action(ContainerPage, actionRule, actionArguments);
                    }
                };

                container.Children.Add(itemContainer);
            }

            return scroll;
        }

        /// <summary>
        /// Example: with a width of 300 and ItemWidth 150 there is 1 column, so the size shrinks to
        /// 140, giving 2 columns; the margin is max((300 - 280) / 3, 10) = 10.
        /// </summary>
        private double GetMarginX(double width)
        {
            var columns = (int)(width / (ItemWidth + _marginY));
            while(columns < 2)
            {
                // Shrinks the width by 1 and copies it into the height until at least two columns
                // fit.
                _itemHeight = _itemWidth -=  1;
                columns = (int)(width / (ItemWidth + _marginY));
            }

            return Math.Max((width - (columns * ItemWidth)) / (columns + 1), _marginY);
        }

        /// <summary>
        /// The first item starts at the inner left edge plus the margin; each later item sits one
        /// width and margin right of its sibling.
        /// </summary>
        private double GetItemX(RelativeLayout parent, View sibling, int index)
        {
            _marginX = GetMarginX(parent.Width - parent.Padding.Left - parent.Padding.Right);

            if (index == 0)
            {
                return Math.Floor(parent.X + parent.Padding.Left + _marginX);
            }

            var x = sibling.X + ItemWidth + _marginX;

            // An item whose right edge would pass the parent's inner right edge wraps back to the
            // row start.
            return ((x + ItemWidth) > (parent.X + parent.Width - parent.Padding.Right))
                ? Math.Floor(parent.X + parent.Padding.Left + _marginX)
                : Math.Floor(x);
        }

        private double GetItemY(RelativeLayout parent, View sibling, int index)
        {
            if (index == 0)
            {
                return 0;
            }

            var columns = Math.Floor(
                (parent.X + parent.Width - parent.Padding.Right) / (ItemWidth + _marginX)
            );

            // Row is index divided by columns, rounded down; with 3 columns, index 4 is in row 1
            // at 1 * (160 + 10) = 170.
            return Math.Floor(index / columns) * (ItemHeight + _marginY);
        }
    }
}
