/*
 * Shows a card field's phone number in an entry with a delete button and a call button, and keeps
 * it in sync with the shared card model. The model value is loaded once in the constructor through
 * SetValueFromModel, which also updates the mandatory-field message. User edits go back to the
 * model when the entry loses focus: the text is trimmed, then OnCompleted and UpdateValueInModel
 * write Value in the background through the card's container page. Editability combines the
 * runtime IsEditable flag with the read-only mode fixed at construction. Card must be assigned
 * before the call button is tapped or an edit is committed, because both dereference it.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Service;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Controls.Phone
{
    public partial class PhoneNumberControl : ContentView, IEditabilityChangedEventDispatcher, IFieldControl
    {
        /// <summary>
        /// Card model that is read in the constructor and written by DeleteOnTapped, OnCompleted
        /// and SetFocusedFieldValue.
        /// </summary>
        private readonly CardModelAdapter _model;

        /// <summary>
        /// Fixed at construction; in the IsEditable setter it forces the read-only text colour and
        /// keeps the entry uneditable whatever IsEditable says.
        /// </summary>
        private readonly bool _isReadOnlyMode;
        private bool _isEditable;
        private readonly InputGroupButton _deleteButton;


        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;

        public PhoneNumberControl(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _model = model;
            Field = mobileField.Field;
            _isReadOnlyMode = isReadOnlyMode;

            // Must run before EntryField, ControlGrid and CallButton are used, because those
            // elements come from the XAML.
            InitializeComponent();

            EntryField.FontFamily = UiConst.FieldsFontFamily;

            _deleteButton = new InputGroupButton("×", DeleteOnTapped, isReadOnlyMode);

            IsRequired = mobileField.IsMandatory;

            // Lets bindings declared on the entry resolve against this control's properties until
            // the Text binding is removed on first focus.
            EntryField.BindingContext = this;
            EntryField.TextColor = isReadOnlyMode ? UiConst.FieldReadOnlyModeTextColor : UiConst.FieldTextColor;
            EntryField.FontSize = UiConst.FieldTextFontSize;

            // Places the delete button in column 2, row 0 of the XAML grid.
            ControlGrid.Children.Add(_deleteButton, 2, 0);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += CallOnTapped;
            CallButton.GestureRecognizers?.Add(tapGestureRecognizer);

            // Must follow the creation of _deleteButton because the setter enables or disables it,
            // and it raises EditablityStateChanged already during construction.
            IsEditable = mobileField.IsEditable;

            base.BackgroundColor = Color.Transparent;

            // Runs last so that IsRequired is already set when the mandatory-field check is made.
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Clears the text and commits, so the model receives null because Value maps empty text to
        /// null.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            SetValueText(null);
            UpdateValueInModel();
        }

        /// <summary>
        /// Required plus null or "" adds the mandatory message; any other value removes it.
        /// Whitespace such as "  " counts as filled here, although Value would return null for it.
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

            // The value is already a string; a null value reaches SetValueText, which shows it as
            // an empty string.
            SetValueText(value as string);
        }

        private void SetValueText(string value)
        {
            EntryField.Text = value ?? string.Empty;
        }

        public View ParentControl { get; set; }

        public CardViewAdapter Card { get; set; }
        public bool IsRequired { get; set; }

        /// <summary>
        /// Read-only mode gives the read-only colour and an uneditable entry. Otherwise IsEditable
        /// false gives FieldReadonlyTextColor. The delete button's enabled state follows
        /// _isEditable alone.
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                if(_isReadOnlyMode)
                {
                    EntryField.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    EntryField.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }
                EntryField.IsEditable = _isEditable && !_isReadOnlyMode;
                _deleteButton.IsButtonEnabled = _isEditable;
                // Raised on every assignment, even when the value has not changed.
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        /// <summary>
        /// After the press animation and the Active event, blank or whitespace text produces a
        /// localized alert on the card's page. Any other text is passed unchanged, untrimmed, to
        /// the global IPhoneDialer service.
        /// </summary>
        private async void CallOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);

            Active?.Invoke(this, new FocusEventArgs(this, true));

            var phoneNumber = EntryField.Text;
            if (string.IsNullOrEmpty(phoneNumber) || string.IsNullOrWhiteSpace(phoneNumber))
            {
                await Card.ContainerPage.DisplayAlert(
                    LangHelper.T("4802#Warnung"), LangHelper.T("9886#Die Telefonnummer ist leer"), "OK"
                );
                return;
            }

            DependencyService.Get<IPhoneDialer>(DependencyFetchTarget.GlobalInstance).PromptToDial(phoneNumber);
        }

        /// <summary>
        /// Edits are written back only while the field is editable; otherwise the trimmed text
        /// stays in the entry without reaching the model.
        /// </summary>
        private void OnCompleted()
        {
            if (!IsEditable)
            {
                return;
            }

            UpdateValueInModel();
        }

        private void UpdateValueInModel()
        {
            // The lambda reads Value when the background job runs, not when it is queued. If
            // ContainerPage is null, nothing is written.
            Card.ContainerPage?.LoadInBackground(() => { _model.SetValue(Field, Value); });
        }

        private void EntryField_OnUnfocused(object sender, FocusEventArgs e)
        {
            // Trimmed before committing, so " 123 " is stored as "123".
            EntryField.Text = EntryField.Text.Trim();
            OnCompleted();
        }

        private void EntryField_OnFocused(object sender, FocusEventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            // From the first focus on, Text no longer follows any binding; afterwards only user
            // input and SetValueText change it.
            EntryField.RemoveBinding(Entry.TextProperty);
        }

        /// <summary>
        /// Writes the model synchronously and only while the entry has focus, returning whether it
        /// wrote. Unlike OnCompleted, it does not check IsEditable.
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
        /// These explicit interface members forward to the ContentView properties of the same
        /// names.
        /// </summary>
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

        public Field Field { get; }
        /// <summary>
        /// Toggles only the entry, not the delete or call buttons; the backing field starts true.
        /// </summary>
        public bool IsEnabled 
        { 
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                this.EntryField.IsEnabled = value;
            }
        }
        private bool _isEnabled = true;

        /// <summary>
        /// Blank or whitespace-only text returns null; any other text is returned as is, so
        /// untrimmed text can reach the model before unfocus trims it.
        /// </summary>
        public object Value
        {
            get
            {
                if (!string.IsNullOrEmpty(EntryField.Text) && !string.IsNullOrWhiteSpace(EntryField.Text))
                {
                    return EntryField.Text;
                }

                return null;
            }
        }
    }
}
