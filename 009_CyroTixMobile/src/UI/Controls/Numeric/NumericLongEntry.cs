/*
 * Edits a long-integer value of one model field through a numeric-keyboard entry paired with a
 * clear button. Construction builds the layout, applies editability, then loads the value from the
 * model. While the user types, parsable text is rewritten in plain digits. On unfocus, the trimmed
 * text is written back in the background if the field is editable. The clear button writes null
 * the same way. Values reach the model as strings, never as parsed longs, and Card has to be set
 * before any write path runs.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.DefLib.Access.View.Mobile;

namespace CyroTix.Mobile.UI.Controls.Numeric {
    public class NumericLongEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher {
        public event EventHandler<FocusEventArgs> Active;
        private readonly CustomEntry _entry;
        private readonly CardModelAdapter _model;

        private bool _isEditable;
        private readonly bool _isReadOnlyMode;
        private readonly InputGroupButton _deleteButton;
        public event EventHandler<bool> EditablityStateChanged;

        /// <summary>
        /// Shadows the base IsEnabled and affects only the inner entry, leaving the clear button
        /// and the view itself as they were.
        /// </summary>
        public new bool IsEnabled {
            get => _isEnabled;
            set {
                _entry.IsEnabled = value;
                _isEnabled = value;
            }
        }

        private bool _isEnabled = true;

        public NumericLongEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode) {
            _isReadOnlyMode = isReadOnlyMode;
            // Clipping to bounds is enabled only in read-only mode.
            IsClippedToBounds = isReadOnlyMode;
            _model = model;
            Field = mobileField.Field;
            IsRequired = mobileField.IsMandatory;

            _entry = new CustomEntry {
                Text = string.Empty,
                Keyboard = Keyboard.Numeric,
                PlaceholderColor = Color.FromHex("B3B3B3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = UiConst.FieldTextFontSize,
                FontFamily = UiConst.FieldsFontFamily,
                BorderColor = UiConst.ValidFieldBorderColor,
                BindingContext = this
            };

            // Placed in a fixed 40-unit column beside the star-width entry.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, isReadOnlyMode: _isReadOnlyMode);

            var grid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition {
                Height = UiConst.RecordFieldControlHeight
            });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            grid.Children.Add(_entry, 0, 0);
            grid.Children.Add(_deleteButton, 1, 0);

            Content = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 2, 0, 0),
                BackgroundColor = Color.Transparent,
                Children = {
                    grid
                }
            };

            _entry.Focused += _entry_Focused;
            _entry.TextChanged += _entry_TextChanged;
            _entry.Unfocused += _entry_Unfocused;

            // Applied before the value is loaded, so colours and the clear button are ready first.
            // Nothing can have subscribed to EditablityStateChanged yet at this point.
            IsEditable = mobileField.IsEditable;
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Clears the text and sends null to the model through the background loader, without
        /// checking IsEditable here. The button's enabled state already tracks IsEditable.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e) {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            SetValueText(null);
            UpdateValueInModel();
        }

        public bool IsRequired { get; set; }

        public bool IsEditable {
            get => _isEditable;
            set {
                _isEditable = value;
                // Read-only mode overrides the field's flag and keeps the entry uneditable.
                _entry.IsEditable = _isEditable && !_isReadOnlyMode;

                // Read-only mode uses its own text colour; otherwise the colour shows whether the
                // field is editable.
                if (_isReadOnlyMode) {
                    _entry.TextColor = UiConst.FieldReadOnlyModeTextColor;
                } else {
                    _entry.TextColor = _isEditable ?
                        UiConst.FieldTextColor :
                        UiConst.FieldReadonlyTextColor;
                }
                
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        public View ParentControl { get; set; }
        public CardViewAdapter Card { get; set; }

        /// <summary>
        /// The value comes from the model argument, while the mandatory message is kept on the
        /// stored model. It is added when the field is required and the value is null or formats as
        /// an empty string.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model) {
            string textValue = model.Value<object>(Field)?.ToString();
            if (IsRequired && string.IsNullOrEmpty(textValue)) {
                _model.AddMandatoryFieldNotFilledMessage(Field);
            } else {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);
            }

            SetValueText(textValue);
        }

        private void SetValueText(string value) {
            _entry.Text = value ?? string.Empty;
        }

        private void _entry_Focused(object sender, FocusEventArgs e) {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            // Drops any Text binding as soon as editing begins.
            _entry.RemoveBinding(Entry.TextProperty);
        }

        private void _entry_TextChanged(object sender, TextChangedEventArgs e) {
            string textValue = e.NewTextValue.Trim();
            
            // Example: "3,000,000,000" is beyond int range but fits a long, so under comma
            // grouping it becomes "3000000000". A leading minus sign or a decimal point makes
            // parsing fail, and the text stays unchanged.
            if (long.TryParse(textValue, NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out long value)) {
                _entry.Text = value.ToString();
            }
        }

        private void _entry_Unfocused(object sender, FocusEventArgs e) {
            // Trims spaces that survive typing whenever the text did not parse.
            _entry.Text = _entry.Text.Trim();
            OnCompleted(sender, e);
        }

        /// <summary>
        /// Skips the write for a field that is not editable.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e) {
            if (!IsEditable) {
                return;
            }

            UpdateValueInModel();
        }

        private void UpdateValueInModel() {
            // If ContainerPage is null, the value is not written.
            Card.ContainerPage?.LoadInBackground(() => _model.SetValue(Field, Value));
        }

        /// <summary>
        /// Stores the value synchronously only while the entry is focused, returning true when it
        /// did. This covers an edit that has not yet triggered Unfocused.
        /// </summary>
        public bool SetFocusedFieldValue() {
            if (_entry.IsFocused) {
                _model.SetValue(Field, Value);
                return true;
            }

            return false;
        }

        public DefLib.Access.Db.Field Field { get; }

        public object Value {
            get {
                // Blank or whitespace text maps to null; otherwise the unparsed text is the value.
                if (!string.IsNullOrEmpty(_entry.Text) && !string.IsNullOrWhiteSpace(_entry.Text)) {
                    return _entry.Text;
                }

                return null;
            }
        }

        /// <summary>
        /// These explicit interface members pass through to the view's own properties.
        /// </summary>
        bool IFieldControl.IsVisible { get => IsVisible; set => IsVisible = value; }
        double IFieldControl.WidthRequest { get => WidthRequest; set => WidthRequest = value; }
        double IFieldControl.HeightRequest { get => HeightRequest; set => HeightRequest = value; }
    }

}
