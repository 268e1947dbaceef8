/*
 * Edits a time-of-day or duration field of a card using a read-only entry that shows the value,
 * plus a hidden TimePicker that provides the native picker. Focusing the entry focuses the picker.
 * A picked time flows through the Time property into the entry text, and each text change reaches
 * OnCompleted. OnCompleted compares the value with the model and writes it in the background
 * through the card's page. SetValueFromModel goes the other way, loading the model's Intervall and
 * updating the mandatory-field message, while the × button clears both the display and the model
 * value.
 */
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.MultiLang;
using CyroTix.Framework;
using CyroTix.Toolkit.DB;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.DateTime
{
    public class TimePickerEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;
        /// <summary>
        /// Culture used to format the displayed time, read once for all instances in the static
        /// constructor.
        /// </summary>
        private static readonly CultureInfo Culture;
        private static readonly string RequiredFieldErrorMessage;
        private readonly TimePicker _timePicker;
        private readonly CustomEntry _entry;
        /// <summary>
        /// Current value with days and fractions of a second stripped; null means no time is set
        /// and the default text is shown.
        /// </summary>
        private TimeSpan? _time;
        private readonly CardModelAdapter _model;
        private string _defaultText;
        private bool _isEditable;
        private readonly bool _isReadOnlyMode;
        private readonly InputGroupButton _deleteButton;

        private bool _isEnabled = true;

        public TimePickerEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;
            Field = mobileField.Field;
            _model = model;
            IsRequired = mobileField.IsMandatory;

            // Kept in the tree but invisible and zero-height, so only its native picker dialog is
            // ever seen.
            _timePicker = new TimePicker()
            {
                HeightRequest = 0,
                IsVisible = false,
                Time = System.DateTime.Now.TimeOfDay
            };

            // Not editable, so text only changes through the Time setter and DefaultText.
            _entry = new CustomEntry
            {
                Text = null,
                Keyboard = null,
                IsEditable = false,
                PlaceholderColor = Color.FromHex("B3B3B3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = UiConst.FieldTextFontSize,
                FontFamily = UiConst.FieldsFontFamily,
            };


            // The × button sits in the 40-wide second grid column, and its enabled state follows
            // IsEditable.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);

            DisplayFormat = "HH:mm";
            _entry.Text = DefaultText = LangHelper.T("8741#Zeit auswählen");

            var gridLayout = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            gridLayout.RowDefinitions.Add(new RowDefinition { Height = UiConst.RecordFieldControlHeight });
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            gridLayout.Children.Add(_entry, 0, 0);
            gridLayout.Children.Add(_deleteButton, 1, 0);

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 2, 0, 0),
                BackgroundColor = Color.Transparent,
            };

            stackLayout.Children.Add(_timePicker);
            stackLayout.Children.Add(gridLayout);

            Content = stackLayout;

            // Handlers are attached before SetValueFromModel. The initial load therefore also
            // passes through TextChanged and OnCompleted, which then finds the model value
            // unchanged and writes nothing.
            _entry.Focused += _entry_Focused;
            _entry.TextChanged += _entry_TextChanged;
            _timePicker.PropertyChanged += _timePicker_PropertyChanged;

            IsEditable = mobileField.IsEditable;
            DefaultText = LangHelper.T("8741#Zeit auswählen");
            // Replaces the "HH:mm" set above with the platform culture's short time pattern.
            DisplayFormat = RuntimeEnvironment.GetCurrentCultureInfo().DateTimeFormat.ShortTimePattern;
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Marks the field as missing in the model when it is required and the value is null,
        /// clears that mark otherwise, and then displays the value.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            var intervallValue = (Intervall?)model.Value<object>(Field);
            if (IsRequired && !intervallValue.HasValue)
            {
                _model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);
            }

            Time = intervallValue == null ? (TimeSpan?)null : intervallValue.Value.AsTimeSpan;
        }

        /// <summary>
        /// Enables or disables only the entry; the picker and delete button follow IsEditable
        /// instead.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _entry.IsEnabled = value;
                _isEnabled = value;
            }
        }

        private String DisplayFormat
        {
            get
            {
                return _timePicker.Format;
            }
            set
            {
                _timePicker.Format = value;
            }
        }

        private string DefaultText
        {
            get
            {
                return _defaultText;
            }
            set
            {
                _defaultText = value;
                _entry.Text = value;
            }
        }

        public bool IsRequired { get; set; }


        /// <summary>
        /// Read-only mode always uses the read-only text color. Otherwise the color, the picker and
        /// the delete button follow this flag, and listeners are notified on every set.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;

                if (_isReadOnlyMode)
                {
                    _entry.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    _entry.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }
               
                _timePicker.IsEnabled = IsEditable;
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        public Entry Entry => _entry;

        public TimeSpan? Time
        {
            get { return _time; }
            set
            {
                // Only hours, minutes and seconds are kept, so 1.02:30:15.500 becomes 02:30:15.
                if (value.HasValue)
                {

                    if (IsDuration)
                    {
                        // _time is assigned before the picker's Time, so the resulting
                        // PropertyChanged sees equal values and does not call this setter again.
                        _timePicker.Time = (_time = new TimeSpan(value.Value.Hours, value.Value.Minutes, value.Value.Seconds)).Value;
                        // Duration text is not padded: two hours and five minutes shows as "2:5".
                        _entry.Text = _time.Value.Hours + ":" + _time.Value.Minutes;
                        return;
                    }

                    _timePicker.Time = (_time = new TimeSpan(value.Value.Hours, value.Value.Minutes, value.Value.Seconds)).Value;
                    // The TimeSpan's ticks become a DateTime on day one, so a time-of-day format
                    // pattern can render it; 14:05 with "HH:mm" gives "14:05".
                    _entry.Text = string.Format(Culture, "{0:" + DisplayFormat + "}", new System.DateTime(_time.Value.Ticks, System.DateTimeKind.Unspecified));
                    return;
                }

                // The picker keeps its previous time; only the stored value and the entry text are
                // reset.
                _time = null;
                _entry.Text = _defaultText;
            }
        }

        public bool IsDuration { set; get; }
        public CardViewAdapter Card { get; set; }
        public View ParentControl { get; set; }

        static TimePickerEntry()
        {
            RequiredFieldErrorMessage = LangHelper.T("8717#Dieses Feld ist obligatorisch");
            Culture = RuntimeEnvironment.Platform.GetCurrentCultureInfo();
        }

        /// <summary>
        /// Every text change, including those made by the Time setter, is routed to OnCompleted.
        /// </summary>
        private void _entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var newValue = e.NewTextValue;            
            OnCompleted();
        }

        /// <summary>
        /// Signals activity, clears the display, and writes null to the model directly, regardless
        /// of whether the text changed.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            Time = null;
            UpdateValueInModel(null);
        }

        private void _timePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to a changed Time on the picker that differs from the stored value.
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName && _time != _timePicker.Time)
                Time = _timePicker.Time;
        }

        /// <summary>
        /// Focusing the read-only entry hands focus to the hidden picker on the main thread, which
        /// opens the picker.
        /// </summary>
        private void _entry_Focused(object sender, FocusEventArgs e)
        {
            if(_timePicker.IsFocused == false)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _timePicker.Focus();
                });
            }
        }


        /// <summary>
        /// Does nothing while the field is not editable. Otherwise it converts the time to an
        /// Intervall of hours and minutes and writes it only when it differs from the model's
        /// current value.
        /// </summary>
        private void OnCompleted()
        {
            if (IsEditable == false)
                return;
            var newValue = Time.HasValue ? new Intervall(Time.Value.Hours, Time.Value.Minutes) : (Intervall?)null;
            var value = _model.ValueType<Intervall>(Field);
            if (value == newValue ) 
                return;
            UpdateValueInModel(newValue);
        }

        /// <summary>
        /// When the card or its container page is not set, nothing is written.
        /// </summary>
        private void UpdateValueInModel(Intervall? newValue)
        {
            Card?.ContainerPage?.LoadInBackground(() =>
            {
                _model.SetValue(Field, newValue);
            });
        }

        public bool SetFocusedFieldValue()
        {
            return false;
        }

        public Field Field { get; }

        /// <summary>
        /// Routes the interface's visibility and size requests to the ContentView's own properties.
        /// </summary>
        bool IFieldControl.IsVisible
        {
            get
            {
                return base.IsVisible;
            }
            set { base.IsVisible = value; }
        }

        double IFieldControl.WidthRequest
        {
            get
            {
                return base.WidthRequest;
            }
            set { base.WidthRequest = value; }
        }

        double IFieldControl.HeightRequest
        {
            get
            {
                return base.HeightRequest;
            }
            set { base.HeightRequest = value; }
        }
    }
}
