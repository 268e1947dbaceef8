using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls
{
    /// <summary>
    /// Field control of a definition-catalogue field: a picker of the members of the field's
    /// DefCat, showing each member's text and storing its key; the delete button clears the value.
    /// </summary>
    public class DefCatDropDown : StackLayout, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private readonly bool _isReadOnlyMode;
        private readonly CardModelAdapter _model;
        private readonly List<DefCatMember> _members;
        private readonly Picker _picker;
        private readonly InputGroupButton _deleteButton;
        private bool _isEditable;
        private bool _isShowingModelValue;

        public event EventHandler<FocusEventArgs> Active;
        public event EventHandler<bool> EditablityStateChanged;

        public DefCatDropDown(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;
            _model = model;
            Field = mobileField.Field;
            // With no DefCat the picker gets an empty list and the field can only stay empty.
            _members = Field.DefCat?.DefCatMembers ?? new List<DefCatMember>();

            var container = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = UiConst.RecordFieldControlHeight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            _picker = new CustomPicker
            {
                ItemsSource = _members.Select(m => m.Value?.ToString()).ToList(),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Subscribed before the initial SetValueFromModel; _isShowingModelValue keeps that
            // first selection from writing back.
            _picker.SelectedIndexChanged += PickerOnSelectedIndexChanged;
            container.Children.Add(_picker);

            _deleteButton = new InputGroupButton("×", DeleteOnTapped, isReadOnlyMode)
            {
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 40
            };
            container.Children.Add(_deleteButton);
            Children.Add(container);

            // Must come after the picker and delete button exist, because the setter uses both.
            IsEditable = mobileField.IsEditable;
            // Set before SetValueFromModel, which reads it to add or remove the mandatory message.
            IsRequired = mobileField.IsMandatory;
            SetValueFromModel(_model);
        }

        public CardViewAdapter Card { get; set; }

        public View ParentControl { get; set; }

        public Field Field { get; }

        public bool IsRequired { get; set; }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                _picker.TextColor = _isReadOnlyMode
                    ? UiConst.FieldReadOnlyModeTextColor
                    : (_isEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor);
                _picker.InputTransparent = !_isEditable;
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        /// <summary>
        /// Selects the member whose key the model holds; no value or an unknown key selects none.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            var key = model.ValueType<int>(Field);
            if (IsRequired && key == null)
                model.AddMandatoryFieldNotFilledMessage(Field);
            else
                model.RemoveMandatoryFieldNotFilledMessage(Field);

            // Blocks the change handler so that showing the model value is not written back as an
            // edit.
            _isShowingModelValue = true;
            // FindIndex gives -1 for an unknown key, so no member is selected.
            _picker.SelectedIndex = key == null ? -1 : _members.FindIndex(m => m.Key == key.Value);
            _isShowingModelValue = false;
        }

        /// <summary>
        /// A picked member is written at once, so there is never a pending value.
        /// </summary>
        public bool SetFocusedFieldValue()
        {
            return false;
        }

        private void PickerOnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isShowingModelValue || !IsEditable)
                return;

            try
            {
                Active?.Invoke(this, new FocusEventArgs(this, true));
                var index = _picker.SelectedIndex;
                // An index out of range, such as the -1 from the delete button, clears the value
                // to null.
                int? key = index < 0 || index >= _members.Count ? (int?) null : _members[index].Key;
                // No write when the model already holds this key.
                if (key == _model.ValueType<int>(Field))
                    return;

                // The value is written only when a card page is attached; otherwise the pick is
                // dropped.
                Card?.ContainerPage?.LoadInBackground(() => { _model.SetValue(Field, key); });
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: PickerOnSelectedIndexChanged");
            }
        }

        private void DeleteOnTapped(object sender, EventArgs e)
        {
            // Goes through the change handler, so the value is cleared only while the field is
            // editable.
            _picker.SelectedIndex = -1;
        }
    }
}
