/*
 * Shows a field's symbol as an image and lets the user pick a new one or clear it, writing the
 * choice into the card model. Tapping the search area opens a SymbolsPage modally. A picked symbol
 * name goes through SetValue, which skips unchanged values and hands the write to the container
 * page's background loader. The delete button writes null by the same path. SetValueFromModel
 * reads the model back, updates the mandatory-field message and loads the icon, while IsEditable
 * drives the tap handler and the delete button and announces each change through
 * EditablityStateChanged.
 */
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Symbols;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Toolkit.Enums;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Controls.Symbol
{
    public partial class SymbolControl : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private readonly CardModelAdapter _model;
        private static readonly string RequiredValueErrorMessage = LangHelper.T("8717#Dieses Feld ist obligatorisch");

        private readonly InputGroupButton _deleteButton;

        private ImageSource SymbolImageSource
        {
            set => SymbolImage.Source = value;
        }

        private bool _isEditible = true;
        // "this.IsEnabled" method not working on Android devices for design wise reason,
        // so "this.IsEditable" has been induced

        public event EventHandler<bool> EditablityStateChanged;

        public SymbolControl()
        {
            InitializeComponent();
        }

        private readonly TapGestureRecognizer _browseTapGestureRecognizer = new TapGestureRecognizer();

        public SymbolControl(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _model = model;
            Field = mobileField.Field;
            InitializeComponent();

            IsRequired = mobileField.IsMandatory;

            // In read-only mode the tappable search area is hidden, so the symbol page cannot be
            // opened.
            SearchValue.IsVisible = !isReadOnlyMode;

            SearchValue.GestureRecognizers.Add(_browseTapGestureRecognizer);

            // The delete button sits in column 2 of the first row of ControlGrid, beside the parts
            // declared in XAML.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, isReadOnlyMode);
            Grid.SetColumn(_deleteButton, 2);
            Grid.SetRow(_deleteButton, 0);
            ControlGrid.Children.Add(_deleteButton);

            // IsEditable is set only after _deleteButton exists, since its setter writes the
            // button's enabled state and attaches the browse tap handler.
            IsEditable = mobileField.IsEditable;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            SetValueFromModel(_model);
        }

        public event EventHandler<FocusEventArgs> Active;

        private void DeleteOnTapped(object sender, EventArgs eventArgs)
        {
            SetValue(null);
        }

        /// <summary>
        /// Wired only while the control is editable, and it also returns when the view is disabled.
        /// Active is raised before the page opens, so listeners learn this field has focus.
        /// </summary>
        private async void BrowseOnTapped(object sender, EventArgs eventArgs)
        {
            if (!IsEnabled)
            {
                return;
            }

            await AnimationHelper.AnimatePress(sender);

            Active?.Invoke(this, new FocusEventArgs(this, true));

            var symbolsPage = new SymbolsPage(Card.ContainerPage, Field.Name);

            // ReSharper disable once PossibleNullReferenceException
            // it's workaround, page is set, but auto generated code from visual studio doesn't know it
            symbolsPage.View.OnSelectedImage += async (o, args) =>
             {
                 // A null selection leaves the page open; otherwise the value is handed to
                 // SetValue and the modal page closes right after SetValue returns.
                 if (o != null)
                 {
                     SetValue(o.ToString());
                     await Navigation.PopModalAsync();
                 }
             };

            // ReSharper disable once PossibleNullReferenceException
            // it's workaround, page is set, but auto generated code from visual studio doesn't know it
            symbolsPage.View.OnCancelView += async (o, args) =>
             {
                 await Navigation.PopModalAsync();
             };

            NavigationHelper.ShowPage(Card.ContainerPage, symbolsPage);
        }

        /// <summary>
        /// Returns true only when the model already holds newValue; a started update, a
        /// non-editable control and a failure all return false. after runs only when the background
        /// write completes.
        /// </summary>
        private bool SetValue(string newValue, Action after = null)
        {
            if (!IsEditable)
            {
                return false;
            }

            try
            {
                var actalValue = _model.Value<string>(Field);
                // Plain string equality, so null equals null and clearing an already empty field
                // writes nothing.
                if (actalValue == newValue)
                {
                    return true;
                }

                UpdateValueInModel(newValue, modified =>
                 {
                     after?.Invoke();
                 });

            }
            catch (Exception ex)
            {
                // Any exception while reading or starting the write is logged and, when a
                // container page exists, shown as a warning alert.
                LogWrapper.LogException(ex, "Method: SetValue");
                var containerPage = Card.ContainerPage;
                if (containerPage != null)
                {
                    AlertHelper.DisplayAlert(containerPage, UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.CommonChangeValueFailed, null, UiResource.DisplayMessage.AlertCancelText);
                }
            }

            return false;
        }

        private void UpdateValueInModel(string newValue, Action<bool> after = null)
        {
            // Without a container page nothing is written and after is never called.
            Card.ContainerPage?.LoadInBackground(() =>
               _model.SetValue(Field, newValue),
               "",
               (ret) =>
               {
                   after?.Invoke(ret);
               });
        }

        /// <summary>
        /// A null or empty value counts as not filled for a required field. The icon is looked up
        /// by the stored value at ImageSize(32), and the image is cleared when the cache returns
        /// null.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            var value = model.Value<string>(Field);
            if (IsRequired && string.IsNullOrEmpty(value))
            {
                model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                model.RemoveMandatoryFieldNotFilledMessage(Field);
            }

            var imgSymbol = ImageCache.Instance().Icon(ImageCacheSizeUtil.ImageSize(32), value);
            SymbolImageSource = imgSymbol?.Source;
        }

        public CardViewAdapter Card { get; set; }

        public bool IsRequired { get; set; }

        public bool IsEditable
        {
            get => _isEditible;
            set
            {
                _isEditible = value;
                UpdateBrowseTouchability();
                _deleteButton.IsButtonEnabled = _isEditible;
                EditablityStateChanged?.Invoke(this, _isEditible);
            }
        }

        private void UpdateBrowseTouchability()
        {
            // Detaching first keeps the handler attached at most once however often IsEditable is
            // set; a non-editable control ends with none.
            _browseTapGestureRecognizer.Tapped -= BrowseOnTapped;
            if (_isEditible)
            {
                _browseTapGestureRecognizer.Tapped += BrowseOnTapped;
            }
        }
        public bool SetFocusedFieldValue()
        {
            return false; // no ack key support
        }

        public View ParentControl { get; set; }
        public Field Field { get; }

        #region Interface

        /// <summary>
        /// The explicit IFieldControl members forward to the view's own properties.
        /// </summary>
        bool IFieldControl.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }

        bool IFieldControl.IsEnabled
        {
            get => IsEnabled;
            set => IsEnabled = value;
        }

        double IFieldControl.WidthRequest
        {
            get => WidthRequest;
            set => WidthRequest = value;
        }

        double IFieldControl.HeightRequest
        {
            get => HeightRequest;
            set => HeightRequest = value;
        }

        #endregion

    }
}
