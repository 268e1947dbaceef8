/*
 * A single-line text input bound to one card field. The constructor builds the entry and a "×"
 * clear button in a two-column grid, applies editability, and loads the current value from the
 * shared CardModelAdapter, adding or removing that field's mandatory-not-filled message. Edits go
 * back to the model when the entry loses focus or the clear button is tapped, through a background
 * job on the card's container page. SetFocusedFieldValue writes synchronously instead, for a field
 * that still has focus. Focus and clear raise Active; every IsEditable assignment raises
 * EditablityStateChanged.
 */
using System;
using Xamarin.Forms;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;

namespace CyroTix.Mobile.UI.Controls
{
    public class FieldEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
    {
        public event EventHandler<FocusEventArgs> Active;

        private readonly CustomEntry _entry;

        private readonly CardModelAdapter _model;

        private bool _isEditable;

        private readonly bool _isReadOnlyMode;

        public event EventHandler<bool> EditablityStateChanged;

        private readonly InputGroupButton _deleteButton;

        public FieldEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            // These assignments must come before anything that reads Field, IsRequired or _model,
            // which includes the SetValueFromModel call at the end of the constructor.
            _isReadOnlyMode = isReadOnlyMode;
            _model = model;

            Field = mobileField.Field;
            IsRequired = mobileField.IsMandatory;

            // IsEditable here is only a starting value; the IsEditable property setter near the
            // end of the constructor recalculates it from both the field's editability and the
            // read-only mode.
            _entry = new CustomEntry
            {
                Text = string.Empty,

                PlaceholderColor = Color.FromHex("B3B3B3"),

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                FontSize = UiConst.FieldTextFontSize,
                FontFamily = UiConst.FieldsFontFamily,

                BorderColor = UiConst.ValidFieldBorderColor,
                IsEditable = !isReadOnlyMode
            };

            _entry.Focused += _entry_Focused;
            _entry.Unfocused += _entry_Unfocused;
            // The button must exist before IsEditable is assigned below, because that setter
            // writes _deleteButton.IsButtonEnabled.
            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode)
            {
                IsButtonEnabled = !_isReadOnlyMode
            };

            // The grid has one fixed-height row: a star-width column holding the entry and a
            // 40-unit column holding the clear button.
            var entryGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(UiConst.RecordFieldControlHeight)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                    ,
                    new ColumnDefinition
                    {
                        Width = new GridLength(40)
                    }
                }
            };

            entryGrid.Children.Add(_entry, 0, 0);
            entryGrid.Children.Add(_deleteButton, 1, 0);

            var container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 2, 0, 0),
                Children =
                {
                    entryGrid,
                }
            };

            Content = container;

            // This runs after the layout is built, so the setter can recolour the entry and enable
            // or disable the clear button.
            IsEditable = mobileField.IsEditable;
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Active is raised first, so listeners treat this control as the current field. The
        /// cleared text then makes Value null, and null is what UpdateValueInModel writes.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            SetValueString(null);
            UpdateValueInModel();
        }

        private bool _isEnabled = true;
        /// <summary>
        /// This hides the base IsEnabled and forwards only to the inner entry, so the ContentView's
        /// own IsEnabled and the clear button keep their state.
        /// </summary>
        public new bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _entry.IsEnabled = value;
                _isEnabled = value;
            }
        }

        /// <summary>
        /// The value is read as object and turned to text with ToString. Whitespace-only counts as
        /// empty, so a required field holding "  " gets the mandatory message. The model passed in
        /// is only read; messages always go to the constructor's _model.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            string fieldValue = model.Value<object>(Field)?.ToString();
            if (IsRequired && string.IsNullOrWhiteSpace(fieldValue))
            {
                _model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);
            }
            SetValueString(fieldValue);
        }

        private void SetValueString(string value)
        {
            _entry.Text = value ?? string.Empty;
        }

        public CardViewAdapter Card { get; set; }
        public View ParentControl { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// Every assignment recolours the text and raises EditablityStateChanged, even when the
        /// value does not change. Read-only mode wins over editability: it forces the
        /// read-only-mode colour and keeps both the entry and the clear button locked.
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
                    _entry.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }

                _entry.IsEditable = IsEditable && !_isReadOnlyMode;
                _deleteButton.IsButtonEnabled = _isEditable && !_isReadOnlyMode;

                EditablityStateChanged?.Invoke(this, _isEditable);
            }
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
        /// Value is read inside the lambda, so the text is taken when the background job runs, not
        /// when it is queued. If ContainerPage is null, nothing is written.
        /// </summary>
        private void UpdateValueInModel(Action after = null)
        {
            Card.ContainerPage?.LoadInBackground(
                () => { _model.SetValue(Field, Value); }
            );
        }

        private void _entry_Focused(object sender, FocusEventArgs e)
        {
            // Focus events whose element is not an Entry are dropped. Forwarded events name this
            // control, not the inner entry.
            if (!(e.VisualElement is Entry))
            {
                return;
            }

            Active?.Invoke(this, new FocusEventArgs(this, true));
        }

        private void _entry_Unfocused(object sender, FocusEventArgs e)
        {
            // The text is trimmed before OnCompleted, so " abc " is stored as "abc" and the entry
            // shows the trimmed text.
            _entry.Text = _entry.Text.Trim();
            OnCompleted();
        }

        /// <summary>
        /// This writes synchronously and only while the entry has focus. The true result tells the
        /// caller a value was flushed that the unfocus handler has not committed yet.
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
        /// Empty or whitespace-only text is reported as null, so a blank entry clears the model
        /// value rather than storing spaces.
        /// </summary>
        public object Value => !string.IsNullOrEmpty(_entry.Text) && !string.IsNullOrWhiteSpace(_entry.Text) ? _entry.Text : null;

        /// <summary>
        /// These explicit IFieldControl members pass straight through to the base view properties.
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
    }
}
