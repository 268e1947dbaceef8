/*
 * Edits one email field of a card. The value comes from a CardModelAdapter into an Entry and is
 * written back in the background when the entry loses focus or the delete button clears it.
 * Tapping the send button opens a mailto link for the current text. Editability combines the
 * field's own flag with the card-wide read-only mode and controls the text colour, the entry, the
 * delete button and EditablityStateChanged. Card must be set before a save or a send, because both
 * use Card.ContainerPage.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Controls.Email
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailControl : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;
        private readonly CardModelAdapter _model;
        private readonly bool _isReadOnlyMode;
        private bool _isEnabled = true;
        private bool _isEditable;
        private readonly InputGroup.InputGroupButton _deleteButton;
        /// <summary>
        /// Setting this goes through IsEditable first, so EditablityStateChanged fires while this
        /// getter still returns the previous value.
        /// </summary>
        public new bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                IsEditable = value;
                _isEnabled = value;
                EntryField.IsEnabled = value;
            }
        }

        /// <summary>
        /// InitializeComponent must run before EntryField and ControlGrid are touched. The delete
        /// button must exist before IsEditable is assigned, because that setter updates it. The
        /// value is loaded last.
        /// </summary>
        public EmailControl(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _model = model;
            Field = mobileField.Field;
            _isReadOnlyMode = isReadOnlyMode;
            InitializeComponent();
            _deleteButton = new InputGroup.InputGroupButton("×", DeleteOnTapped, isReadOnlyMode);
            IsRequired = mobileField.IsMandatory;
            EntryField.BindingContext = this;
            EntryField.TextColor = isReadOnlyMode ? UiConst.FieldReadonlyTextColor : UiConst.FieldTextColor;
            EntryField.FontSize = UiConst.FieldTextFontSize;
            ControlGrid.Children.Add(_deleteButton, 2, 0);

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += SendEmailOnTapped;
            SendEmailButton.GestureRecognizers?.Add(tapGesture);
            IsEditable = mobileField.IsEditable;
            SetValueFromModel(_model);
        }
        
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            // Clearing the entry stores null, because Value treats empty text as no value.
            SetValueText(string.Empty);
            UpdateValueInModel();
        }

        public void SetValueFromModel(CardModelAdapter model)
        {
            var value = model.Value<string>(Field);
            // Whitespace-only text counts as missing, so a required field holding "  " still gets
            // the not-filled message.
            if (IsRequired && (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value)))
            {
                _model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);
            }

            SetValueText(value);
        }

        private void SetValueText(string value)
        {
            EntryField.Text = value ?? string.Empty;
        }

        public View ParentControl { get; set; }
        public CardViewAdapter Card { get; set; }
        public bool IsRequired { get; set; }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                // Read-only mode wins: the text colour stays fixed and the entry stays
                // non-editable whatever value is assigned, while the delete button still follows
                // the assigned value.
                if (_isReadOnlyMode)
                {
                    EntryField.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    EntryField.TextColor =
                        IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }

                EntryField.IsEditable = _isEditable && !_isReadOnlyMode;
                _deleteButton.IsButtonEnabled = _isEditable;
                // Raised on every assignment, even one that repeats the current value.
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        private async void SendEmailOnTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);
            Active?.Invoke(this, new FocusEventArgs(this, true));
            var email = EntryField.Text;
            if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email))
            {
                await Card.ContainerPage.DisplayAlert(LangHelper.T("4802#Warnung"), LangHelper.T("9452#Email-Adresse ist leer"), "OK");
                return;
            }

            var emailUri = "mailto:" + email;
            try
            {
                Device.OpenUri(new Uri(emailUri));
            }
            catch (UriFormatException)
            {
                await Card.ContainerPage.DisplayAlert(LangHelper.T("4802#Warnung"), LangHelper.T("9490#Falsch definierter Email-Adresse"), "OK");
            }
        }

        private void OnCompleted()
        {
            if (!IsEditable) return;
            UpdateValueInModel();
        }

        private void UpdateValueInModel()
        {
            // The model write runs through the page's background loader and reads Value when it
            // runs, not when it is queued. With no container page, nothing is stored.
            Card.ContainerPage?.LoadInBackground(() => { _model.SetValue(Field, Value); });
        }

        private void EntryField_OnUnfocused(object sender, FocusEventArgs e)
        {
            EntryField.Text = EntryField.Text.Trim();
            OnCompleted();
        }

        private void EntryField_OnFocused(object sender, FocusEventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            // Detaches any binding on the entry's Text, so later text comes only from typing and
            // SetValueText.
            EntryField.RemoveBinding(Entry.TextProperty);
        }

        /// <summary>
        /// Writes synchronously, and only while the entry has focus, so a caller can flush an edit
        /// that the unfocus handler has not saved yet. The result tells whether anything was
        /// written.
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

        public Field Field { get; }

        /// <summary>
        /// Returns null for empty or whitespace-only text, otherwise the text as typed; only
        /// unfocusing trims it.
        /// </summary>
        public object Value
        {
            get
            {
                if (!string.IsNullOrEmpty(EntryField.Text) && !string.IsNullOrWhiteSpace(EntryField.Text))
                    return EntryField.Text;
                return null;
            }
        }
    }
}
