/*
 * Card field control for a duration value: a text entry and a "×" delete button side by side in a
 * grid. The constructor applies editability and then loads the value from the CardModelAdapter,
 * flagging an unfilled mandatory field. When the entry loses focus, whitespace and leading zeros
 * are stripped and, if the field is editable, the value is written back to the model through the
 * card's container page in the background. Delete clears the text and writes null. Active is
 * raised on focus or delete, and EditablityStateChanged on every IsEditable assignment.
 */
using System;
using Xamarin.Forms;

using CyroTix.Framework.Toolkit;

using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.Interface.UI;

using FieldDef = CyroTix.DefLib.Access.Db.Field;
using MobileField = CyroTix.DefLib.Access.View.Mobile.MobileField;

using CyroTix.Mobile.UI.Settings;

namespace CyroTix.Mobile.UI.Controls.Duration {
    public class DurationEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher {
        #region Members
        private readonly CardModelAdapter _model;
        private readonly CustomEntry _entry;
        private bool _isEditable;
        /// <summary>
        /// Fixed at construction, and it overrides IsEditable for the entry's editability and text
        /// colour. The delete button receives it through its own constructor instead.
        /// </summary>
        private readonly bool _isReadOnlyMode;
        private readonly InputGroupButton _deleteButton;
        #endregion

        #region Events
        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;
        #endregion

        #region IFieldControl
        public View ParentControl { get; set; }
        public CardViewAdapter Card { get; set; }

        public bool IsRequired { get; set;  }
        public bool IsEditable {
            get { return _isEditable; }
            set {
                _isEditable = value;
                // The entry accepts input only when the field is editable and not in read-only
                // mode. For example, IsEditable true with read-only mode gives a non-editable
                // entry in the read-only-mode colour.
                _entry.IsEditable = IsEditable && !_isReadOnlyMode;

                if (_isReadOnlyMode)
                    _entry.TextColor = UiConst.FieldReadOnlyModeTextColor;
                else
                    _entry.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;

                // The button follows the raw editable flag and does not take read-only mode into
                // account here.
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        public FieldDef Field { get; }
        public object Value {
            get {
                // Returns the untrimmed text, or null for empty or whitespace-only text. For
                // example, "   " gives null, while " 12" is returned as-is until unfocus trims it.
                if (!String.IsNullOrEmpty(_entry.Text) && !String.IsNullOrWhiteSpace(_entry.Text))
                    return _entry.Text;
                return null;
            }
        }

        /// <summary>
        /// Explicit interface members that simply forward to the view's own base properties.
        /// </summary>
        bool IFieldControl.IsVisible {
            get { return base.IsVisible; }
            set { base.IsVisible = value; }
        }

        bool IFieldControl.IsEnabled {
            get { return base.IsEnabled; }
            set { base.IsEnabled = value; }
        }

        double IFieldControl.WidthRequest {
            get { return base.WidthRequest; }
            set { base.WidthRequest = value; }
        }

        double IFieldControl.HeightRequest {
            get { return base.HeightRequest; }
            set { base.HeightRequest = value; }
        }
        #endregion

        #region Constructor
        public DurationEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode) {
            _isReadOnlyMode = isReadOnlyMode;

            Field = mobileField.Field;
            _model = model;
            IsRequired = mobileField.IsMandatory;

            _entry = new CustomEntry {
                Text = String.Empty,
                Keyboard = Xamarin.Forms.Keyboard.Default ,
                PlaceholderColor = Color.FromHex("B3B3B3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = UiConst.FieldTextFontSize,
                FontFamily = UiConst.FieldsFontFamily,

                BorderColor = UiConst.ValidFieldBorderColor,
                BindingContext = this,
            };

            // Tapping "×" calls DeleteOnTapped.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);
            var grid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // A single row of fixed height, with a star-width column for the entry and a 40-unit
            // column for the button.
            grid.RowDefinitions.Add(new RowDefinition {
                Height = UiConst.RecordFieldControlHeight
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition {
                Width = new GridLength(1, GridUnitType.Star)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition {
                Width = new GridLength(40)
            });

            grid.Children.Add(_entry, 0, 0);
            grid.Children.Add(_deleteButton, 1, 0);


            var parentLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 2, 0, 0),
            };
            parentLayout.Children.Add(grid);
            this.Content = parentLayout;

            _entry.Focused += _entry_Focused;
            _entry.Unfocused += _entry_Unfocused;

            // This must come after _entry and _deleteButton are created, because the setter uses
            // both. The event fires here before any caller can have subscribed.
            IsEditable = mobileField.IsEditable;
            SetValueFromModel(_model);
        }
        #endregion

        private void DeleteOnTapped(object sender, EventArgs e) {
            // Raises Active as focus would, so a delete tap also marks this control as the active
            // one.
            Active?.Invoke(this, new FocusEventArgs(this, true));

            SetValueText(null);
            UpdateValueInModel();
        }

        #region _entry Event Handlers
        private void _entry_Focused(object sender, FocusEventArgs e) {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            // Detaches any binding on the entry's Text while it has focus.
            _entry.RemoveBinding(CustomEntry.TextProperty);
        }

        private void _entry_Unfocused(object sender, FocusEventArgs e) {
            // Example: " 007 " becomes "7", and "0" becomes an empty string, so Value then yields
            // null.
            _entry.Text = _entry.Text.Trim().TrimStart('0');

            OnCompleted();
        }
        #endregion

        private void OnCompleted() {
            // Non-editable fields never write focus-loss edits back to the model.
            if (!IsEditable)
                return;

            UpdateValueInModel();
        }

        #region Model Interaction
        private void UpdateValueInModel() {
            // Card must be assigned before this runs, since it is dereferenced without a null
            // check. When ContainerPage is null, nothing is written.
            Card.ContainerPage?.LoadInBackground(() => _model.SetValue(Field, Value));
        }

        public void SetValueFromModel(CardModelAdapter model) {
            // A missing model value gives null, which counts as empty for the mandatory check.
            var value = model.Value<object>(Field)?.ToString();
            // The message is added or removed on every load, so refilling a required field clears
            // its earlier flag.
            if (IsRequired 
                && String.IsNullOrEmpty(value))
                _model.AddMandatoryFieldNotFilledMessage(Field);
            else
                _model.RemoveMandatoryFieldNotFilledMessage(Field);

            SetValueText(value);
        }
        #endregion

        private void SetValueText(String value) {
            // Null is shown as an empty entry, which keeps the Trim call on unfocus from seeing
            // null.
            _entry.Text = value ?? String.Empty;
        }

        /// <summary>
        /// Writes synchronously, only for the focused field and without checking IsEditable.
        /// Returns whether a write happened.
        /// </summary>
        public bool SetFocusedFieldValue() {
            if (_entry.IsFocused) {
                _model.SetValue(Field, Value);
                return true;
            }

            return false;
        }
    }
}
