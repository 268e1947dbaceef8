/*
 * Shows a modal panel for one document action (change version, checkout, publish, category, or any
 * other action such as check-in) and collects the values it needs. Setting Action chooses which
 * input stacks are visible. The check button validates the version entry for ChangeVersion, raises
 * CheckClicked so the caller can read Comment, Path, NewValue, DeleteSource and DocumentCategory,
 * and then pops the modal. The close button pops the modal without raising the event. On UWP a
 * copy-to-clipboard button is added next to the path entry, and the browse button fills Path from
 * a picked folder or file.
 */
using CyroTix.Mobile.Helper.Managers;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.Media;
using CyroTix.Mobile.UI.Settings;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CyroTix.MultiLang;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Pages;
using Unity;

namespace CyroTix.Mobile.UI.Controls.Document
{
    public partial class DocumentActionsView : ContentView, IContentView
    {
        public event EventHandler CheckClicked;
        private DocumentAction _action;
        /// <summary>
        /// The pattern must match the whole text, using only characters from its class. As the
        /// escaped string stands, that class holds digits, '.', '-' and a backslash. For example,
        /// "1.2-3" matches, while "v1" and the empty string do not.
        /// </summary>
        private const string VersionRegex = "^[0-9\\\\.-]+$";
        /// <summary>
        /// Created only on UWP by CreateCopyButton; stays null on other platforms.
        /// </summary>
        private Image CopyImage;

        private readonly IDocumentViewer _documentViewerProvider;

        public Guid DocumentGuId { get; set; }
        public string DocumentName { get; internal set; }
        public string DocumentCategory { get; internal set; }
        public bool DeleteSource { get; set; }

        public string Comment
        {
            get
            {
                return CommentEditor.Text;
            }
        }

        public string Path
        {
            get
            {
                return PathEntry.Text;
            }
            set
            {
                PathEntry.Text = value;
            }
        }

        public string NewValue
        {
            get
            {
                return NewValueEntry.Text;
            }
        }

        /// <summary>
        /// Setting this replaces the whole layout state. Each branch sets all six stacks, so
        /// switching actions leaves no stack from the previous action visible.
        /// </summary>
        public DocumentAction Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
                // Reset on every assignment, whatever the action.
                NewValueEntry.BackgroundColor = UiConst.VersionNumberNewValueFieldBackgroundColor;

                if (_action == DocumentAction.ChangeVersion)
                {
                    OldValueStack.IsVisible = true;
                    NewValueStack.IsVisible = true;
                    CommentStack.IsVisible = true;
                    PathStack.IsVisible = false;
                    SourceDelete.IsVisible = false;
                    CategoryStack.IsVisible = false;
                }

                else if (_action == DocumentAction.Checkout || _action == DocumentAction.Publish)
                {
                    OldValueStack.IsVisible = false;
                    NewValueStack.IsVisible = false;
                    CategoryStack.IsVisible = false;
                    SourceDelete.IsVisible = false;
                    PathStack.IsVisible = true;
                    CommentStack.IsVisible = true;
                }

                else if (_action == DocumentAction.Category)
                {
                    CategoryStack.IsVisible = true;
                    PathStack.IsVisible = true;
                    OldValueStack.IsVisible = false;
                    NewValueStack.IsVisible = false;
                    SourceDelete.IsVisible = false;
                    CommentStack.IsVisible = false;
                }

                else
                {
                    OldValueStack.IsVisible = false;
                    NewValueStack.IsVisible = false;
                    CategoryStack.IsVisible = false;
                    SourceDelete.IsVisible = true;
                    PathStack.IsVisible = true;
                    CommentStack.IsVisible = true;
                }
            }
        }

        public NavPage ContainerPage { get; set; }

        /// <summary>
        /// This view contributes no static buttons.
        /// </summary>
        public System.Collections.Generic.List<CustomButtonModel> StaticButtons => null;

        public DocumentActionsView(NavPage containerPage)
        {
            // Resolved from the Unity container before anything else runs, because
            // BrowseButton_OnClicked needs it for folder and file picking.
            _documentViewerProvider = Dependency.Bootstrapper.Container.Resolve<IDocumentViewer>();

            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }

            ContainerPage = containerPage;

            SourceDeleteCheckboxLabel.Text = LangHelper.T("839#Quelldatei nach dem Einchecken löschen");

            var checkTap = new TapGestureRecognizer();
            checkTap.Tapped += CheckTapOnTapped;
            CheckImage.GestureRecognizers.Add(checkTap);

            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += CloseTapOnTapped;
            CloseImage.GestureRecognizers.Add(closeTap);

            // The first category is preselected when the list is non-empty. With no categories,
            // nothing is selected.
            var categories = DmsManager.GetCategories().ToList();
            foreach (var category in categories)
            {
                CategoryPicker.Items.Add(category);
            }
            if (categories.Count > 0)
            {
                CategoryPicker.SelectedIndex = 0;
            }

            // Windows (UWP) hides the arrow and gets the copy-to-clipboard button.
            if (Device.RuntimePlatform == Device.UWP)
            {
                Arrow.IsVisible = false;
            }
            if (Device.RuntimePlatform == Device.UWP)
            {
                CreateCopyButton();
            }
        }

        /// <summary>
        /// Builds a 20x20 layout in which a transparent BoxView and the copy icon both stretch to
        /// fill the parent. The icon is InputTransparent, so taps pass through to the BoxView,
        /// which carries the gesture. The layout goes into column 1, row 0 of PathGrid.
        /// </summary>
        private void CreateCopyButton()
        {
            this.CopyImage = new Image()
                {Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.CopyToClipboardIcon.png"), InputTransparent = true};
            //https://github.com/xamarin/Xamarin.Forms/issues/1781#issuecomment-240895668
            BoxView BoxView = new BoxView { BackgroundColor = Color.Transparent };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += CopyButton_Clicked;
            BoxView.GestureRecognizers.Add(tapGestureRecognizer);

            RelativeLayout relativeLayout = new RelativeLayout()
                {VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, WidthRequest = 20, HeightRequest = 20};
            relativeLayout.Children.Add(BoxView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );
            relativeLayout.Children.Add(CopyImage,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );
            PathGrid.Children.Add(relativeLayout,1,0);
        }

        /// <summary>
        /// The sender is the BoxView from CreateCopyButton, which is animated before the current
        /// PathEntry text is copied.
        /// </summary>
        private void CopyButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                AnimationHelper.AnimateBoxViewClick(sender as BoxView);
                DependencyService.Get<Interface.Service.IClipboardService>().CopyToClipboard(PathEntry.Text);
            }
            catch (Exception)
            {
            }
        }


        private async void CloseTapOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);
            await this.Navigation.PopModalAsync();
        }

        /// <summary>
        /// For ChangeVersion, an empty or non-matching new value shows the validation label, marks
        /// the border, and keeps the modal open. No event is raised. Every other action skips
        /// validation entirely.
        /// </summary>
        private async void CheckTapOnTapped(object sender, EventArgs eventArgs)
        {
            if (Action == DocumentAction.ChangeVersion && !Regex.IsMatch(NewValueEntry.Text ?? "", VersionRegex))
            {
                ValidationLabel.IsVisible = true;
                NewValueEntry.BorderColor = UiConst.InvalidFieldBorderColor;
            }

            else
            {
                await AnimationHelper.AnimatePress(sender);
                // Subscribers are invoked before the modal is popped, so they can still read the
                // view's properties.
                this.CheckClicked?.Invoke(this, eventArgs);
                await this.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Does nothing unless the platform is UWP or iOS, or the action is Checkin. Checkout and
        /// Publish ask for a folder; when the picker returns null, Path keeps its previous value.
        /// </summary>
        private async void BrowseButton_OnClicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.UWP || Device.RuntimePlatform == Device.iOS || _action == DocumentAction.Checkin)
            {
                await AnimationHelper.AnimatePress(sender);

                // Checkout and Publish need a target folder. All other actions pick a source file
                // instead, and its path arrives asynchronously through FileSelectedEventHandeler.
                if (_action == DocumentAction.Checkout || _action == DocumentAction.Publish)
                {
                    var result = await this._documentViewerProvider.GetPickedFolderPath();

                    if (result == null)
                        return;

                    Path = result;
                }

                else
                {
                    await this._documentViewerProvider.TakeFileFromFiles(FileSelectedEventHandeler);
                }
            }
        }

        /// <summary>
        /// Callback from TakeFileFromFiles. A null FilePath leaves Path unchanged.
        /// </summary>
        private void FileSelectedEventHandeler(FileInformation file)
        {
            if (file.FilePath != null)
            {
                Path = file.FilePath;
            }
        }

        /// <summary>
        /// Runs whenever the new-value entry loses focus, whatever the action. This is the only
        /// place that hides the validation label and restores the valid border color after a failed
        /// check. CheckTapOnTapped only ever shows the label.
        /// </summary>
        private void NewValueEntry_OnUnfocused(object sender, FocusEventArgs e)
        {
            System.Text.RegularExpressions.Regex _regex = new Regex(VersionRegex);
            bool _isValidVersion = _regex.IsMatch(NewValueEntry.Text ?? "");

            if (_isValidVersion == false)
            {
                ValidationLabel.IsVisible = true;
                NewValueEntry.BorderColor = UiConst.InvalidFieldBorderColor;
            }

            else
            {
                ValidationLabel.IsVisible = false;
                NewValueEntry.BorderColor = UiConst.ValidFieldBorderColor;
            }
        }

        private void Checkbox_OnChecked(object sender, CheckedChangedEventArgs e)
        {
            // DeleteSource mirrors the checkbox state, so callers read it after CheckClicked.
            DeleteSource = DeleteSourceCheckbox.IsChecked;
        }

        private void CategoryPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the picker item's text, not its index, as the chosen category.
            DocumentCategory = CategoryPicker.Items[CategoryPicker.SelectedIndex];
        }
    }
}
