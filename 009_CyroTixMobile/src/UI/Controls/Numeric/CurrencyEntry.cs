/*
 * Shows a decimal field value from a CardModelAdapter as formatted text beside a euro label, with
 * a delete button that clears it. The constructor builds the format string, lays out the controls,
 * applies editability and then loads the model value through SetValueFromModel, which also keeps
 * the field's mandatory-not-filled message in step. Losing focus trims the text and, when the
 * control is editable, queues a write of the text back to the model through the card's container
 * page. Delete queues the same write with empty text.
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
    public class CurrencyEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private readonly CustomEntry _entry;
        private readonly CardModelAdapter _model;
        private bool _isEditable;
        private readonly bool _isReadOnlyMode;
        private readonly InputGroupButton _deleteButton;
        private readonly InputGroupLabel _watermark;
        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;
        /// <summary>
        /// Only the inner entry and the stored flag change; the view's inherited IsEnabled and the
        /// delete button are left as they are.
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
        public CurrencyEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;
            _model = model;
            Field = mobileField.Field;
            IsRequired = mobileField.IsMandatory;
            CreateStringFormat();
            _entry = new CustomEntry { Text = string.Empty, Keyboard = Keyboard.Numeric, PlaceholderColor = Color.FromHex("B3B3B3"), HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = UiConst.FieldTextFontSize, FontFamily = UiConst.FieldsFontFamily, BorderColor = UiConst.ValidFieldBorderColor, VerticalOptions = LayoutOptions.FillAndExpand, BindingContext = this };
            _watermark = new InputGroupLabel("€");

            var layout = new StackLayout { Orientation = StackOrientation.Horizontal, WidthRequest = 40, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
            layout.Children.Add(_entry);
            layout.Children.Add(_watermark);
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(UiConst.RecordFieldControlHeight) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            grid.Children.Add(layout, 0, 0);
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
            // Must follow creation of the entry, watermark and delete button, because the setter
            // recolours and enables all three.
            IsEditable = mobileField.IsEditable;

            SetValueFromModel(_model);
        }

        /// <summary>
        /// Builds the format from Field.DecimalDigits. With 2 digits it is "{0:#,#.##}", so 1234.5
        /// shows as 1,234.5 with comma grouping. With FillDecimalDigits every # becomes 0
        /// ("{0:0,0.00}") and the leading "0,0" turns back into "#,0", giving "{0:#,0.00}", so
        /// 1234.5 shows as 1,234.50.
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

        private void DeleteOnTapped(object sender, EventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            
            SetValueText(null);
            UpdateValueInModel();
        }

        /// <summary>
        /// The model value is cast to decimal?, so it must be null or a boxed decimal, or the cast
        /// throws. A required field without a value gets the mandatory-not-filled message; any
        /// other case removes it.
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

        private string StringFormat { get; set; }

        public bool IsRequired { get; set; }

        public bool IsEditable
        {
            get => _isEditable;
            // Read-only mode fixes the colour and blocks editing, but the delete button follows
            // _isEditable alone. EditablityStateChanged fires on every set.
            set
            {
                _isEditable = value;
                _entry.IsEditable = IsEditable && !_isReadOnlyMode;
                if (_isReadOnlyMode)
                {
                    _entry.TextColor = UiConst.FieldReadOnlyModeTextColor;
                    _watermark.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    _entry.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                    _watermark.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor; 
                }
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        public CardViewAdapter Card { get; set; }
        
        public View ParentControl { get; set; }

        /// <summary>
        /// Zero is special-cased because the #-only format prints 0 as an empty string, which would
        /// look like no value. With FillDecimalDigits the 0 placeholders print it, e.g. 0.00.
        /// Separators come from the current culture.
        /// </summary>
        private void SetValueText(decimal? value)
        {
            _entry.Text = value.HasValue
                ? (value.Value == 0m && !Field.FillDecimalDigits ? "0" : string.Format(StringFormat, value.Value))
                : string.Empty;
        }

        private void _entry_Focused(object sender, FocusEventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            // Detaches any binding on Text, so the text now changes only by typing or through
            // SetValueText.
            _entry.RemoveBinding(Entry.TextProperty);
        }

        private void _entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Trimming first means whitespace-only input ends up empty, which Value reports as
            // null.
            _entry.Text = _entry.Text.Trim();
            OnCompleted();
        }

        private void OnCompleted()
        {
            if (!IsEditable)
                return;

            UpdateValueInModel();
        }
        /// <summary>
        /// Card must be assigned before this runs, or the access throws; with no container page
        /// nothing is written. Value is read inside the lambda, so the text stored is what the
        /// entry holds when the work runs, not when it is queued.
        /// </summary>
        private void UpdateValueInModel(Action after = null)
        {
            Card.ContainerPage?.LoadInBackground(() => _model.SetValue(Field, Value));
        }
        /// <summary>
        /// Writes synchronously and returns true only while the entry has focus; otherwise it does
        /// nothing and returns false.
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
        /// Returns the entry text itself, grouping separators included (e.g. "1,234.50"); nothing
        /// is parsed to decimal here. Blank text gives null.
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
