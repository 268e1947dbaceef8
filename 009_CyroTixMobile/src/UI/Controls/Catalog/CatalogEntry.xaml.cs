/*
 * A form field control that shows a catalog reference as tappable text, with a search ("…") button
 * and a clear ("×") button beside it. The value is read from a CardModelAdapter into a label.
 * Tapping the empty label (when editable) or the search button opens a catalog search page, and
 * the card id picked there is written back. Tapping a filled label opens the details page for that
 * entry instead. Every write goes through SetValue, which updates the model in the background
 * through the container page and changes the label only when the model reports a change. Card must
 * be assigned before any tap or write, because navigation and writes both read Card.ContainerPage.
 */
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.DataList;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Controls.Catalog;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.DefLib.Access.View;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Framework.Global.Model;
using CyroTix.Mobile.Model.ViewModel;
using System;
using Xamarin.Forms;
using ColumnDefinition = Xamarin.Forms.ColumnDefinition;
using RowDefinition = Xamarin.Forms.RowDefinition;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.UI.Pages.Search;

namespace CyroTix.Mobile.UI.Controls.Catalog
{
    public class CatalogEntry : Grid, IFieldControl, IEditabilityChangedEventDispatcher
    {
        /// <summary>
        /// Record adapter that every read and write goes through; the mandatory-field messages are
        /// also added to and removed from it.
        /// </summary>
        private readonly CardModelAdapter _model;
        private bool _isEditable;
        private bool _isEnabled;
        private readonly Label _entryField;
        private readonly Label _viewField;
        private string _viewText;
        /// <summary>
        /// Fixed at construction: it picks the read-only text colour, is passed to both buttons,
        /// and when true the labels get no tap gesture.
        /// </summary>
        private readonly bool _isReadOnlyMode;
        private System.Threading.Timer _searchActionDelayTimer;
        private readonly InputGroupButton _deleteButton;
        private readonly InputGroupButton _searchButton;

        public event EventHandler SearchClicked;
        public event EventHandler EntryClicked;
        public event EventHandler<FocusEventArgs> Active;
        /// <summary>
        /// Raised on every IsEditable assignment, even when the value does not change, including
        /// the assignment made in the public constructor.
        /// </summary>
        public event EventHandler<bool> EditablityStateChanged;

        /// <summary>
        /// The value comes from the model argument, but the mandatory message is updated on the
        /// stored _model. A required field whose value is null or empty registers the message; any
        /// other case clears it.
        /// </summary>
        public void SetValueFromModel(CardModelAdapter model)
        {
            string value = model.Value<string>(Field);
            if (IsRequired && string.IsNullOrEmpty(value))
            {
                _model.AddMandatoryFieldNotFilledMessage(Field);
            }
            else
            {
                _model.RemoveMandatoryFieldNotFilledMessage(Field);
            }
            Text = value;
        }

        /// <summary>
        /// Hides the Grid's IsEnabled. Setting it only changes IsEditable and the stored flag; the
        /// base element's enabled state is never touched here.
        /// </summary>
        public new bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                IsEditable = value;
                _isEnabled = value;
            }
        }

        private int TableNo
        {
            // The field's catalog is cast to DefDb to get the table number used when loading the
            // details record.
            get { return ((DefDb)Field.Catalog).TableNo; }
        }

        public View ParentControl { get; set; }

        /// <summary>
        /// The raw value lives only in the entry label's text, so the emptiness checks in the tap
        /// handlers read the label rather than the model.
        /// </summary>
        private string Text
        {
            get { return _entryField.Text; }
            set { _entryField.Text = value; }
        }

        /// <summary>
        /// Write-only. Non-empty text shows the view label and hides the entry label; null or empty
        /// reverses this. Assigning the same value returns early, so visibility is not reset.
        /// </summary>
        public string ViewText
        {
            set
            {
                if (_viewText == value)
                {
                    return;
                }
                _viewText = value;
                _viewField.Text = value;
                _viewField.IsVisible = !string.IsNullOrEmpty(value);
                _entryField.IsVisible = string.IsNullOrEmpty(value);
            }
        }

        public bool IsRequired { get; set; }

        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                // When not editable, the view label ignores touches, so taps fall through to what
                // lies beneath it.
                _viewField.InputTransparent = !_isEditable;
                _searchButton.IsButtonEnabled = _isEditable;
                _deleteButton.IsButtonEnabled = _isEditable;
                EditablityStateChanged?.Invoke(this, _isEditable);
            }
        }

        public CardViewAdapter Card { get; set; }

        /// <summary>
        /// Builds the layout: a one-row, one-star-column grid holding a ContentView, which wraps an
        /// inner grid with a star column and two 40-unit columns. Both labels share column 0, and
        /// ViewText decides which one is visible.
        /// </summary>
        private CatalogEntry(bool isReadOnlyMode)
        {
            _isEnabled = true;
            _isReadOnlyMode = isReadOnlyMode;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star }
            };
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(UiConst.RecordFieldControlHeight) }
            };

            var container = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var innerGrid = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            innerGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = new GridLength(40) },
                new ColumnDefinition { Width = new GridLength(40) }
            };
            innerGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(UiConst.RecordFieldControlHeight) }
            };

            _entryField = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                TextColor = _isReadOnlyMode ? UiConst.FieldReadOnlyModeTextColor : UiConst.FieldTextColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = UiConst.FieldTextFontSize,
                FontFamily = UiConst.FieldsFontFamily
            };
            Grid.SetColumn(_entryField, 0);

            _viewField = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                TextColor = _isReadOnlyMode ? UiConst.FieldReadOnlyModeTextColor : Color.FromHex("#2A5DB0"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = UiConst.FieldTextFontSize,
                FontFamily = UiConst.FieldsFontFamily
            };
            Grid.SetColumn(_viewField, 0);

            _searchButton = new InputGroupButton("…", OnSearchClicked, _isReadOnlyMode);
            _searchButton.ButtonLabel.FontAttributes = FontAttributes.Bold;
            // Lifts the bold search glyph by moving its top margin 11 units above its current
            // value.
            _searchButton.ButtonLabel.Margin = new Thickness(0, _searchButton.ButtonLabel.Margin.Top - 11, 0, 0);
            Grid.SetColumn(_searchButton, 1);

            _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);
            Grid.SetColumn(_deleteButton, 2);

            innerGrid.Children.Add(_entryField);
            innerGrid.Children.Add(_viewField);
            innerGrid.Children.Add(_searchButton);
            innerGrid.Children.Add(_deleteButton);

            container.Content = innerGrid;
            Children.Add(container);
        }

        /// <summary>
        /// Field and _model must be assigned before SetValueFromModel runs. IsEditable is set here
        /// before any handler can subscribe.
        /// </summary>
        public CatalogEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode) : this(isReadOnlyMode)
        {
            _model = model;
            Field = mobileField.Field;
            IsRequired = mobileField.IsMandatory;
            IsEditable = mobileField.IsEditable;

            if (!_isReadOnlyMode)
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += OnEntryClicked;
                // A single recognizer instance is shared by both labels, so either label leads to
                // OnEntryClicked.
                _entryField.GestureRecognizers.Add(tapGesture);
                _viewField.GestureRecognizers.Add(tapGesture);
            }

            SetValueFromModel(_model);
        }

        /// <summary>
        /// Does nothing when the field is already empty. Otherwise it raises Active and writes
        /// null. ViewText is cleared only after the model confirms the change, which brings the raw
        /// entry label back.
        /// </summary>
        private void DeleteOnTapped(object sender, EventArgs eventArgs)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            Active?.Invoke(this, new FocusEventArgs(this, true));
            try
            {
                SetValue(null, modified =>
                {
                    if (modified)
                    {
                        ViewText = null;
                    }
                });
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: DeleteOnTapped", LogCategories.Info);
            }
        }

        private void OnSearchClicked(object sender, EventArgs e)
        {
            // Search opens after 400 ms on a thread-pool timer. Each tap disposes any pending timer
            // and stores a new one in the field.
            _searchActionDelayTimer?.Dispose();
            // Period 500 ms; NavigateToSearchAction disposes the timer on its first run so the
            // period does not fire again.
            _searchActionDelayTimer = new System.Threading.Timer(NavigateToSearchAction, null, 400, 500);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so navigation is queued to the main thread. SearchClicked
        /// fires after the search page has been shown.
        /// </summary>
        private void NavigateToSearchAction(object state)
        {
            _searchActionDelayTimer.Dispose();
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigateToSearch();
                    SearchClicked?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: OnSearchClicked", LogCategories.Info);
            }
        }

        private async void OnEntryClicked(object sender, EventArgs e)
        {
            // The label's parent is the inner grid and its grandparent is the ContentView, so the
            // tap animation plays on the whole field box.
            if ((sender as Label)?.Parent?.Parent is ContentView contentView)
            {
                await AnimationHelper.LabelTapAnimateParent(contentView, null);
            }

            Active?.Invoke(this, new FocusEventArgs(this, true));
            try
            {
                // Empty and editable opens search; empty and not editable opens nothing. A filled
                // field always opens details, whatever its editability. EntryClicked is raised in
                // every case that doesn't throw.
                if (string.IsNullOrEmpty(Text))
                {
                    if (IsEditable)
                    {
                        NavigateToSearch();
                    }
                }
                else
                {
                    NavigateToDetails();
                }

                EntryClicked?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: OnEntryClicked", LogCategories.Info);
            }
        }

        /// <summary>
        /// Installed as the search page's item-tap handler. Only CardSearchResultCell parameters
        /// are accepted. The card id is written with no follow-up action, so any ViewText stays as
        /// it was.
        /// </summary>
        private void ListView_ItemTapped(object sender, TappedEventArgs e)
        {
            try
            {
                if (!(e.Parameter is CardSearchResultCell resultCell))
                {
                    return;
                }

                Active?.Invoke(this, new FocusEventArgs(this, true));
                SetValue(resultCell.CardId, null);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: ListView_ItemTapped", LogCategories.Info);
            }
        }

        private void NavigateToSearch()
        {
            // The search page is scoped to the container page, the model's record and this field's
            // id; its home button is deactivated.
            var searchPage = new CardCatalogSearchPage(Card.ContainerPage, _model.ModelRecord, Field.FId);
            searchPage.Header.IsHomeActive = false;
            searchPage.View.ListViewItemTapped = ListView_ItemTapped;
            NavigationHelper.ShowPage(Card.ContainerPage, searchPage, null, this);
        }

        private void NavigateToDetails()
        {
            // The details record is looked up by table number, using the label's current text as
            // the visible id.
            var objCatModel = (ObjCatModel)ObjCatModel.LoadWithVisibleIdAndCreateStack(TableNo, Text);
            var detailsPage = new CardObjCatPage(Card.ContainerPage, objCatModel, false);
            NavigationHelper.ShowPage(Card.ContainerPage, detailsPage, null, this);
        }

        /// <summary>
        /// Returns without doing anything when not editable or when the model already holds
        /// newValue. Otherwise the model is updated in the background; the label changes only if
        /// the update reports true, and after always receives that flag. Exceptions thrown while
        /// starting the update are logged, and a warning alert is shown when a container page
        /// exists.
        /// </summary>
        private void SetValue(string newValue, Action<bool> after)
        {
            if (!IsEditable)
            {
                return;
            }

            try
            {
                if (_model.Value<string>(Field) == newValue)
                {
                    return;
                }

                UpdateValueInModel(newValue, modified =>
                {
                    if (modified)
                    {
                        Text = newValue;
                    }
                    after?.Invoke(modified);
                });
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: SetValue", LogCategories.Info);
                NavPage containerPage = Card.ContainerPage;
                if (containerPage != null)
                {
                    AlertHelper.DisplayAlert(containerPage, UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.CatalogEntrySetValueFailed, null, UiResource.DisplayMessage.AlertCancelText, null, null);
                }
            }
        }

        private void UpdateValueInModel(string newValue, Action<bool> after)
        {
            // LoadInBackground runs _model.SetValue and hands its boolean result to the callback.
            // With no container page, nothing runs and after is never invoked.
            Card.ContainerPage?.LoadInBackground<bool>(() => _model.SetValue(Field, newValue), "", ret => after?.Invoke(ret));
        }

        public bool SetFocusedFieldValue()
        {
            // Always returns false.
            return false;
        }

        public Field Field { get; }

        /// <summary>
        /// These explicit interface members forward to the Grid's own properties.
        /// </summary>
        bool IFieldControl.IsVisible
        {
            get { return IsVisible; }
            set { IsVisible = value; }
        }

        double IFieldControl.WidthRequest
        {
            get { return WidthRequest; }
            set { WidthRequest = value; }
        }

        double IFieldControl.HeightRequest
        {
            get { return HeightRequest; }
            set { HeightRequest = value; }
        }
    }
}
