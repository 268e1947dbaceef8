using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;

namespace CyroTix.Mobile.UI.Controls.Url
{
    public partial class UrlControl : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private readonly CardModelAdapter _model;

        public event EventHandler<FocusEventArgs> Active;

        public Field Field { get; }

        private bool _isEditable;

        private readonly bool _isReadOnlyMode;

        public event EventHandler<bool> EditablityStateChanged;

        /// <summary>
        /// Setting this also assigns IsEditable, which raises EditablityStateChanged. It then
        /// overwrites the text colour that IsEditable chose, using the read-only-mode colour or the
        /// normal colour, so a disabled control is not shown in the read-only text colour.
        /// </summary>
        public new bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                IsEditable = value;
                EntryField.IsEnabled = value;
                EntryField.TextColor = _isReadOnlyMode ? UiConst.FieldReadOnlyModeTextColor : UiConst.FieldTextColor;
            }
        }

        private readonly InputGroupButton _deleteButton;
        private bool _isEnabled = true;

        public UrlControl(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;
            _model = model;
            // Field is assigned before InitializeComponent, and EntryField is bound to this
            // control, so its bindings resolve against these properties.
            Field = mobileField.Field;
            InitializeComponent();

            EntryField.FontFamily = UiConst.FieldsFontFamily;
            IsRequired = mobileField.IsMandatory;
            EntryField.BindingContext = this;

            EntryField.FontSize = UiConst.FieldTextFontSize;

            // The clear button goes in column 2 of row 0 of ControlGrid. It must exist before
            // IsEditable is assigned, because that setter writes IsButtonEnabled.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);
            ControlGrid.Children.Add(_deleteButton, 2, 0);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += NavOnTapped;
            NavigateToUrlButton.GestureRecognizers?.Add(tapGestureRecognizer);
            IsEditable = mobileField.IsEditable;
            BackgroundColor = Color.Transparent;
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Unlike the focus handler, this does not raise Active. Empty text makes Value null, so
        /// the model value is cleared.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            SetValueText(null);
            UpdateValueInModel();
        }

        /// <summary>
        /// The value is read as string, and only null or "" counts as missing, so whitespace-only
        /// text satisfies a required field here.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            string fieldValue = model.Value<string>(Field);
            if (IsRequired && string.IsNullOrEmpty(fieldValue))
            {
                _model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);
            }

            SetValueText(fieldValue);
        }

        private void SetValueText(string value)
        {
            EntryField.Text = value ?? string.Empty;
        }

        public View ParentControl { get; set; }

        public CardViewAdapter Card { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// Text colour and entry editability depend on read-only mode. The clear button's enabled
        /// state follows _isEditable alone. The event fires on every assignment.
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;

            set
            {
                _isEditable = value;
                if (_isReadOnlyMode)
                {
                    EntryField.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    EntryField.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }

                EntryField.IsEditable = _isEditable && !_isReadOnlyMode;
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        private async void NavOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);
            
            // IsNullOrWhiteSpace already covers the empty case. The alert runs after the press
            // animation has finished.
            if (string.IsNullOrEmpty(EntryField.Text) || string.IsNullOrWhiteSpace(EntryField.Text))
            {
                await Card.ContainerPage.DisplayAlert(LangHelper.T("4802#Warnung"),
                    LangHelper.T("9453#Navigation mit leerer URL unmöglich."), "OK");
                return;
            }

            var navigationUrl = string.Empty;
            if (EntryField.Text.StartsWith("http://") || EntryField.Text.StartsWith("https://"))
            {
                navigationUrl = EntryField.Text;
            }
            else
            {
                navigationUrl += "http://" + EntryField.Text;
            }

            // A string that does not parse as an absolute URI is silently ignored, with no alert.
            if (!Uri.TryCreate(navigationUrl, UriKind.Absolute, out var navigationUri))
            {
                return;
            }

            Device.OpenUri(navigationUri);
        }

        private void OnCompleted()
        {
            if (!IsEditable)
            {
                return;
            }
            UpdateValueInModel();
        }


        /// <summary>
        /// As in the text field control, Value is read when the background job runs. If
        /// ContainerPage is null, nothing is written.
        /// </summary>
        private void UpdateValueInModel(Action after = null)
        {
            Card.ContainerPage?.LoadInBackground(
                () => { _model.SetValue(Field, Value); }
            );
        }

        /// <summary>
        /// The text is trimmed before committing, so the model and the entry both hold the trimmed
        /// URL.
        /// </summary>
        private void EntryField_OnUnfocused(object sender, FocusEventArgs e)
        {
            EntryField.Text = EntryField.Text.Trim();
            OnCompleted();
        }

        private void EntryField_OnFocused(object sender, FocusEventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
        }

        /// <summary>
        /// This writes synchronously while the entry has focus and returns true, so a caller can
        /// flush a URL the unfocus handler has not committed yet.
        /// </summary>
        public bool SetFocusedFieldValue()
        {
            if (EntryField.IsFocused)
            {
                _model.SetValue(Field, Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Blank or whitespace-only text is reported as null.
        /// </summary>
        public object Value => !string.IsNullOrEmpty(EntryField.Text) && !string.IsNullOrWhiteSpace(EntryField.Text) ? EntryField.Text : null;

        bool IFieldControl.IsVisible
        {
            get => base.IsVisible;
            set => base.IsVisible = value;
        }

        double IFieldControl.WidthRequest
        {
            get => base.WidthRequest;
            set => base.WidthRequest = value;
        }

        double IFieldControl.HeightRequest
        {
            get => base.HeightRequest;
            set => base.HeightRequest = value;
        }
    }
}
