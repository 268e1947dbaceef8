/*
 * Shows an image-valued card field and lets the user replace it with a camera photo, a gallery
 * file or a hand-drawn signature, or clear it with a delete button. Every input path ends in
 * SetValue. SetValue ignores the change when the control is not editable or the reference is
 * unchanged, and otherwise writes the bytes to the model through the container page's background
 * loader. SetValueFromModel reads the byte array back, displays it and adds or removes the model's
 * mandatory-field message. In read-only mode the three capture buttons are hidden. The tap
 * handlers and the model write read Card.ContainerPage, so Card has to be assigned before the user
 * interacts.
 */
using System;
using System.ComponentModel;
using System.IO;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using static CyroTix.Mobile.UI.Settings.UiResource;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using SignaturePad.Forms;
using Unity;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Signature
{
    /// <summary>
    /// Signature Control
    /// </summary>
    public partial class SignatureControl : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private readonly CardModelAdapter _model;

        private bool _isEditable;

        private readonly InputGroupButton _deleteButton;

        private static readonly string RequiredValueErrorMessage = LangHelper.T("8717#Dieses Feld ist obligatorisch");

        /// <summary>
        /// Gain control focus
        /// </summary>
        public event EventHandler<FocusEventArgs> Active;
        /// <summary>
        /// Editability State changed
        /// </summary>
        public event EventHandler<bool> EditablityStateChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public SignatureControl(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            // Read-only mode hides the capture buttons and is also handed to the delete button.
            var useRestAsProvider = isReadOnlyMode;

            // Resolved once from the Unity container and captured by the tap closures below.
            var cameraProvider = Bootstrapper.Container.Resolve<ICameraProvider>();
            var documentViewerProvider = Bootstrapper.Container.Resolve<IDocumentViewer>();

            Field = mobileField.Field;

            _model = model;

            // Must run before MainGrid, CameraButton, GalleryButton, SignatureButton and ImageView
            // are used.
            InitializeComponent();

            // The delete button goes in column 1, row 0 of MainGrid. It has to exist before
            // IsEditable is assigned, because that setter enables or disables it.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, useRestAsProvider)
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 40
            };
            MainGrid.Children.Add(_deleteButton, 1, 0);

            // Set before SetValueFromModel runs, so an empty required field gets its mandatory
            // message on first display.
            IsRequired = mobileField.IsMandatory;
            IsEditable = mobileField.IsEditable;

            var cameraTapGestureRecognizer = new TapGestureRecognizer();
            cameraTapGestureRecognizer.Tapped += async (sender, args) =>
            {
                await AnimationHelper.AnimatePress(sender);

                // Camera and storage permissions are both needed. If either is denied, the tap
                // ends without feedback.
                if (!await PermissionManager.CheckPermission(PermissionType.Camera))
                {
                    return;
                }

                if (!await PermissionManager.CheckPermission(PermissionType.Storage))
                {
                    return;
                }

                var fileInfo = await cameraProvider.TakePictureAsync();
                // A null result, such as a cancelled capture, leaves the current value untouched.
                if (fileInfo != null)
                {
                    SetValue(fileInfo.Content);
                }
            };
            CameraButton.GestureRecognizers.Add(cameraTapGestureRecognizer);

            var galleryTapGestureRecognizer = new TapGestureRecognizer();
            galleryTapGestureRecognizer.Tapped += async (sender, args) =>
            {
                await AnimationHelper.AnimatePress(sender);
                // iOS asks for photo-library access; every other platform asks for storage access.
                var permissionType = Device.RuntimePlatform == Device.iOS ? PermissionType.iOSPhotos : PermissionType.Storage;
                if (!await PermissionManager.CheckPermission(permissionType))
                {
                    return;
                }
                var fileInfo = await documentViewerProvider.TakeFileFromGallery();

                if (fileInfo != null)
                {
                    SetValue(fileInfo.Content);
                }
            };
            GalleryButton.GestureRecognizers.Add(galleryTapGestureRecognizer);

            var sigTapGestureRecognizer = new TapGestureRecognizer();
            sigTapGestureRecognizer.Tapped += async (sender, args) =>
            {
                await AnimationHelper.AnimatePress(sender);
                // Each tap builds a new SignaturePage titled with the field name and attaches a
                // fresh save handler to it.
                var page = new SignaturePage(Card.ContainerPage, Field.Name);
                page.View.OnSaveSignature += async (sign, eventArgs) =>
                                             {
                                                 if (sign == null)
                                                 {
                                                     return;
                                                 }

                                                 // Save signature of SignaturePad in MemoryStream
                                                 var signature = sign as SignaturePadView;
                                                 using (var memoryStream = new MemoryStream())
                                                 {
                                                     // Renders the pad as a PNG with black strokes. A
                                                     // null stream ends the save without changing the
                                                     // value.
                                                     var streamTaskResult = await signature.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black, false, true);
                                                     if (streamTaskResult == null)
                                                     {
                                                         return;
                                                     }

                                                     // Copying into a MemoryStream turns the rendered
                                                     // stream into the byte array that the model stores.
                                                     streamTaskResult.CopyTo(memoryStream);

                                                     byte[] byteArray = memoryStream.ToArray();
                                                     SetValue(byteArray);
                                                 }

                                             };

                NavigationHelper.ShowPage(Card.ContainerPage, page);
            };
            SignatureButton.GestureRecognizers.Add(sigTapGestureRecognizer);

            var imgGesture = new TapGestureRecognizer();
            imgGesture.Tapped += (sender, args) =>
            {
                // Opens the current image full-page. This handler ignores IsEditable, so viewing
                // still works in read-only mode.
                var page = new ImageViewPage(Card.ContainerPage, Field.Name, ImageViewSource);
                NavigationHelper.ShowPage(Card.ContainerPage, page);
            };
            ImageLayout.GestureRecognizers.Add(imgGesture);

            // XAML bindings resolve against this control's own properties.
            BindingContext = this;
            CameraButton.IsVisible = !useRestAsProvider;
            GalleryButton.IsVisible = !useRestAsProvider;
            SignatureButton.IsVisible = !useRestAsProvider;
            // Fills the initial display and the mandatory-message state from the model's current
            // value.
            SetValueFromModel(_model);
        }

        private void DeleteOnTapped(object sender, EventArgs eventArgs)
        {
            // Raises Active first so the card treats this field as focused. SetValue(null) then
            // clears it, which has no effect when the control is not editable or the model value
            // is already null.
            Active?.Invoke(this, new FocusEventArgs(this, true));
            SetValue(null);
        }


        private ImageSource ImageViewSource
        {
            get => ImageView.Source;
            set => ImageView.Source = value;
        }

        /// <summary>
        /// Set displayed image from model
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            //update displayed value
            var imgBuf = model.Value<byte[]>(Field);

            // Arrays of length 0 or 1 count as empty. For example, a one-byte array shows no image
            // and, when IsRequired is set, adds the mandatory message.
            if (imgBuf != null && imgBuf.Length > 1)
            {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);

                // The factory lambda lets ImageSource obtain a new stream over imgBuf whenever it
                // loads.
                ImageViewSource = ImageSource.FromStream(() => imgBuf.GetStream());
            }
            else
            {
                if (IsRequired)
                {
                    _model.AddMandatoryFieldNotFilledMessage(Field);
                }

                ImageViewSource = null;
            }
        }

        /// <summary>
        /// Card context
        /// </summary>
        public CardViewAdapter Card { get; set; }
        /// <summary>
        /// Is control value required
        /// </summary>
        public bool IsRequired { get; set; }
        /// <summary>
        /// Controls parent
        /// </summary>
        public View ParentControl { get; set; }

        /// <summary>
        /// If control is editable
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                // Every call re-applies the enabled state of all four buttons and raises
                // EditablityStateChanged, even when the value is unchanged.
                _isEditable = value;

                CameraButton.IsEnabled = _isEditable;
                GalleryButton.IsEnabled = _isEditable;
                SignatureButton.IsEnabled = _isEditable;
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += EditorOpenTapOnTapped;
                _deleteButton.IsButtonEnabled = _isEditable;

                EditablityStateChanged?.Invoke(this, _isEditable); //hack
            }
        }

        private void EditorOpenTapOnTapped(object sender, EventArgs eventArgs)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
        }

        /// <summary>
        /// Set control value
        /// </summary>
        private void SetValue(byte[] newValue, Action after = null)
        {
            //usually called only when value is changed by ui event because setting of model value invokes model changed event
            if (!IsEditable)
            {
                return; //no effect if is read only
            }

            try
            {
                // For arrays, == compares references. Two nulls are equal and return early, but a
                // new array with identical content still counts as a change and is written.
                if (_model.Value<byte[]>(Field) == newValue) //both nulls are equal == equal
                {
                    return;
                }

                // The write's modified flag is discarded; the caller's after action runs without
                // it.
                UpdateValueInModel(newValue, modified => after?.Invoke());
            }
            catch (Exception ex)
            {
                // A failure is logged, and an alert is shown only when the card's container page
                // can be reached.
                LogWrapper.LogException(ex, "Method: SetValue");
                var containerPage = Card?.ContainerPage;
                if (containerPage != null)
                {
                    AlertHelper.DisplayAlert(containerPage,
                                             DisplayMessage.AlertWarningTitle,
                                             DisplayMessage.CommonChangeValueFailed,
                                             null,
                                             DisplayMessage.AlertCancelText);
                }
            }
        }

        private void UpdateValueInModel(System.Collections.IEnumerable newValue, Action<bool> after = null)
        {
            // The model write runs through the page's background loader and passes the resulting
            // modified flag to after. If ContainerPage is null, nothing is written and after never
            // runs.
            Card.ContainerPage?.LoadInBackground(() => _model.SetValue(Field, newValue), "", modified => after?.Invoke(modified));
        }
        /// <summary>
        /// Set control focused
        /// </summary>
        public bool SetFocusedFieldValue()
        {
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Control viewed field
        /// </summary>
        public Field Field { get; }

        #region implement IFieldControl

        /// <summary>
        /// The explicit interface members forward to the ContentView's own layout and visibility
        /// properties.
        /// </summary>
        bool IFieldControl.IsVisible
        {
            get => this.IsVisible;
            set => this.IsVisible = value;
        }

        bool IFieldControl.IsEnabled
        {
            get => this.IsEnabled;
            set => this.IsEnabled = value;
        }

        double IFieldControl.WidthRequest
        {
            get => this.WidthRequest;
            set => this.WidthRequest = value;
        }
        double IFieldControl.HeightRequest
        {
            get => this.HeightRequest;
            set => this.HeightRequest = value;
        }
        #endregion

    }
}
