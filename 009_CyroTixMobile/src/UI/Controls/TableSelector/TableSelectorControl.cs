/*
 * Lets the user choose one table for a card field that holds an integer table number, out of the
 * numbers supplied through TableItems, and writes the choice into the card model. The layout is
 * built in code: a picker, a down-arrow overlay on platforms other than UWP, and a delete button.
 * A user pick passes TablePickerOnSelectedIndexChanged and OnCompleted, which write the number, or
 * null for none, in the background. Model values come back through SetValueFromModel and
 * SetItemByTable, which change the picker under _isSettingItemInCode so those changes are not
 * taken as user choices.
 */
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Vfm.Common.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.TableSelector {
    public class TableSelectorControl : StackLayout, IFieldControl, ISetTableItems, IEditabilityChangedEventDispatcher
    {
        private readonly bool _isReadOnlyMode;

        /// <summary>
        /// -1 marks no table in _selectedTable and in comparisons; the model itself stores null for
        /// it.
        /// </summary>
        private static readonly int _invalidTableId = -1;
        private readonly CardModelAdapter _model;

        private readonly Picker _tablePicker;
        private readonly InputGroupButton _deleteButton;
        private bool _isEditible;

        // "this.IsEnabled" method not working on Android devices for design wise reason,
        // so "this.IsEditable" has been induced

        public event EventHandler<bool> EditablityStateChanged;

        /// <summary>
        /// _tblNoItemLookup maps a table number to its picker item, _itemList is the picker's item
        /// source, and _availableTables is the last list BuildTableList accepted and compares
        /// against.
        /// </summary>
        private Dictionary<int, TableItem> _tblNoItemLookup = new Dictionary<int, TableItem>();
        private List<TableItem> _itemList = new List<TableItem>();
        private List<int> _availableTables = new List<int>();

        /// <summary>
        /// Kept even when the current list lacks this table, so a later TableItems call can still
        /// select it.
        /// </summary>
        private int _selectedTable = _invalidTableId;

        // Set while the picker's selection is changed in code, so that change is not taken as a user choice.
        private bool _isSettingItemInCode;

        private TableSelectorControl(bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;

            Orientation = StackOrientation.Vertical;
            VerticalOptions = LayoutOptions.FillAndExpand;

            var container = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                WidthRequest = 40,
                HeightRequest = UiConst.RecordFieldControlHeight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };

            // SelectedIndex starts at -1, the picker's own value for no selection.
            _tablePicker = new CustomPicker
            {
                SelectedIndex = _invalidTableId,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            container.Children.Add(_tablePicker);
            _tablePicker.SelectedIndexChanged += TablePickerOnSelectedIndexChanged;

            // The arrow's -40 left margin pulls it back over the right 40 units of the picker, and
            // InputTransparent lets taps reach the picker beneath it.
            if (Device.RuntimePlatform != Device.UWP)
            {
                var imgDownArrow = new Image
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(-40, 0, 0, 0),
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.icon_down.png"),
                    IsVisible = !_isReadOnlyMode,
                    InputTransparent = true
                };
                container.Children.Add(imgDownArrow);
            }

            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode)
            {
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 40
            };
            container.Children.Add(_deleteButton);

            Children.Add(container);
        }

        public TableSelectorControl(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode) : this(isReadOnlyMode)
        {
            Field = mobileField.Field;
            _model = model;
            // IsEditable can be set here only because the private constructor has already created
            // the picker and delete button its setter touches.
            IsEditable = mobileField.IsEditable;
            IsRequired = mobileField.IsMandatory;
            Active?.Invoke(this, null);
            // An empty list matches the empty _availableTables, so BuildTableList returns at once;
            // the picker gets the empty _itemList and its selection is cleared before
            // SetValueFromModel records the model's table.
            TableItems = new List<int>();
            SetValueFromModel(_model);
        }

        private void TablePickerOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            try
            {
                // Changes caused by replacing ItemsSource or by SetItemByTable end here without
                // touching the model.
                if (_isSettingItemInCode)
                {
                    return;
                }
                Active?.Invoke(this, new FocusEventArgs(this, true));
                OnCompleted();
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: TablePickerOnSelectedIndexChanged");
            }
        }

        /// <summary>
        /// Compares the model's table number with the picked one, each as -1 when missing, and
        /// writes only on a difference. Example: the model holds 5 and the user picks the item with
        /// TableNo 7, so _selectedTable becomes 7 and 7 is written; with no item picked and a null
        /// model value both sides are -1 and nothing is written.
        /// </summary>
        private void OnCompleted()
        {
            if (!IsEditable)
            {
                return;
            }
            var value = _model.ValueType<int>(Field);
            var filterValue = value ?? _invalidTableId;

            int filterValueNew;
            var newSelectedItem = _tablePicker.SelectedItem as TableItem;
            if (newSelectedItem != null)
            {
                var idx = newSelectedItem.TableNo;
                filterValueNew = idx ?? _invalidTableId;
            }
            else
            {
                filterValueNew = _invalidTableId;
            }

            if (filterValue == filterValueNew)
            {
                return;
            }

            _selectedTable = filterValueNew;
            // -1 becomes null, so an empty choice clears the field in the model.
            var newValue = filterValueNew == _invalidTableId ? (int?)null : filterValueNew;
            UpdateValueInModel(newValue);
        }

        private void UpdateValueInModel(int? newValue)
        {
            // With no container page the write is skipped, though OnCompleted has already updated
            // _selectedTable.
            Card.ContainerPage?.LoadInBackground(() => { _model.SetValue(Field, newValue); });
        }

        /// <summary>
        /// A null model value maps to -1, which counts as not filled for a required field; the
        /// picker then moves to that table if it is in the list.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            var tblNo = model.ValueType<int>(Field);
            var fieldValue = tblNo ?? _invalidTableId;

            if (IsRequired && fieldValue == _invalidTableId)
            {
                model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                model.RemoveMandatoryFieldNotFilledMessage(Field);
            }

            Table = fieldValue;
        }

        /// <summary>
        /// Reapplies _selectedTable after the list is set, so the choice survives a new list; a
        /// table missing from the new list leaves the picker empty.
        /// </summary>
        public List<int> TableItems
        {
            set
            {
                BuildTableList(value);
                // Assigning ItemsSource can change the picker's selection and raise
                // SelectedIndexChanged; the flag keeps that change from being written to the
                // model.
                _isSettingItemInCode = true;
                try
                {
                    _tablePicker.ItemsSource = _itemList;
                }
                finally
                {
                    _isSettingItemInCode = false;
                }
                SetItemByTable(_selectedTable);
            }
        }

        private int Table
        {
            set
            {
                _selectedTable = value;
                SetItemByTable(_selectedTable);
            }
        }

        public event EventHandler<FocusEventArgs> Active;

        public CardViewAdapter Card { get; set; }

        public View ParentControl { get; set; }
        public Field Field { get; }

        public bool IsRequired { get; set; }

        public bool IsEditable
        {
            get => _isEditible;
            set
            {
                _isEditible = value;

                // Read-only mode always uses its own text color; otherwise the color follows
                // editability.
                if (_isReadOnlyMode)
                {
                    _tablePicker.TextColor = UiConst.FieldReadOnlyModeTextColor;
                }
                else
                {
                    _tablePicker.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                }

                // When not editable, taps do not reach the picker, and the delete button is
                // disabled along with it.
                _tablePicker.InputTransparent = !_isEditible;
                _deleteButton.IsButtonEnabled = _isEditible;
                EditablityStateChanged?.Invoke(this, _isEditible);
            }
        }

        /// <summary>
        /// Looks up _selectedTable, which every caller passes as tblNo. When found, the picker is
        /// set only if it shows a different table; when missing, including -1, the selection is
        /// cleared. The flag is reset in finally even if setting the item throws.
        /// </summary>
        private void SetItemByTable(int tblNo)
        {

            TableItem newTableItem;
            _isSettingItemInCode = true;
            try
            {
                if (_tblNoItemLookup.TryGetValue(_selectedTable, out newTableItem))
                {
                    var currentTableNo = (_tablePicker.SelectedItem as TableItem)?.TableNo ?? _invalidTableId; // Is a deleted table selected?
                    if (currentTableNo != tblNo)
                    {
                        _tablePicker.SelectedItem = newTableItem;
                    }
                }
                else
                {
                    _tablePicker.SelectedItem = null;
                }
            }
            finally
            {
                _isSettingItemInCode = false;
            }
        }

        /// <summary>
        /// null is treated as an empty list. The check ignores order, so [3, 5] after [5, 3] keeps
        /// the existing items.
        /// </summary>
        private void BuildTableList(List<int> values)
        {
            values = values ?? new List<int>();
            if (values.Count == _availableTables.Count && !values.Except(_availableTables).Any())
            {
                return; // List has not changed, no need to fill anymore
            }

            _itemList = new List<TableItem>();
            _tblNoItemLookup = new Dictionary<int, TableItem>();
            _availableTables = values;

            var dbWorld = DefUtils.DbWorld();
            foreach (var tblNo in values)
            {
                // Each item's name comes from the database world's Tables entry for that number. A
                // repeated number adds a second picker item, and the lookup keeps the last one.
                var tableItem = new TableItem(dbWorld.Tables[tblNo].Name, tblNo);
                _tblNoItemLookup[tblNo] = tableItem;
                _itemList.Add(tableItem);
            }
        }

        /// <summary>
        /// Clearing stores null through UpdateValueInModel, as OnCompleted does. It does not
        /// check IsEditable itself; it relies on the delete button being disabled.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs eventArgs)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            _selectedTable = _invalidTableId;
            UpdateValueInModel(null);
        }

        #region Interface

        public bool SetFocusedFieldValue()
        {
            return false; // no ack key support
        }

        bool IFieldControl.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }

        bool IFieldControl.IsEnabled
        {
            get => IsEnabled;
            set => IsEnabled = value;
        }

        double IFieldControl.WidthRequest
        {
            get => WidthRequest;
            set => WidthRequest = value;
        }

        double IFieldControl.HeightRequest
        {
            get => HeightRequest;
            set => HeightRequest = value;
        }

        #endregion
    }

}
