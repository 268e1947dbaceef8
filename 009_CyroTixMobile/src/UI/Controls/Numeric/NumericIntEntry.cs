/*
 * Edits a whole-number value of one model field through a numeric-keyboard entry with a clear
 * button beside it. The constructor builds the layout, applies editability and then loads the
 * value from the model. After that, the text is normalised while the user types and written back
 * to the model on unfocus or clear. The model receives the text as a string, or null when it is
 * blank. Card must be assigned before the entry loses focus or the clear button is tapped, since
 * both of these write through Card.ContainerPage.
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
    public class NumericIntEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher {
        public event EventHandler<FocusEventArgs> Active;
        private readonly CustomEntry _entry;
        private readonly CardModelAdapter _model;
        private bool _isEditable;
        private readonly bool _isReadOnlyMode;
        private readonly InputGroupButton _deleteButton;
        public event EventHandler<bool> EditablityStateChanged;

        /// <summary>
        /// Hides the base IsEnabled and toggles only the inner entry, so the clear button and the
        /// view itself keep their state.
        /// </summary>
        public new bool IsEnabled {
            get => _isEnabled;
            set {
                _entry.IsEnabled = value;
                _isEnabled = value;
            }
        }

        private bool _isEnabled = true;

        public NumericIntEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode) {
            _isReadOnlyMode = isReadOnlyMode;
            Field = mobileField.Field;
            _model = model;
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

            // The clear button sits in a fixed 40-unit column to the right, and the entry takes
            // the remaining star-sized width.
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

            // Set before the value is loaded, so that text colour and the clear button are
            // configured first. The EditablityStateChanged event raised here cannot have
            // subscribers yet, because the constructor has not returned.
            IsEditable = mobileField.IsEditable;
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Clears the text and pushes null to the model in the background. It does not check
        /// IsEditable itself; the button's enabled state follows IsEditable instead.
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
                // In read-only mode the entry is never editable, whatever the field's own flag
                // says.
                _entry.IsEditable = _isEditable && !_isReadOnlyMode;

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

        /// <summary>
        /// Reads from the model passed in, but adds or removes the mandatory-field message on the
        /// stored model. A required field whose value is null or formats to an empty string gets
        /// the message.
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

        public View ParentControl { get; set; }
        public CardViewAdapter Card { get; set; }

        private void _entry_Focused(object sender, FocusEventArgs e) {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            // Removes any binding on Text once the user starts editing.
            _entry.RemoveBinding(Entry.TextProperty);
        }

        private void _entry_TextChanged(object sender, TextChangedEventArgs e) {
            string textValue = e.NewTextValue.Trim();
            // Only AllowThousands is allowed, so a sign, a decimal point or a value beyond int
            // range fails to parse and the text stays as typed. Example: under comma grouping,
            // "1,234" parses to 1234 and the text is rewritten as "1234".
            if (int.TryParse(textValue, NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out int value)) {
                _entry.Text = value.ToString();
            }
        }

        private void _entry_Unfocused(object sender, FocusEventArgs e) {
            // Text is rewritten only when it parses, so surrounding spaces can remain until this
            // trim.
            _entry.Text = _entry.Text.Trim();
            OnCompleted();
        }

        private void OnCompleted() {
            if (!IsEditable) {
                return;
            }

            UpdateValueInModel();
        }

        private void UpdateValueInModel() {
            // The write goes through the container page's background loader; when ContainerPage is
            // null, nothing is written.
            Card.ContainerPage?.LoadInBackground(() => _model.SetValue(Field, Value));
        }

        /// <summary>
        /// Writes synchronously, but only while the entry has focus, and reports whether it did so.
        /// This lets a caller store an edit that has not yet reached Unfocused.
        /// </summary>
        public bool SetFocusedFieldValue() {
            if (_entry.IsFocused) {
                _model.SetValue(Field, Value);
                return true;
            }

            return false;
        }

        public DefLib.Access.Db.Field Field { get; private set; }

        public object Value {
            get {
                // Empty or whitespace-only text yields null. Any other text is returned as the raw
                // string, not as a parsed int.
                if (!string.IsNullOrEmpty(_entry.Text) && !string.IsNullOrWhiteSpace(_entry.Text)) {
                    return _entry.Text;
                }

                return null;
            }
        }

        /// <summary>
        /// Explicit interface members that forward to the view's own layout properties.
        /// </summary>
        bool IFieldControl.IsVisible { get => IsVisible; set => IsVisible = value; }
        double IFieldControl.WidthRequest { get => WidthRequest; set => WidthRequest = value; }
        double IFieldControl.HeightRequest { get => HeightRequest; set => HeightRequest = value; }
    }
}
