/*
 * Builds a collapsible overview of the compact main menu. Each menu section becomes a tappable
 * header card, and tapping a header expands that section's strip of table tiles below it while
 * collapsing the other cards. The sections are fetched from the process API at construction and
 * filtered by the tables flagged for mobile. Their item layouts are built up front but kept
 * detached in a dictionary until ShowGroup inserts one as the second child of its card. Choosing a
 * tile fills a shared area under the strip with a search bar and that tile's actions, which open
 * search, detail, rule or selection pages through ContainerPage.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Group;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Pages.Selection;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Compact;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Shared.Controls.DrawingContext;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Pages.Overview
{
    public partial class CompactOverviewView : ContentView, IContentView
    {
        /// <summary>
        /// Detached items layout for each section, keyed by the card's position in Groups;
        /// ShowGroup attaches these layouts and removes them again.
        /// </summary>
        private readonly Dictionary<int, StackLayout> _groups = new Dictionary<int, StackLayout>();

        /// <summary>
        /// Header for each section, under the same key as _groups; IsActive marks the expanded
        /// card, which UpdateGroupHeaders uses to tell a repeated tap from a switch.
        /// </summary>
        private Dictionary<int, GroupHeaderView> GroupsHeader { get; } =
            new Dictionary<int, GroupHeaderView>();

        /// <summary>
        /// Holds only sections that have exactly one tile, mapping that section's tile list to its
        /// tile so HeaderTap_Tapped can reset it on every header tap.
        /// </summary>
        private Dictionary<List<CompactTabGroupViewModel>, TabGroup> HeaderGroupPairs { get; set; } =
            new Dictionary<List<CompactTabGroupViewModel>, TabGroup>();

        public CompactOverviewView(NavPage page)
        {
            InitializeComponent();

            // Must be set before FillPage runs, because the opening rules receive this page and
            // every navigation handler built during filling captures it.
            ContainerPage = page;

            // FillPage is async void and not awaited, but every await in it is on an already
            // completed task, so the whole build runs before the constructor returns.
            FillPage();
        }

        private async void FillPage()
        {
            // The opening and opened rule hooks bracket the build: rules see the page before any
            // card exists and again after the first card is expanded.
            MobileRules.CompactOverviewOpening(ContainerPage);

            var compactTabs = new List<CompactTabViewModel>();

            CompactMainMenu compactmenu =
                CallableFactory.Call<CyroTix.Process.Lib.Server.IProcessApi>()
                    .GetCompactOverviewMenu(false);

            // Sections without any table group are dropped here, so no empty header card is
            // created.
            var sections = compactmenu.GetMenuSections().Where(sec => sec.GetTableGroups().Any()).ToList();

            foreach (CompactMenuSection section in sections)
            {
                var compactTab = new CompactTabViewModel(section.Id, section.Label, false, section.Description,
                    section.Icon)
                {
                    Groups = new List<CompactTabGroupViewModel>()
                };

                foreach (CompactMenuTableGroup tableGroup in section.GetTableGroups())
                {
                    // Each tile carries its table number twice: as DefDbNo, used for filtering and
                    // navigation, and as a "tblNo" argument pair.
                    var group = new CompactTabGroupViewModel(tableGroup.Label, tableGroup.Icon,
                        tableGroup.GetActions(), new[] { new KeyValuePair<string, object>("tblNo", tableGroup.TblNo) }) {DefDbNo = tableGroup.TblNo};
                    compactTab.Groups.Add(group);
                }

                compactTabs.Add(compactTab);
            }

            DefDbWorld def = DefDbWorld.CreateDefDbWorld();
            // The mobile filter applies only if at least one table is flagged ShowOnMobile; when
            // none is flagged, every tile is kept.
            bool anyTableVisibleOnMobile = def.Tables.Any(t => t.Value.ShowOnMobile);
            foreach(CompactTabViewModel item in compactTabs)
            {
                if (anyTableVisibleOnMobile)
                {
                    // Tiles with DefDbNo 0 are not tied to a table and always survive. For
                    // example, a section with tiles for tables 0, 5 and 7, where only 7 is
                    // flagged, keeps tiles 0 and 7. A section left with no tiles gets no card.
                    item.Groups = (from x in item.Groups where x.DefDbNo == 0 || def.Tables[x.DefDbNo].ShowOnMobile select x).ToList();
                    if (item.Groups.Count == 0)
                        continue;
                }

                // CreateGroup reads Groups.Children.Count as the new key, so each card must be
                // added before the next call for keys to match positions.
                var cards = await CreateGroup(item);
                Groups.Children.Add(cards);
            }

            // Expands the first card without toggling headers, since CreateGroup already marked
            // header 0 active; if every section was skipped, the bounds check in ShowGroup makes
            // this do nothing.
            ShowGroup(0, true);

            MobileRules.CompactOverviewOpened(ContainerPage);
        }

        public NavPage ContainerPage { get; set; }

        /// <summary>
        /// Returns null, so this view contributes no static buttons.
        /// </summary>
        public List<CustomButtonModel> StaticButtons => null;

        /// <summary>
        /// Returns only the card with its header. The section's tiles are built now but parked in
        /// _groups, so the card starts collapsed.
        /// </summary>
        private async Task<View> CreateGroup(CompactTabViewModel ribbonTab)
        {
            // The key is the card's future position in Groups. It is reused as the header's
            // CommandParameter and as the key in GroupsHeader and _groups.
            int index = Groups.Children.Count;

            var groupContainer = new StackLayout {Spacing = 0, BackgroundColor = Color.FromRgb(238,238,238)};

            var groupHeaderView = new GroupHeaderView
            {
                GroupTitle = ribbonTab.Label,
                GroupDescription = ribbonTab.Description,
                GroupIconSource = ImageCache.Instance().Uri(ribbonTab.IconUri),
                HeightRequest = 100,
                CommandParameter = index,
                IsActive = index == 0
            };

            // HeaderTap_Tapped reads the sender's CommandParameter to know which card to toggle.
            groupHeaderView.TapOnGroup += HeaderTap_Tapped;

            GroupsHeader.Add(index, groupHeaderView);

            groupContainer.Children.Add(groupHeaderView);

            StackLayout sl = GetItemsRelativeLayout(ribbonTab.Groups);

            this._groups[index] = sl;

            // Task.FromResult is already complete, so the await resumes synchronously and the
            // caller adds this card before the next one is built.
            return await Task.FromResult(groupContainer);
        }

        /// <summary>
        /// The page is passed as a factory, so it is only created when NavigationHelper shows it.
        /// </summary>
        private void OnCardClick(string cardName, int tableNo)
        {
            NavigationHelper.ShowPage(ContainerPage, () => new CardSearchPage(ContainerPage, cardName, tableNo));
        }

        /// <summary>
        /// Collapses every card and then expands the card at index, unless its header was already
        /// active. With firstLoad the header states are left untouched.
        /// </summary>
        public void ShowGroup(int index, bool firstLoad = false)
        {
            var showGroup = true;

            if (!firstLoad)
                UpdateGroupHeaders(index, out showGroup);

            if (_groups.Count <= index || index < 0)
                return;

            // A card holds its header at position 0 and, when expanded, its items layout at
            // position 1, so removing position 1 collapses it.
            foreach (StackLayout item in Groups.Children) //Entferne alle Gruppen-Items
            {
                if (item.Children.Count > 1)
                    item.Children.RemoveAt(1);
            }

            // A repeated tap on the active header ends here, with all cards collapsed.
            if (!showGroup)
                return;

            StackLayout stackLayout = (StackLayout) Groups.Children[index];
            if (stackLayout.Children.Count == 1)
                stackLayout.Children.Add(_groups[index]);
        }

        /// <summary>
        /// When key is already the active header, it is switched off and showGroup is false;
        /// otherwise the active flag moves to key. Example: with header 0 active, key 2 turns 0 off
        /// and 2 on and gives true; key 2 again leaves all headers off and gives false.
        /// </summary>
        private void UpdateGroupHeaders(int key, out bool showGroup)
        {
            bool isSameKey = GroupsHeader.Any(x => x.Value.IsActive) && GroupsHeader.FirstOrDefault(x => x.Value.IsActive).Key == key;

            if (GroupsHeader.Any(x => x.Value.IsActive))
                GroupsHeader.FirstOrDefault(x => x.Value.IsActive).Value.IsActive = false;

            if (!isSameKey)
                GroupsHeader.FirstOrDefault(x => x.Key == key).Value.IsActive = true;
            else
            {
                showGroup = false;
                return;
            }

            showGroup = true;
        }

        private void HeaderTap_Tapped(object sender, System.EventArgs e)
        {
            // Before toggling, each single-tile section's tile is unchecked and its tap handler is
            // run again with that tile's view model.
            foreach (var pair in HeaderGroupPairs)
            {
                pair.Value.IsChecked = false;
                pair.Value.TapGestureRecognizer_OnTapped(pair.Key[0], e);
            }

            GroupHeaderView groupTap = (GroupHeaderView)sender;
            ShowGroup(groupTap.CommandParameter);
        }

        /// <summary>
        /// Builds a section's items layout: a horizontal scroll strip of tiles above an expandable
        /// area that all tiles of the section share for their search bar and actions.
        /// </summary>
        private StackLayout GetItemsRelativeLayout(List<CompactTabGroupViewModel> groups)
        {
            var ribbonSlider = new StackLayout {Spacing = 0, Orientation = StackOrientation.Vertical};

            var scroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var content = new StackLayout() {HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Orientation = StackOrientation.Horizontal, HeightRequest = 66, Spacing = 18, Padding = new Thickness(18, 18, 0, 18)};
            scroll.Content = content;

            StackLayout expandableArea = new StackLayout {Spacing = 2};

            ribbonSlider.Children.Add(scroll);
            ribbonSlider.Children.Add(expandableArea);

            // groupName and tableNo are copied per iteration, so each handler closes over its own
            // tile's values.
            foreach (CompactTabGroupViewModel tabGroupVm in groups)
            {
                string groupName = tabGroupVm.Name;
                int tableNo = tabGroupVm.DefDbNo;
                var tg = new TabGroup(tabGroupVm);
                // Only a section with a single tile is registered in HeaderGroupPairs, keyed by
                // this section's list.
                if (groups.Count == 1)
                    HeaderGroupPairs.Add(groups, tg);

                tg.StateChanged +=
                    (tabGroup, isChecked) =>
                    {
                        // Unchecks every other tile in the strip, so at most one tile per section
                        // stays checked. The cast relies on the strip holding only TabGroups.
                        foreach (Element item in tg.Parent.LogicalChildren)
                        {
                            if (item.Id != tg.Id)
                                ((TabGroup)item).IsChecked = false;
                        }

                        // When the current tile is unchecked, isChecked is false and the shared
                        // area is only cleared.
                        SelectObject(tabGroup, groupName, tableNo, expandableArea, isChecked);
                    };

                content.Children.Add(tg);
            }

            return ribbonSlider;
        }

        /// <summary>
        /// Rebuilds the shared area for one tile: it clears the area and, for a checked tile, adds
        /// a search bar and one row per action of the tile.
        /// </summary>
        private void SelectObject(CompactTabGroupViewModel tabGroup, string groupName, int tableNo,
            StackLayout expandableArea, bool isChecked = true)
        {
            expandableArea.Children.Clear();

            if (!isChecked)
                return;

            // Uses the view definition's table name when one exists, otherwise the tile's label;
            // the result serves as the placeholder and as the title of every search page opened
            // from here.
            var tableNameText = DefViewWorld.CreateDefViewWorld().Tables(tableNo)?.Name;
            string tableName = tableNameText != null ? (string)tableNameText : groupName;

            var sb = new Search.SearchBar {SearchPlaceholder = tableName.ToString()};

            // Any typed text at once opens a search page with that text. The bar is then cleared
            // without raising TextChanged, so clearing it opens no second page.
            sb.TextChanged += (sender, textChangedEventArgs) =>
            {
                var cardSearchPage = new CardSearchPage(ContainerPage, tableName, tabGroup.DefDbNo, textChangedEventArgs.NewTextValue);
                NavigationHelper.ShowPage(ContainerPage, cardSearchPage);
                sb.SetTextWithoutEvent("");
            };

            sb.AddButtonTapped += async (sender, e) =>
            {
                await AnimationHelper.AnimatePress(sender);

                NavigationHelper.PreloadAndToCardDetails(ContainerPage, tabGroup.DefDbNo);
            };

            sb.QrCodeTapped += async (sender, e) =>
            {
                await AnimationHelper.AnimatePress(sender);
                // Without camera permission the scan page is never opened.
                var permissionState = await PermissionManager.CheckPermission(PermissionType.Camera);
                if (!permissionState)
                    return;

                var qrCodeScanPage = new QrCodeScanPage();

                qrCodeScanPage.OnScanResult += result =>
                {
                    string id = result;
                    // An empty scan result does nothing.
                    if (string.IsNullOrEmpty(id))
                        return;
                    // Searches this table for the scanned text in the background, passing 100 as
                    // the default for the CardSearchResultsCount setting, then routes by the
                    // number of hits.
                    ContainerPage.LoadInBackground(
                        () => SearchHelper.CardSearch(tabGroup.DefDbNo, default, default, id, ApplicationSettings.GetIntValueByKey("CardSearchResultsCount", 100)),
                        LangHelper.T("8728#Lade Suchseite..."), searchResult =>
                        {
                            // Zero hits or several hits are listed on a search page prefilled with
                            // the scanned text.
                            if (searchResult.RecordCount != 1)
                            {
                                CardSearchPage page = new CardSearchPage(ContainerPage, tableName, tabGroup.DefDbNo,
                                    id, default, default, searchResult);
                                NavigationHelper.ShowPage(ContainerPage, page);
                                sb.SetTextWithoutEvent("");
                                return;
                            }

                            // A single hit whose first cell parses as a Guid opens that card's
                            // details directly. If it does not parse, the single hit is shown on a
                            // search page instead.
                            if (Guid.TryParse(searchResult.GetValue(0, 0).ToString(), out var guid))
                            {
                                NavigationHelper.PreloadAndToCardDetails(ContainerPage, tabGroup.DefDbNo, guid, true);
                                return;
                            }

                            CardSearchPage cardPage = new CardSearchPage(ContainerPage, tableName, tabGroup.DefDbNo, id, default, default, searchResult);
                            NavigationHelper.ShowPage(ContainerPage, cardPage);
                            sb.SetTextWithoutEvent("");
                        });
                };

                await Navigation.PushModalAsync(qrCodeScanPage, false);
            };

            var taskmenues = new StackLayout {Spacing = 0};
            expandableArea.Children.Add(sb);
            expandableArea.Children.Add(taskmenues);

            var firstCell = true;
            // Actions are ordered by Type, so rows of the same kind stay together.
            IEnumerable<CompactMenuActionBase> actionRules = tabGroup.ActionRules.OrderBy(r => r.Type);

            foreach (CompactMenuActionBase action in actionRules)
            {
                var imgAction = new Image
                {
                    Source = ImageCache.Instance().Uri(size: ImageCacheSize.Small, fileNameWithoutExtension: action.Icon, defaultImage: "defaultcatalog"), 
                    HeightRequest = 16,
                    WidthRequest = 16, 
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(18, 0, 0, 0)
                };

                var catalog = new Label
                {
                    Text = action.Label,
                    FontSize = 16,
                    TextColor = Color.FromRgb(141, 141, 141),
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center
                };

                var catalogContainer = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = {imgAction, catalog},
                    BackgroundColor = Color.White,
                    HeightRequest = 35
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                if (action.Type == CompactMenuActionType.Rule)
                {
                    CompactMenuRuleAction ruleAction = (CompactMenuRuleAction) action;
                    string actionRule = ruleAction.ActionRule;
                    KeyValuePair<string, object>[] actionArguments = ruleAction.ActionArgs;
                    tapGestureRecognizer.Tapped += async (s, e) =>
                    {
                        await AnimationHelper.LayoutPress(imgAction, "#FFFFFF");

                        // A rule action without a rule name opens the card search for the tile's
                        // table instead of running a rule.
                        if (string.IsNullOrEmpty(actionRule))
                            OnCardClick(groupName, tableNo);
                        else
                            MobileRules.Action(ContainerPage, actionRule, actionArguments);
                    };
                }

                // firstCell is only cleared in this branch, so the top margin of 1 goes to the
                // first Selection row only, never to a Rule row.
                if (action.Type == CompactMenuActionType.Selection)
                {
                    CompactMenuSelection ruleSelection = (CompactMenuSelection) action;
                    //Die aller ersten Kachel
                    if (firstCell)
                    {
                        firstCell = false;
                        catalogContainer.Margin = new Thickness(0, 1, 0, 0);
                    }

                    tapGestureRecognizer.Tapped += async (s, e) =>
                    {
                        await AnimationHelper.LayoutPress(imgAction, "#FFFFFF");
                        NavigationHelper.ShowPage(ContainerPage, () => new SelectionPage(ContainerPage, ruleSelection.SelectionID, ruleSelection.Label));
                    };
                }

                // Rows of any other type still get a recognizer but no Tapped handler, so tapping
                // them does nothing.
                catalogContainer.GestureRecognizers.Add(tapGestureRecognizer);

                taskmenues.Children.Add(catalogContainer);
            }
        }

    }
}
