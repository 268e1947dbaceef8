/*
 * Shows a scrollable grid of symbol images fetched from the server and lets the user pick one. The
 * constructor gives the container page's background loader a fetch step, which fills Images
 * through GetImages, and a render step, RenderImages. RenderImages adds up to 100 tiles per call,
 * starting at LoadedItems, and the scroll handler raises LoadedItems and calls it again near the
 * bottom. Each tile is placed relative to the previous tile through GetItemX and GetItemY, which
 * start a new row at the right edge. Tapping a tile stores it in SelectedLayout, and the confirm
 * button raises OnSelectedImage with that tile's file name.
 */
using System;
using System.Collections.Generic;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Pages;
using Xamarin.Forms;
using System.Linq;
using CyroTix.MultiLang;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Shared.Controls.DrawingContext;

namespace CyroTix.Mobile.UI.Controls.Symbol
{
    public partial class SymbolsView : ContentView, IContentView
    {
        #region Event
        public event EventHandler OnSelectedImage;
        public event EventHandler OnCancelView;
        #endregion

        #region Const
        private const int IconSize = 24;
        #endregion

        #region Private
        /// <summary>
        /// Gap left of each tile and above the first row; the same value separates neighbouring
        /// tiles.
        /// </summary>
        private readonly double _marginX = 12;
        private readonly double _marginY = 12;
        private NavPage _containerPage;
        private double _itemWidth = 85;
        private double _itemHeight = 85;
        #endregion

        #region Public Props
        public RelativeLayout SelectedLayout { get; set; }
        /// <summary>
        /// Index in Images where the next RenderImages batch starts; it moves up in steps of 100.
        /// </summary>
        public int LoadedItems { get; set; }
        public List<MobileFileSurrogate> Images { get; set; }
        public NavPage ContainerPage
        {
            get => this._containerPage;
            set => this._containerPage = value;
        }
        public List<CustomButtonModel> StaticButtons => null;
        #endregion

        #region Public Methods
        /// <summary>
        /// Last tile container added by RenderImages, so the next batch keeps the layout chain
        /// going from it.
        /// </summary>
        private Layout _prevItem;
        private double ItemWidth => this._itemWidth;
        private double ItemHeight => this._itemHeight;

        public SymbolsView(NavPage containerPage)
        {
            LoadedItems = 0;
            InitializeComponent();
            ContainerPage = containerPage;
            var cancelOnClick = new TapGestureRecognizer();
            cancelOnClick.Tapped += CancelOnTapped;
            CancelSelect.GestureRecognizers.Add(cancelOnClick);
            var checkOnClick = new TapGestureRecognizer();
            checkOnClick.Tapped += CheckOnTapped;
            SelectImage.GestureRecognizers.Add(checkOnClick);
            SymbolsHeaderLabel.Text = LangHelper.T("4872#Bild-Auswahl");
            // Images must be filled before RenderImages reads it; the fetch action is passed ahead
            // of the render action for that reason.
            Action getImages = () => this.Images = GetImages().ToList();
            Action renderImages = () => RenderImages();
            ContainerPage.LoadInBackground(getImages,LangHelper.T("9438#Symbole laden"), renderImages);
        }
        #endregion        

        #region Private Methods
        private async void CheckOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);
            // SelectedLayout is the outer blue frame, its first child is the white inner tile, and
            // that tile's child 1 is the name label (child 0 is the icon). The file name is passed
            // as the event's sender, or null if nothing has been selected.
            var displayName = (SelectedLayout?.Children.FirstOrDefault() as RelativeLayout)?.Children[1] as Label;
            var text = displayName?.Text;
            this.OnSelectedImage?.Invoke(text, eventArgs);
        }
        
        private void CancelOnTapped(object sender, EventArgs eventArgs)
        {
            this.OnCancelView?.Invoke(sender, eventArgs);
        }
        
        private List<MobileFileSurrogate> GetImages()
        {
            var files = new List<MobileFileSurrogate>();
            // IconSize (24) is cast to the cache size enum and used both to list the names and to
            // build each image's cache URI.
            const ImageCacheSize imageSize = (ImageCacheSize) IconSize;
            var imageNames = Server.Network.Lib.Callable.CallableFactory.Call<Server.CoreApi.Lib.IImageApi>().AllImageNames(0, imageSize);
            // A null name list gives an empty result, and the grid then stays empty.
            if (imageNames != null)
            {
                foreach (var imageName in imageNames)
                {
                    files.Add(new MobileFileSurrogate
                    {
                        PackageId = 0, FileName = imageName
                    });
                }
            }
            var result = new List<MobileFileSurrogate>();
            foreach (var image in files)
            {
                // The cache key joins package and file name with '#', so package 0 and file
                // "arrow" give "0#arrow".
                var imageSource = ImageCache.Instance().Uri(imageSize, image.PackageId + "#" + image.FileName);
                result.Add(new MobileFileSurrogate
                {
                    Source = imageSource,
                    FileName = image.FileName,
                    PackageId = image.PackageId
                });
            }
            return result;
        }

        private void RenderImages()
        {
            var previousLayout = this._prevItem != null ? this._prevItem : null;
            // The batch ends 100 past LoadedItems or at the end of the list, whichever comes
            // first; on desktop it always takes everything. With 250 images the batches are 0–99
            // and 100–199, and the third stops at 250 instead of 300.
            var range = (this.LoadedItems + 100 > Images.Count || Device.Idiom == TargetIdiom.Desktop) ? Images.Count : LoadedItems + 100;
            for (var i = LoadedItems; i < range; i++)
            {
                var icon = new Image
                    {
                        Source = Images[i].Source, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand
                    };

                var displayName = new Label
                {
                    Text = Images[i].FileName,
                    FontSize = 16,
                    FontFamily = "Helvetica",
                    HeightRequest = 40,
                    TextColor = Color.Gray,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };

                var tapOnClick = new TapGestureRecognizer();
                tapOnClick.Tapped += TapOnTapped;
          
                var innerContainer = new RelativeLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                    GestureRecognizers = { tapOnClick }
                };
                // The 24×24 icon is centred horizontally (half width minus 12) and sits 10 units
                // from the top of the inner tile.
                innerContainer.Children.Add(icon, Constraint.RelativeToParent(parent => parent.Width / 2 - 12), Constraint.Constant(10), Constraint.Constant(24), Constraint.Constant(24));
                // The label is 95% of the tile width, centred, and 20% of the tile height (17 for
                // 85). With the inner tile 81 high (85 minus 2+2 padding), its Y is
                // 10+24+(81−24)/2−12 = 50.5.
                innerContainer.Children.Add(displayName, Constraint.RelativeToParent(parent => parent.Width / 2 - ItemWidth * 0.95 / 2),Constraint.RelativeToView(icon, (parent,sibling) => sibling.Y + sibling.Height + (parent.Height - sibling.Height) / 2 - 12), Constraint.RelativeToParent(parent => ItemWidth * 0.95), Constraint.RelativeToParent(parent => ItemHeight * 0.2));

                // The outer container's blue background shows through its 2-unit padding as a
                // border round the white inner tile.
                var container = new RelativeLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#3A9CCE"),
                    Padding = new Thickness(2, 2, 2, 2),
                };
                container.Children.Add(innerContainer, Constraint.RelativeToParent(parent => parent.Padding.Left), Constraint.RelativeToParent(parent => parent.Padding.Top), Constraint.RelativeToParent(parent => parent.Width - parent.Padding.Left - parent.Padding.Right),
                    Constraint.RelativeToParent(parent => parent.Height - parent.Padding.Top - parent.Padding.Bottom));
                
                // Every tile after the very first is positioned from the previous container. This
                // includes the first tile of a later batch, which chains from the stored
                // _prevItem.
                if (i > 0)
                {
                    // The loop index is copied so that each constraint closure keeps its own value
                    // instead of the loop's final one.
                    var i1 = i;
                    IconsLayout.Children.Add(container,
                        Constraint.RelativeToView(previousLayout, (parent, sibling) => GetItemX(parent, sibling, i1)),
                        Constraint.RelativeToView(previousLayout, (parent, sibling) => GetItemY(parent, sibling, i1)),
                        Constraint.RelativeToParent(parent => ItemWidth),
                        Constraint.RelativeToParent(parent => ItemHeight));
                }
                else
                {
                    IconsLayout.Children.Add(container,
                        Constraint.RelativeToParent(parent => GetItemX(parent, null, 0)),
                        Constraint.RelativeToParent(parent => GetItemY(parent, null, 0)),
                        Constraint.RelativeToParent(parent => ItemWidth),
                        Constraint.RelativeToParent(parent => ItemHeight));
                }
                previousLayout = container;
            }
            this._prevItem = previousLayout;
        }

        private void TapOnTapped(object sender, EventArgs eventArgs)
        {
            // The tap recognizer sits on the inner tile, so the sender is the inner tile and its
            // parent is the outer frame.
            var innerContainer = sender as RelativeLayout;
            var container = innerContainer?.Parent as RelativeLayout;
            // The old selection gets back its blue frame and white tile before the new one is
            // highlighted, so at most one tile is marked.
            if (this.SelectedLayout != null)
            {
                var layout = this.SelectedLayout.Children.FirstOrDefault() as RelativeLayout;
                this.SelectedLayout.BackgroundColor = Color.FromHex("#3A9CCE");
                if (layout != null)
                    layout.BackgroundColor = Color.White;
            }

            if (container != null)
            {
                container.BackgroundColor = Color.Silver;
                innerContainer.BackgroundColor = UiConst.ImagePressColor;
                this.SelectedLayout = container;
            }            
        }

        private double GetItemX(RelativeLayout parent, View sibling, int index)
        {
            if(index == 0)
                return Math.Floor(parent.X + parent.Padding.Left + _marginX);
            // The next slot is one tile width plus the gap to the right of the previous tile. With
            // a parent at X 0 and 300 wide without padding, the X values go 12, 109, 206, and the
            // fourth (303 + 85 > 300) wraps back to 12.
            var x = sibling.X + ItemWidth + _marginX;
            // check if new layout needs to be made
            if (x + ItemWidth > parent.X + parent.Width - parent.Padding.Right)
                x = Math.Floor(parent.X + parent.Padding.Left + _marginX);
            return Math.Floor(x);
        }
        
        private double GetItemY(RelativeLayout parent, View sibling, int index)
        {
            if(index == 0)
                return Math.Floor(parent.Y + _marginY);
            // The same wrap test as GetItemX decides the row. If it wraps, Y moves down by the
            // tile height plus the gap (12 → 109); if not, the tile stays on the previous tile's
            // row.
            var x = sibling.X + ItemWidth + _marginX;
            var predictY = sibling.Y + ItemHeight + _marginY;
            // check if new layout needs to be made
            if (x + ItemWidth > parent.X + parent.Width - parent.Padding.Right)
                return Math.Floor(predictY);
            return Math.Floor(sibling.Y);
        }

        private void ContentScroll_OnScrolled(object sender, ScrolledEventArgs scrolledEventArgs)
        {
            // Each image adds exactly one container to IconsLayout, so equal counts mean that
            // every image has been rendered.
            if (this.IconsLayout.Children.Count == Images.Count || Device.Idiom == TargetIdiom.Desktop)
                return;
            // Distance from the bottom of the visible area to the end of the content. Under 500
            // units, the next batch of 100 is appended.
            var pre = ContentScroll.ContentSize.Height - scrolledEventArgs.ScrollY - ContentScroll.Height;
            if (pre < 500)
            {
                // LoadedItems is raised before RenderImages runs, because RenderImages starts the
                // new batch from it.
                LoadedItems += 100;
                RenderImages();
            }
        }
        #endregion
    }

    /// <summary>
    /// Used twice in GetImages: first with only package and name from the server, then with the
    /// cache ImageSource added for rendering.
    /// </summary>
    public struct MobileFileSurrogate
    {
        public int PackageId { get; set; }
        public string FileName { get; set; }
        public ImageSource Source { get; set; }
    }
}
