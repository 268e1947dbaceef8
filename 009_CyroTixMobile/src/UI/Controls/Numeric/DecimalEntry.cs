/*
 * Edits a decimal field of a CardModelAdapter as formatted text, with a delete button beside it.
 * The constructor builds the display format from the field's decimal settings, lays out the entry
 * and button, applies editability and loads the model value, adding or removing the field's
 * mandatory-not-filled message on the way. On focus loss, if the control is editable, the trimmed
 * text is queued for writing to the model through the card's container page. SetFocusedFieldValue
 * writes at once, but only while the entry is focused.
 */
using System;
using System.Text;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Numeric
{
    public class DecimalEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private readonly CustomEntry _entry;
        private readonly CardModelAdapter _model;
        private bool _isEditable;
        private readonly bool _isReadOnlyMode;
        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;
        private readonly InputGroupButton _deleteButton;
        /// <summary>
        /// Enables or disables only the inner entry; the delete button keeps its own state.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _entry.IsEnabled = value;
                _isEnabled = value;
            }
        }
        private bool _isEnabled = true;
        public DecimalEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;
            Field = mobileField.Field;
            _model = model;
            IsRequired = mobileField.IsMandatory;
            // Runs before any text is shown, since SetValueText formats with StringFormat; it
            // needs only Field, which is assigned just above.
            CreateStringFormat();
            _entry = new CustomEntry { BindingContext = this, Text = string.Empty, Keyboard = Keyboard.Numeric, PlaceholderColor = Color.FromHex("B3B3B3"), HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = UiConst.FieldTextFontSize, FontFamily = UiConst.FieldsFontFamily, BorderColor = UiConst.ValidFieldBorderColor, VerticalOptions = LayoutOptions.FillAndExpand };
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = UiConst.RecordFieldControlHeight });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            grid.Children.Add(_entry, 0, 0);
            grid.Children.Add(_deleteButton, 1, 0);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 2, 0, 0),
                BackgroundColor = Color.Transparent,
                Children = { grid }
            };

            _entry.Focused += _entry_Focused;
            _entry.Unfocused += _entry_Unfocused;
            IsEditable = mobileField.IsEditable;

            SetValueFromModel(_model);
        }

        /// <summary>
        /// Example with 3 decimal digits: the base format is "{0:#,#.###}", which shows 2.5 as 2.5
        /// and 0.25 as .25. With FillDecimalDigits it becomes "{0:0,0.000}" and then "{0:#,0.000}",
        /// which shows 2.5 as 2.500 and 0.25 as 0.250.
        /// </summary>
        private void CreateStringFormat()
        {
            var builder = new StringBuilder();
            builder.Append("{0:#,#.");

            for (var i = 0; i < Field.DecimalDigits; i++)
            {
                builder.Append("#");
            }

            builder.Append("}");
            if (Field.FillDecimalDigits)
            {
                builder = builder.Replace("#", "0").Replace("0,0", "#,0");
            }
            StringFormat = builder.ToString();
        }
        /// <summary>
        /// Raises Active as a focus gain would, then empties the text and queues a write, which
        /// stores null through Value.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            SetValueText(null);
            UpdateValueInModel();
        }
        private string StringFormat { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// _isEditable is stored first because the lines below read it through the getter. In
        /// read-only mode the entry stays uneditable and keeps the read-only colour whatever the
        /// value, though the delete button still follows it.
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                _entry.IsEditable = IsEditable && !_isReadOnlyMode;
                if (_isReadOnlyMode)
                {
                    _entry.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    _entry.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        /// <summary>
        /// Reads through the model passed in but records the mandatory message on _model. A missing
        /// value on a required field adds the message; anything else removes it.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            var value = (decimal?)model.Value<object>(Field);
            if (IsRequired && !value.HasValue)
            {
                _model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);
            }
            SetValueText(value);
        }

        /// <summary>
        /// "0" replaces the empty string that the #-only format would give for zero. With
        /// FillDecimalDigits, zero prints through the format, e.g. 0.000.
        /// </summary>
        private void SetValueText(decimal? value)
        {
            _entry.Text = value.HasValue
                ? (value.Value == 0m && !Field.FillDecimalDigits ? "0" : string.Format(StringFormat, value.Value))
                : string.Empty;
        }

        public View ParentControl { get; set; }

        public CardViewAdapter Card { get; set; }

        /// <summary>
        /// Raises Active, then detaches any Text binding so that later text comes only from typing
        /// or SetValueText.
        /// </summary>
        private void _entry_Focused(object sender, FocusEventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            _entry.RemoveBinding(Entry.TextProperty);
        }

        private void _entry_Unfocused(object sender, FocusEventArgs e)
        {
            _entry.Text = _entry.Text.Trim();
            OnCompleted();
        }

        /// <summary>
        /// Non-editable fields never write back, even after their text was trimmed.
        /// </summary>
        private void OnCompleted()
        {
            if (!IsEditable)
                return;

            UpdateValueInModel();
        }

        /// <summary>
        /// Needs Card set beforehand; a null container page skips the write. Value is evaluated
        /// when the background work runs, so edits made before then are included.
        /// </summary>
        private void UpdateValueInModel()
        {
            Card.ContainerPage?.LoadInBackground(() => _model.SetValue(Field, Value));
        }
        /// <summary>
        /// Synchronous counterpart of UpdateValueInModel that acts only while the entry holds
        /// focus; the result tells the caller whether a write happened.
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
        /// Hands the model the displayed text, such as "1,234.5", not a decimal; blank text becomes
        /// null.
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
