/*
 * Shows a card's text field as a two-line label with an edit icon and a delete button, and edits
 * the text on a separate page. The public constructor takes the mandatory and editable flags from
 * the MobileField and loads the value from the CardModelAdapter. Tapping the row opens an
 * EditorEntryPage, and its Completed handler writes the text back; the delete button writes an
 * empty string instead. Both writes run through the container page's LoadInBackground, and the
 * label shows the new text only when SetValue reports success. Card must be set before the row is
 * tapped or deleted, since both paths read Card.ContainerPage.
 */
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.DefLib.Core;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.TextEditor
{
    using Helper.UI;
    using Settings;

    public class EditorEntry : StackLayout, IFieldControl, IEditabilityChangedEventDispatcher
    {
        private readonly CustomLabel _editorField;
        private readonly Grid _controlGrid;
        private readonly bool _isReadOnlyMode;
        private string _text;
        private readonly CardModelAdapter _model;
        private bool _isEditable;
        private readonly InputGroupButton _deleteButton;

        /// <summary>
        /// Builds the layout that every instance shares: a one-row grid, 55 units high, with a star
        /// column for the label and two 40-unit columns for the edit icon and the delete button. In
        /// read-only mode the label uses the read-only color and the edit icon is hidden.
        /// </summary>
        private EditorEntry(bool isReadOnlyMode)
        {
            _isReadOnlyMode = isReadOnlyMode;
            Orientation = StackOrientation.Vertical;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;

            _controlGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height=new GridLength(55, GridUnitType.Absolute)}
                }
            };
            Children.Add(_controlGrid);
            _editorField = new CustomLabel()
            {
                Lines = 2,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = UiConst.FieldTextFontSize,
                TextColor = _isReadOnlyMode ? UiConst.FieldReadOnlyModeTextColor : UiConst.FieldTextColor,
                FontFamily = UiConst.FieldsFontFamily
            };
            Grid.SetColumn(_editorField, 0);
            Grid.SetRow(_editorField, 0);
            _controlGrid.Children.Add(_editorField);

            var editIcon = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 30,
                HeightRequest = 30,
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.TextEditor.text_edit.png"),
                IsVisible = !_isReadOnlyMode
            };
            Grid.SetColumn(editIcon, 1);
            Grid.SetRow(editIcon, 0);
            _controlGrid.Children.Add(editIcon);

            _deleteButton = new InputGroupButton("×", DeleteOnTapped, isReadOnlyMode);
            _controlGrid.Children.Add(_deleteButton, 2, 0);
            // The tap recognizer sits on the whole grid, so a tap anywhere on the row, not just on
            // the icon, opens the editor page.
            var editorFieldTapGestureRecognizer = new TapGestureRecognizer();
            editorFieldTapGestureRecognizer.Tapped += OpenEditorView;
            _controlGrid.GestureRecognizers.Add(editorFieldTapGestureRecognizer);
        }

        public EditorEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
            : this(isReadOnlyMode)
        {
            // IsEditable is set only after the private constructor has created the grid and the
            // delete button, because its setter touches both.
            Field = mobileField.Field;
            _model = model;
            IsRequired = mobileField.IsMandatory;
            IsEditable = mobileField.IsEditable;

            BackgroundColor = Color.Transparent;
            // Loading the value also adds or removes the mandatory-field message, so the model's
            // validation state matches the initial text.
            SetValueFromModel(_model);
        }

        /// <summary>
        /// Raises Active first so that listeners treat this field as focused, then clears the value
        /// through the same background write that the editor page uses.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs e)
        {
            Active?.Invoke(this, new FocusEventArgs(this, true));
            UpdateValueInModel(string.Empty);
        }

        public event EventHandler<FocusEventArgs> Active;

        public CardViewAdapter Card { get; set; }
        public View ParentControl { get; set; }
        /// <summary>
        /// The setter also copies the value to the label, and it is assigned only from a model read
        /// or after a successful model write, so the label follows the model.
        /// </summary>
        private string Text
        {
            get => _text;
            set
            {
                _text = value;
                _editorField.Text = _text;
            }
        }

        public bool IsRequired { get; set; }
        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                // Read-only mode overrides the editable color: a read-only field keeps
                // FieldReadOnlyModeTextColor whatever IsEditable is, and otherwise a non-editable
                // field shows FieldReadonlyTextColor.
                _isEditable = value;
                if (_isReadOnlyMode)
                    _editorField.TextColor = UiConst.FieldReadOnlyModeTextColor;
                else
                    _editorField.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
                // Disabling the grid and the delete button blocks both the edit path and the
                // delete path. EditablityStateChanged is raised on every set, even when the value
                // does not change.
                _controlGrid.IsEnabled = _isEditable;
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        private async void OpenEditorView(object sender, EventArgs e)
        {
            if (!IsEditable)
                return;

            await AnimationHelper.AnimatePress(sender);
            Active?.Invoke(this, new FocusEventArgs(this, true));
            // The page starts from the model's current value, not from the label text.
            var editorPage = new EditorEntryPage(Card.ContainerPage, _model.Value<string>(Field));
            editorPage.Header.Title = Field.Name;
            // The handler captures editorPage, so the text written back is whatever the page holds
            // when Completed fires.
            editorPage.Completed += (s, ee) =>
            {
                UpdateValueInModel(editorPage.Text);
            };
            NavigationHelper.ShowPage(Card.ContainerPage, editorPage, null, this);
        }

        private void UpdateValueInModel(string editorPageText)
        {
            // If the card has no container page, the write is skipped and the label keeps its old
            // text. The last callback receives SetValue's result; if the model rejects the text,
            // ret is false and Text stays as it was.
            Card.ContainerPage?.LoadInBackground(
                 () =>
                 {
                     return _model.SetValue(Field, editorPageText);
                 },
                 "",
                 ret =>
                 {
                     if (ret)
                         Text = editorPageText;
                 });
        }

        public void SetValueFromModel(CardModelAdapter model)
        {
            // Reads from the model that is passed in, but records the mandatory-field message on
            // the stored _model. A required field whose value is null or empty is flagged as not
            // filled; any other value clears the flag.
            var value = model.Value<string>(Field);
            if (IsRequired && string.IsNullOrEmpty(value))
                _model.AddMandatoryFieldNotFilledMessage(Field);
            else
                _model.RemoveMandatoryFieldNotFilledMessage(Field);

            Text = value;
        }

        public Field Field { get; }

        /// <summary>
        /// These explicit IFieldControl members forward to the layout's own Xamarin.Forms
        /// properties.
        /// </summary>
        bool IFieldControl.IsVisible
        {
            get => base.IsVisible;
            set => base.IsVisible = value;
        }

        bool IFieldControl.IsEnabled
        {
            get => base.IsEnabled;
            set => base.IsEnabled = value;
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

        /// <summary>
        /// Writes the label text to the model synchronously, without the background call, and
        /// returns true only when the label has focus; otherwise nothing is written.
        /// </summary>
        public bool SetFocusedFieldValue()
        {
            if (_editorField.IsFocused)
            {
                _model.SetValue(Field, _editorField.Text);
                return true;
            }
            return false;
        }

        public event EventHandler<bool> EditablityStateChanged;
    }
}
