/*
 * Shows one attached document as a Xamarin.Forms view: a cropped file name, action icons and an
 * expandable version history list with a long-press context menu. Each icon tap plays a press
 * animation and then raises a public event, so the owning page does the real work; view, download
 * and checkout first require storage permission. The history handlers share PrevSelectedRow to
 * move the row highlight, and the long-press handler enables or disables context menu entries
 * before showing the menu. The menu and a transparent overlay are added to the RelativeHistory
 * layout by the ContextMenu setter and are always toggled together by AnimateContextMenuHide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Helper.Managers;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Interface.Helper;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls.Menu;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Mobile.Helper.Permission;

namespace CyroTix.Mobile.UI.Controls.Document
{
    public partial class DocumentView : ContentView, IContentView
    {
        /// <summary>
        /// Resolved from the container in the constructor and used by CropDocumentName to measure
        /// the rendered width of the file name.
        /// </summary>
        private readonly ITextMeter _textMeter;
        private readonly StateTableKey _readerKey;

        /// <summary>
        /// Held as a plain ContentView so AnimateContextMenuHide can flip its visibility; the
        /// ContextMenu property casts it back.
        /// </summary>
        private ContentView _contextMenu;

        /// <summary>
        /// Transparent box that covers the whole history layout beneath the menu, so a tap anywhere
        /// outside the menu toggles both back off.
        /// </summary>
        private BoxView _menuOverlay;

        /// <summary>
        /// Navigation host for OpenDocumentTapOnTapped, also passed on to the opened card page.
        /// </summary>
        public NavPage ContainerPage { get; set; }

        public List<CustomButtonModel> StaticButtons { get { return null; } }

        /// <summary>
        /// Taken from the model's reader document; used to read the version control state and to
        /// load the object category on open.
        /// </summary>
        public StateTableKey DocumentKey { get; set; }

        public string DocumentName { get; set; }

        /// <summary>
        /// Read once in the constructor to choose the checkout and revert icons;
        /// RevertDocumentTapOnTapped checks it on every tap.
        /// </summary>
        public VersionControlState DocumentState { get; set; }

        /// <summary>
        /// The action events carry no data; subscribers read DocumentKey, DocumentName or
        /// DocumentState from the sender.
        /// </summary>
        public EventHandler DeAttachClicked;

        public EventHandler ViewClicked;

        public EventHandler DownloadClicked;

        public EventHandler CheckoutClicked;

        public EventHandler RevertClicked;

        public EventHandler ChangeVersionClicked;

        /// <summary>
        /// Raised only for enabled context menu items, with the original tap arguments so the
        /// subscriber can tell which item was chosen.
        /// </summary>
        public EventHandler<ItemTappedEventArgs> ContextMenuItemClicked;

        public ListView ListView
        {
            get
            {
                return DocumentHistoryList;
            }
        }

        public ContextMenu ContextMenu
        {
            get => _contextMenu as ContextMenu;

            set
            {
                // The field is stored before the type check, so assigning anything other than a
                // ContextMenu keeps the value but adds nothing to the layout.
                _contextMenu = value;
                var menu = _contextMenu as ContextMenu;
                if (menu == null)
                {
                    return;
                }

                // Width is computed before the layout constraints below read
                // ListView.WidthRequest.
                menu.CalculateListViewWidth();
                menu.RowHeight = 30;

                _menuOverlay = new BoxView
                {
                    IsVisible = false,
                    BackgroundColor = Color.Transparent,
                    Color = Color.Transparent,
                    Opacity = 0.1
                };

                // Tapping the overlay toggles both the menu and the overlay, which closes an open
                // menu.
                _menuOverlay.GestureRecognizers.Add(
                    new TapGestureRecognizer { Command = new Command(AnimateContextMenuHide) }
                );

                // Added before the menu so it sits below it in z-order and spans the full width
                // and height of the parent.
                RelativeHistory.Children.Add(
                    _menuOverlay,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height)
                    );

                // Centers the menu in the parent: with parent X 0, width 400 and a menu width of
                // 200, x = 0 + (400 - 200) / 2 = 100; height is the list height plus 2.
                RelativeHistory.Children.Add(
                    _contextMenu,
                    Constraint.RelativeToParent(parent =>
                    {
                        // Recomputed on each layout pass so the centering uses the current item
                        // widths.
                        menu.CalculateListViewWidth();

                        return parent.X + ((parent.Width - menu.ListView.WidthRequest) / 2);
                    }),
                    Constraint.RelativeToParent(parent =>
                    {
                        return parent.Y + ((parent.Height - menu.ListView.HeightRequest) / 2);
                    }),
                    Constraint.RelativeToParent(parent => menu.ListView.WidthRequest),
                    Constraint.RelativeToParent(parent => menu.ListView.HeightRequest + 2)
                    );
            }
        }

        /// <summary>
        /// Shared by the selection and long-press handlers so the previously highlighted row can be
        /// reset before a new one is highlighted.
        /// </summary>
        public DocumentHistoryViewModel PrevSelectedRow { get; set; }

        public DocumentView(DocumentViewModel model, StateTableKey readerKey)
        {
            // Must run first, because every named element used below is created by the XAML load.
            InitializeComponent();

            _textMeter = Bootstrapper.Container.Resolve<ITextMeter>();

            _readerKey = readerKey;

            DocumentKey = model.ReaderDocument.Key;

            DocumentName = model.OriginalFileName;

            BindingContext = model;

            // The last recorded state decides whether the document counts as checked out; only
            // CheckedOut gets the unlock and enabled revert images.
            DocumentState = DmsManager.GetLastVersionControlState(DocumentKey);

            CheckoutDocument.Source = DocumentState == VersionControlState.CheckedOut ?
                UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Unlock.png") : UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Lock.png");

            RevertDocument.Source = DocumentState == VersionControlState.CheckedOut ?
                UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.RevertDocument.png") : UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.RevertDocument_Disabled.png");

            // Column headers come from localized terms so the history grid follows the app
            // language.
            VersionHeader.Text = LangHelper.T("389#Version");
            ActionHeader.Text = LangHelper.T("871#Acción");
            UserHeader.Text = LangHelper.T("1626#Usuario");
            DateHeader.Text = LangHelper.T("342#Fecha");
            TimeHeader.Text = LangHelper.T("343#Hora");
            CommentsHeader.Text = LangHelper.T("2896#Comentario");

            // add gesture recognizers for icons
            var fileNameTapGesture = new TapGestureRecognizer();
            fileNameTapGesture.Tapped += FileNameTapOnTapped;
            DocName.GestureRecognizers.Add(fileNameTapGesture);

            var historyTapGesture = new TapGestureRecognizer();
            historyTapGesture.Tapped += HistoryTapOnTapped;
            HistoryIcon.GestureRecognizers.Add(historyTapGesture);

            var openDocumentTapGesture = new TapGestureRecognizer();
            openDocumentTapGesture.Tapped += OpenDocumentTapOnTapped;
            OpenDocument.GestureRecognizers.Add(openDocumentTapGesture);

            var deAttachDocumentTapGesture = new TapGestureRecognizer();
            deAttachDocumentTapGesture.Tapped += DeAttachDocumentTapOnTapped;
            DeAttachDocument.GestureRecognizers.Add(deAttachDocumentTapGesture);

            var viewDocumentTapGesture = new TapGestureRecognizer();
            viewDocumentTapGesture.Tapped += ViewDocumentTapOnTapped;
            DocumentImage.GestureRecognizers.Add(viewDocumentTapGesture);

            var downloadDocumentTapGesture = new TapGestureRecognizer();
            downloadDocumentTapGesture.Tapped += DownloadDocumentTapOnTapped;
            DownloadDocument.GestureRecognizers.Add(downloadDocumentTapGesture);

            var checkoutDocumentTapGesture = new TapGestureRecognizer();
            checkoutDocumentTapGesture.Tapped += CheckoutDocumentTapOnTapped;
            CheckoutDocument.GestureRecognizers.Add(checkoutDocumentTapGesture);

            var revertDocumentTapGesture = new TapGestureRecognizer();
            revertDocumentTapGesture.Tapped += RevertDocumentTapOnTapped;
            RevertDocument.GestureRecognizers.Add(revertDocumentTapGesture);

            var changeVersionDocumentTapGesture = new TapGestureRecognizer();
            changeVersionDocumentTapGesture.Tapped += ChangeVersionDocumentTapOnTapped;
            ChangeVersionDocument.GestureRecognizers.Add(changeVersionDocumentTapGesture);

            // add list view events
            DocumentHistoryList.LongPressed += DocumentHistoryList_OnLongClicked;

            DocumentHistoryList.ItemSelected += DocumentHistoryListOnItemSelected;

            // add columns and rows to Grid
            FooterMenuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            FooterMenuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            FooterMenuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            FooterMenuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Places the footer icons by column index after the four equal star-width columns are
            // added.
            Grid.SetColumn(CheckoutDocument, 2);
            Grid.SetColumn(RevertDocument, 3);
            Grid.SetColumn(DeAttachDocument, 4);
            Grid.SetColumn(ChangeVersionDocument, 5);

            // Runs last because the ContextMenu setter adds children to RelativeHistory, which
            // must already exist.
            AddContextMenu();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips allocations where the size is not yet known, since cropping needs the parent
            // grid's real width.
            if (width + height > 0)
            {
                CropDocumentName();
            }
        }

        /// <summary>
        /// The event is raised only after the press animation completes and storage permission is
        /// granted; a denied check leaves the tap with no effect.
        /// </summary>
        private async void ViewDocumentTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            if (await PermissionManager.CheckPermission(PermissionType.Storage))
            {
                ViewClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unlike view, download and checkout, detaching does not ask for storage permission.
        /// </summary>
        private async void DeAttachDocumentTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            DeAttachClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Restores the old row to the default background and highlights the new one; a cleared
        /// selection still resets the old row but leaves PrevSelectedRow pointing at it.
        /// </summary>
        private void DocumentHistoryListOnItemSelected(object sender, SelectedItemChangedEventArgs selectedItemChangedEventArgs)
        {
            if (PrevSelectedRow != null)
            {
                PrevSelectedRow.ItemBackgroundColor = Color.FromHex("#ECECEC");
            }

            var newItem = selectedItemChangedEventArgs.SelectedItem as DocumentHistoryViewModel;

            if (newItem == null)
            {
                return;
            }

            PrevSelectedRow = newItem;

            newItem.ItemBackgroundColor = Color.FromHex("#99C9EF");
        }

        /// <summary>
        /// The sender is expected to be the pressed row's view model; any other sender only resets
        /// the previous highlight and returns.
        /// </summary>
        private void DocumentHistoryList_OnLongClicked(object sender, EventArgs e)
        {
            // return the background color of the prev selected row back to white
            if (PrevSelectedRow != null)
            {
                PrevSelectedRow.ItemBackgroundColor = Color.White;
            }

            var viewModel = sender as DocumentHistoryViewModel;

            if (viewModel == null)
            {
                return;
            }

            // set selected row's background color to blue
            PrevSelectedRow = viewModel;

            viewModel.ItemBackgroundColor = Color.FromHex("#99C9EF");

            // if the action of the selected row is Published or CheckedIn, then the second item 
            // should be enabled, else it should be disabled
            if (viewModel.Action.StartsWith(SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.Dms.Published", LHLangs.English).DefaultValue) ||
                viewModel.Action.StartsWith(SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.Dms.CheckedIn", LHLangs.English).DefaultValue))
            {
                ContextMenu.Items[1].IsEnable = true;
                ContextMenu.Items[1].TextColor = Color.Black;
            }
            else
            {
                ContextMenu.Items[1].IsEnable = false;
                ContextMenu.Items[1].TextColor = Color.Gray;
            }

            // if the selected row is not the first row of the history,
            // the third item should be disabled, else it should be enabled
            if (sender != DocumentHistoryList.ItemsSource.OfType<DocumentHistoryViewModel>().ElementAt(0))
            {
                ContextMenu.Items[2].IsEnable = false;
                ContextMenu.Items[2].TextColor = Color.Gray;
            }
            else
            {
                ContextMenu.Items[2].IsEnable = true;
                ContextMenu.Items[2].TextColor = Color.Black;
            }

            // only show the context menu when it's hidden
            if (!_contextMenu.IsVisible)
            {
                // AnimateContextMenuHide toggles visibility, so calling it while the menu is
                // hidden shows the menu and its overlay.
                AnimateContextMenuHide();
            }
        }

        /// <summary>
        /// The order matters: the long-press handler addresses the reset entry by index 1 and the
        /// publish entry by index 2.
        /// </summary>
        private List<ContextMenuItem> GetContextMenuItems()
        {
            return new List<ContextMenuItem>
                {
                    new ContextMenuItem{Title = UiResource.OpenItem },
                    new ContextMenuItem{Title = UiResource.ResetItem},
                    new ContextMenuItem{Title = UiResource.PublishItem}
                };
        }

        /// <summary>
        /// Builds the menu only once; assigning through the property runs the setter that wires the
        /// overlay and layout constraints.
        /// </summary>
        private void AddContextMenu()
        {
            List<ContextMenuItem> contextMenuItems = GetContextMenuItems();

            // init context menu
            if (ContextMenu == null)
            {
                ContextMenu =
                    new ContextMenu(null)
                    {
                        IsVisible = false,
                        BackgroundColor = Color.FromHex("#757575"),
                        Padding = new Thickness(2, 2, 2, 2),
                        SeparatorColor = Color.Black,
                        Background = Color.White,
                        SelectedItemBackground = Color.White,
                        FocusedItemBackground = Color.FromHex("#99C9EF"),
                        SelectedItemTextColor = Color.Black,
                        RowHeight = 20,
                        IconHeight = 0,
                        TextColor = Color.Black,
                        FontSize = 14,
                        FontFamily = "Helvetica",
                        Items = contextMenuItems
                    };

                // Removing before adding keeps a single subscription even if this code runs again
                // for the same menu.
                ContextMenu.MenuItemTapped -= ContextMenuListView_ItemTapped;
                ContextMenu.MenuItemTapped += ContextMenuListView_ItemTapped;
            }
        }

        /// <summary>
        /// A tap on a disabled entry only keeps its text gray and leaves the menu open; an enabled
        /// entry is forwarded to subscribers and then the menu is toggled closed.
        /// </summary>
        private void ContextMenuListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var type = e.Item as ContextMenuItem;

            if (type != null && type.IsEnable == false)
            {
                type.TextColor = Color.Gray;
            }
            else
            {
                ContextMenuItemClicked?.Invoke(this, e);

                AnimateContextMenuHide();
            }
        }

        /// <summary>
        /// The limit is 85 percent of the parent grid width minus the history icon column, the
        /// name's left margin and 20; for example, a width of 200 gives a limit of 170, and
        /// characters are removed from the end until the measured text fits, then "..." is
        /// appended.
        /// </summary>
        private void CropDocumentName()
        {
            try
            {
                var viewWidth = ((Grid)DocName.Parent).Width - HistoryIconColumn.Width.Value - DocName.Margin.Left - 20;
                var croppedFileName = DocumentName;
                var isCropped = false;
                // If even the empty string measures wider than the limit, Remove throws on the
                // empty name, the catch logs it and DocName keeps its previous text.
                var measure = _textMeter.MeasureTextSize(croppedFileName, DocName.FontSize, DocName.FontFamily);

               while (measure.Width > viewWidth * 0.85)
                {
                    croppedFileName = croppedFileName.Remove(croppedFileName.Length - 1, 1);

                    measure = _textMeter.MeasureTextSize(croppedFileName, 10, DocName.FontFamily);

                    isCropped = true;
                }

                if (isCropped)
                {
                    croppedFileName += "...";
                }

                DocName.Text = croppedFileName;
            }
            catch (Exception exc)
            {
                LogWrapper.LogException(exc, "Method: CropDocumentName");
            }
        }

        /// <summary>
        /// Hands NavigationHelper a factory that loads the object category by the document's table
        /// number and unique id and builds the card page from it.
        /// </summary>
        private async void OpenDocumentTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            NavigationHelper.ShowPage(ContainerPage, () =>
            {
                var objCatModel = ObjCatModel.LoadWithUniqueIdAndCreateStack(DocumentKey.DefDbTableNo, DocumentKey.UniqueId) as ObjCatModel;

                return new CardObjCatPage(ContainerPage, objCatModel, false);
            });
        }

        /// <summary>
        /// Tapping the file name only collapses an open history list and restores the collapsed
        /// icon; it never expands it.
        /// </summary>
        private void FileNameTapOnTapped(object sender, EventArgs eventArgs)
        {
            if (DocumentHistoryList.IsVisible)
            {
                DocumentHistoryList.IsVisible = false;
                HistoryIcon.Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.HistoryIcon1.png");
            }
        }

        /// <summary>
        /// Toggles the history list and switches the icon between its expanded and collapsed
        /// images.
        /// </summary>
        private async void HistoryTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            if (!DocumentHistoryList.IsVisible)
            {
                DocumentHistoryList.IsVisible = true;
                HistoryIcon.Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.HistoryIcon2.png");
            }
            else
            {
                DocumentHistoryList.IsVisible = false;
                HistoryIcon.Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.HistoryIcon1.png");
            }
        }

        /// <summary>
        /// Same pattern as viewing: animation first, then the storage permission check gates the
        /// event.
        /// </summary>
        private async void DownloadDocumentTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            if (await PermissionManager.CheckPermission(PermissionType.Storage))
            {
                DownloadClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        private async void CheckoutDocumentTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            if (await PermissionManager.CheckPermission(PermissionType.Storage))
            {
                CheckoutClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The state check comes before the animation, so taps on a document that is not checked
        /// out neither animate nor raise RevertClicked.
        /// </summary>
        private async void RevertDocumentTapOnTapped(object sender, EventArgs eventArgs)
        {
            // only check out documents can be reverted
            if (DocumentState == VersionControlState.CheckedOut)
            {
                await AnimationHelper.AnimatePress(sender);

                RevertClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Forwards the gesture's own event arguments instead of EventArgs.Empty as the other icons
        /// do.
        /// </summary>
        private async void ChangeVersionDocumentTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            ChangeVersionClicked?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Despite its name this toggles rather than hides, and it is used both to open the menu on
        /// long press and to close it; the menu and overlay must already exist and always change
        /// together.
        /// </summary>
        private void AnimateContextMenuHide()
        {
            _contextMenu.IsVisible = !_contextMenu.IsVisible;

            _menuOverlay.IsVisible = !_menuOverlay.IsVisible;
        }
    }
}
