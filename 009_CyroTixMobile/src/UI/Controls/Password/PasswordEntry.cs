/*
 * Edits a string field of a CardModelAdapter in a masked entry, with an icon that toggles between
 * masked and plain text and a delete button that clears the value. The constructor wires the focus
 * handlers, lays out the entry, icon and button in three columns, applies editability and loads
 * the model value, which also sets or clears the field's mandatory-not-filled message. The toggle
 * responds only while the control is editable, because the IsEditable setter subscribes or
 * unsubscribes its tap handler. Focus loss trims the text and queues a model write through the
 * card's container page.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Password
{
    public class PasswordEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private static readonly string RequiredFieldValueErrorMessage = LangHelper.T("8717#Dieses Feld ist obligatorisch");

        private readonly CustomEntry _entry;
        /// <summary>
        /// Stays attached to the icon for the control's whole life; only its Tapped subscription
        /// changes, in UpdateShowPasswordTouchability.
        /// </summary>
        private readonly TapGestureRecognizer _tapGestureRecognizer = new TapGestureRecognizer();
        /// <summary>
        /// False means the text is masked; each tap on the icon flips it.
        /// </summary>
        private bool _passwordIsShown;
        private readonly CardModelAdapter _model;
        private bool _isEditable;
        private readonly Image _passwordIcon;
        private bool _isEnabled;
        private readonly InputGroupButton _deleteButton;
        private readonly bool _isReadOnlyMode;
        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;

        public PasswordEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;
            _model = model;
            Field = mobileField.Field;
            IsRequired = mobileField.IsMandatory;

            _entry = new CustomEntry
            {
                Text = string.Empty,
                PlaceholderColor = Color.FromHex("B3B3B3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = UiConst.FieldTextFontSize,
                FontFamily = UiConst.FieldsFontFamily,
                BorderColor = UiConst.ValidFieldBorderColor,
                IsPassword = true
            };
            _entry.Focused += _entry_Focused;
            _entry.Unfocused += _entry_Unfocused;

            // add show password button
            _passwordIcon = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = UiConst.UiFieldIconButtonHeight,
                WidthRequest = UiConst.UiFieldIconButtonHeight,
                IsVisible = !_isReadOnlyMode
            };
            _passwordIcon.Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Password.show_password.png");
            _passwordIcon.GestureRecognizers.Add(_tapGestureRecognizer);
            // The toggle icon stays visible except in read-only mode, matching the initializer.
            _passwordIcon.IsVisible = !_isReadOnlyMode;

            // Created before IsEditable is set below, because the setter enables or disables it.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(UiConst.RecordFieldControlHeight) });
            // text field
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // show password button
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            
            //delete button width
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            grid.Children.Add(_entry, 0, 0);
            grid.Children.Add(_passwordIcon, 1, 0);
            grid.Children.Add(_deleteButton, 2, 0);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal, 
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.FillAndExpand, 
                Padding = new Thickness(0, 2, 0, 0), 
                BackgroundColor = Color.Transparent, 
                Children =
                {
                    grid
                }
            };

            // Runs after the entry, icon and delete button exist, because the setter touches all
            // of them and attaches the tap handler.
            IsEditable = mobileField.IsEditable;
            BackgroundColor = Color.Transparent;
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Toggles the flag, swaps the icon image to match, and sets IsPassword to the opposite of
        /// the flag. A shown password is therefore unmasked, and the icon then offers to hide it
        /// again.
        /// </summary>
        private void OnShowPasswordTapped(object sender, EventArgs e)
        {
            _passwordIsShown = !_passwordIsShown;

            _passwordIcon.Source = UiConst.LoadMobileResourceImage(_passwordIsShown
                ? "CyroTix.Mobile.Resources.Password.hide_password.png"
                : "CyroTix.Mobile.Resources.Password.show_password.png");

            _entry.IsPassword = !_passwordIsShown;
        }
        /// <summary>
        /// Raises Active, clears the text and queues a write, which stores null because Value
        /// treats empty text as missing.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            SetValueText(null);
            UpdateValueInModel();
        }
        /// <summary>
        /// Null becomes an empty string, so this path never leaves the entry text null for the Trim
        /// in _entry_Unfocused.
        /// </summary>
        private void SetValueText(string value)
        {
            _entry.Text = value ?? string.Empty;
        }
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _entry.IsEnabled = value;
                _isEnabled = value;
            }
        }

        /// <summary>
        /// Reads the value as a string. An empty or null value on a required field adds the
        /// mandatory-not-filled message and anything else removes it, so a whitespace-only stored
        /// value counts as filled here.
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
            SetValueText(value);
        }

        public CardViewAdapter Card { get; set; }
        public View ParentControl { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// Sets the colour, entry editability, tap handling and delete button from the new value.
        /// EditablityStateChanged fires on every set, even when nothing changed.
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                if (_isReadOnlyMode)
                {
                    _entry.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    _entry.TextColor = _isEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }
                _entry.IsEditable = _isEditable && !_isReadOnlyMode;
                UpdateShowPasswordTouchability();
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        /// <summary>
        /// Always unsubscribes first, so repeated IsEditable sets never attach the handler twice;
        /// removing a handler that is not attached does nothing. Read-only mode hides the icon but
        /// does not affect this subscription.
        /// </summary>
        private void UpdateShowPasswordTouchability()
        {
            _tapGestureRecognizer.Tapped -= OnShowPasswordTapped;
            if (IsEditable)
            {
                _tapGestureRecognizer.Tapped += OnShowPasswordTapped;
            }
        }

        /// <summary>
        /// Non-editable fields skip everything; otherwise Active is raised again on completion
        /// before the write is queued.
        /// </summary>
        private void OnCompleted()
        {
            if (!IsEditable)
                return;

            Active?.Invoke(this, new FocusEventArgs(this, true));
            UpdateValueInModel();
        }
        
        /// <summary>
        /// Card must be set before this runs, and a null container page skips the write. Value is
        /// read when the background work runs, not when it is queued.
        /// </summary>
        private void UpdateValueInModel()
        {
            Card.ContainerPage?.LoadInBackground(() => _model.SetValue(Field, Value));
        }

        /// <summary>
        /// Raises Active only when the focus event reports an Entry as its element.
        /// </summary>
        private void _entry_Focused(object sender, FocusEventArgs e)
        {
            if (!(e.VisualElement is Entry))
                return;

            Active?.Invoke(this, new FocusEventArgs(this, true));
        }

        /// <summary>
        /// Trims the password text itself, so leading and trailing spaces are dropped before the
        /// editable check in OnCompleted.
        /// </summary>
        private void _entry_Unfocused(object sender, FocusEventArgs e)
        {
            _entry.Text = _entry.Text.Trim();
            OnCompleted();
        }

        /// <summary>
        /// Writes at once and returns true only while the entry is focused.
        /// </summary>
        public bool SetFocusedFieldValue()
        {
            if (_entry.IsFocused)
            {
                _model.SetValue(Field, Value);
                return true;
            }
            return false;
        }

        public Field Field { get; }

        /// <summary>
        /// Passes the text unchanged to the model; empty or whitespace-only text gives null.
        /// </summary>
        public object Value
        {
            get
            {
                if (string.IsNullOrEmpty(_entry.Text) || string.IsNullOrWhiteSpace(_entry.Text))
                    return null;

                return _entry.Text;
            }
        }

        bool IFieldControl.IsVisible
        {
            get { return base.IsVisible; }
            set { base.IsVisible = value; }
        }

        double IFieldControl.WidthRequest
        {
            get { return base.WidthRequest; }
            set { base.WidthRequest = value; }
        }

        double IFieldControl.HeightRequest
        {
            get { return base.HeightRequest; }
            set { base.HeightRequest = value; }
        }
    }
}
