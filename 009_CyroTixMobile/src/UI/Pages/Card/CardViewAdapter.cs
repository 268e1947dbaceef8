/*
 * Abstract base for a record card: it lays out a record's fields from the table's mobile view
 * definition, fills them from a card model, and drives the edit, save, delete and
 * leave-with-unsaved-changes flows. DisplayPage is the entry point and does its work once per
 * instance. It builds the footer buttons from the read-only mode and the table rights, creates one
 * control per field keyed by field id, applies field states, and then fills values and shows
 * errors. Saves and deletes run through ContainerPage.LoadInBackground; on success they broadcast
 * "Save" or "Delete" via MessagingCenter and navigate back. Subclasses supply the footer, the save
 * handler, the search-bar hookup, the carousel page and the SimpleSave hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Mobile.UI.Controls.Catalog;
using CyroTix.Mobile.UI.Controls.DropDown;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.DMS;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// The content is one grid cell shared by the loading label and the field stack, so the label
    /// shows until DisplayPage hides it at the end.
    /// </summary>
    public abstract class CardViewAdapter : ContentView, IContentView, ICardView
    {
        #region "Properties & Fields"

        public abstract void CustomMenu();

        /// <summary>
        ///     Buttons shown on grundbild
        /// </summary>
        public List<CustomButtonModel> StaticButtons { get; private set; }

        /// <summary>
        /// Copied from the model once at construction; nothing in this class updates it afterwards.
        /// </summary>
        protected bool IsNew { get; set; }

        /// <summary>
        /// Resolved again on every access from the model's table number rather than cached.
        /// </summary>
        protected MobileView MobileView => DefUtils.DefView(InnerModel.TableNo).MobileView;

        /// <summary>
        /// Stays null until DisplayPage runs AddRecordFields, so GetControl, ShowFieldErrors and
        /// SetViewContents need DisplayPage to have run first.
        /// </summary>
        public Dictionary<int, EntryFieldContainer> Fields { get; private set; }

        public NavPage ContainerPage { get; }

        public AlertView BottomAlertView { get; set; }

        /// <summary>
        /// Returns the hosting page's content, not this view.
        /// </summary>
        public View ContentView => ContainerPage.ContentView;

        private readonly StackLayout _cardFields;
        private readonly Label _labelLoading;

        private readonly CardModelAdapter _model;
        private readonly bool _isReadOnlyMode;
        /// <summary>
        /// Set at the end of DisplayPage so that repeated calls do not rebuild the buttons and
        /// fields.
        /// </summary>
        private bool _isDisplayed;

        /// <summary>
        /// Only builds the visual tree; the model and page are set by the protected constructor
        /// that chains here.
        /// </summary>
        private CardViewAdapter(bool isReadOnlyMode = true)
        {
            _isReadOnlyMode = isReadOnlyMode;
            BackgroundColor = Color.Transparent;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            _cardFields = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            _labelLoading = new Label { Text = LangHelper.T("1791#Lade Daten...") , HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            var contentLayout = new Grid
            {
                Children = { _labelLoading, _cardFields },
                BackgroundColor = Color.White
            };
            Content = contentLayout;
        }

        /// <summary>
        /// isReadOnlyMode true gives a card with an Edit button; false gives an editable card with
        /// a Save button, which is how CreateEditModeView builds its copy.
        /// </summary>
        protected CardViewAdapter(NavPage page, CardModelAdapter model, bool isReadOnlyMode = true) : this(isReadOnlyMode)
        {
            IsNew = model.IsNew;
            _model = model;
            ContainerPage = page;
        }

        #endregion

        #region "methods"

        protected abstract void SaveTap(object sender, EventArgs e);

        protected abstract void CreateFooterView();

        protected abstract void SubscribeToSerachBarEvents();

        protected abstract CarouselBase CreateCarouselPage();

        protected abstract bool SimpleSave(SaveChangesResultContainer saveChangesResultContainer);

        public ICardModel InnerModel => _model;

        /// <summary>
        /// Returns null for any field id that the current mobile view did not place on the card.
        /// </summary>
        public IFieldControl GetControl(int fId)
        {
            return Fields.TryGetValue(fId, out var container) ? container.FieldEntry : null;
        }

        /// <summary>
        /// Empty hook that subclasses may override to extend the rule context.
        /// </summary>
        public virtual void ExtendedRuleContext(ZalroNor.Context.IAppContext env)
        {
        }

        /// <summary>
        /// The footer is pushed before the fields are built, and UpdateCard runs after the field
        /// states, so hidden and disabled sets are already applied when values are filled.
        /// </summary>
        public void DisplayPage(bool subscribeToSerachBarEvents = true)
        {
            if (_isDisplayed)
                return;

            StaticButtons = new List<CustomButtonModel>();

            // Example: in read-only mode with update and delete rights the footer is [Bearbeiten,
            // Löschen]; for a new record in edit mode without delete rights it is [Speichern].
            if (CanUpdateModel())
            {
                if (_isReadOnlyMode)
                {
                    var editItem = new CustomButtonModel(LangHelper.T("1242#Bearbeiten"),
                        "CyroTix.Mobile.Resources.Actionbar-Edit-Button.png", EditTap);
                    StaticButtons.Add(editItem);
                }
                else
                {
                    var saveBtn = new CustomButtonModel(LangHelper.T("798#Speichern"),
                        "CyroTix.Mobile.Resources.save.png", SaveTap);
                    StaticButtons.Add(saveBtn);
                }
            }

            CreateFooterView();
            if (RightsSettings.GetRightSettings().CheckTableRight(TableRights.Delete, _model.TableNo))
            {
                var cardDeleteButton = new CustomButtonModel(LangHelper.T("1695#Löschen"),
                    "CyroTix.Mobile.Resources.card_delete.png",
                    (s, a) =>
                    {
                        // The state is checked again when tapped, because the disabled flag below
                        // reflects only the state at the time the button was built.
                        if (_model.ModelRecord.Type != StateTableType.DeleteState)
                            CardDeleteTap(s, a);
                    });
                if (_model.ModelRecord.Type == StateTableType.DeleteState)
                {
                    cardDeleteButton.Disabled = true;
                }
                StaticButtons.Add(cardDeleteButton);
            }

            if (subscribeToSerachBarEvents)
            {
                SubscribeToSerachBarEvents();
            }

            ContainerPage.UpdateFooter(StaticButtons);

            // False in read-only mode, or when the record is not new and the table lacks the
            // update right.
            var hasUpdatePermission = !BlockFieldsUpdate();

            AddRecordFields(hasUpdatePermission);
            MobileRules.FieldStates(_model.ModelRecord, _model.ObjCatTableNo, _model.TransTableNo,
                _model.FieldStates.HiddenFields, _model.FieldStates.DisabledFields, _model.ChangeRange,
                null, ContainerPage);

            // The change range check runs only for editable cards whose record is a
            // StateTableReader.
            if (hasUpdatePermission && _model.InnerRecord is StateTableReader)
                _model.ChangeRange.Check(null, _model.InnerRecord, true, null, false);

            UpdateCard();
            ShowFieldErrors();
            // Hiding the label exposes the field stack that shares its grid cell.
            _labelLoading.IsVisible = false;
            _isDisplayed = true;
        }

        private bool BlockFieldsUpdate()
        {
            return _isReadOnlyMode || !CanUpdateModel();
        }

        /// <summary>
        /// A new record counts as updatable whatever the table's update right says.
        /// </summary>
        private bool CanUpdateModel()
        {
            return _model.IsNew ||
                   RightsSettings.GetRightSettings().CheckTableRight(TableRights.Update, _model.TableNo);
        }

        /// <summary>
        /// New records return at once, with no confirmation. Otherwise, after the user confirms,
        /// delete and save run in the background, and the result decides whether navigation
        /// follows.
        /// </summary>
        protected async void CardDeleteTap(object sender, EventArgs e)
        {
            if (_model.IsNew)
                return;

            await AnimationHelper.AnimatePress(sender);
            AlertHelper.DisplayAlert(ContainerPage,
                LangHelper.T("4802#Warnung"),
                LangHelper.T("9565#Datensatz wirklich löschen?"),
                LangHelper.T("636#Ja"),
                LangHelper.T("638#Nein"),
                () =>
                {
                    ContainerPage.LoadInBackground(() =>
                        {
                            // Both an exception and a false Save fall through to the warning alert
                            // and return false, so the completion callback does nothing.
                            try
                            {
                                _model.Delete();
                                if (_model.Save())
                                    return true;
                            }
                            catch (Exception ex)
                            {
                                LogWrapper.LogException(ex, "Method: CardDeleteTap");
                            }
                            ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle,
                                UiResource.DisplayMessage.CardDetailSaveChangesFailed,
                                null,
                                UiResource.DisplayMessage.AlertCancelText);
                            return false;
                        }, LangHelper.T("9571#\"{0}\" wird gelöscht", _model.CardName),
                        (deleted) =>
                        {
                            if (!deleted)
                                return;
                            MessagingCenter.Send(_model, "Delete");
                            // When the card sits in a carousel or list for the same table, no back
                            // navigation happens after the broadcast.
                            if (NavigationHelper.IsPageWithinCarousel(ContainerPage, out var m) &&
                                m == _model.TableNo)
                            {
                                return;
                            }

                            if (NavigationHelper.IsPageWithinList(ContainerPage, out var n) && n == _model.TableNo)
                            {
                                return;
                            }

                            NavigationHelper.Back(ContainerPage);
                        });
                },
                () => { });
        }

        /// <summary>
        /// The background step only returns the existing model, so the loading text is shown while
        /// the edit-mode page is created.
        /// </summary>
        private void EditTap(object sender, EventArgs e)
        {
            ContainerPage.LoadInBackground(() => _model, LangHelper.T("8917#Nächster \"{0}\" wird geladen", _model.Key.DefDb().Singular),
                CreateEditModeView);
        }

        /// <summary>
        /// Creates a new instance of the concrete page type by reflection with (page, model,
        /// false). Every derived page therefore needs a public constructor of exactly that shape,
        /// or Activator throws.
        /// </summary>
        private void CreateEditModeView(CardModelAdapter model)
        {
            var type = ContainerPage.GetType();
            var page = (NavPage)Activator.CreateInstance(type, ContainerPage, _model, false);
            NavigationHelper.ShowPage(ContainerPage, () => page);
        }

        /// <summary>
        /// Opens the document page for this record, identified by its change range instance id and
        /// key.
        /// </summary>
        public async void DocumentTap(object s, EventArgs e)
        {
            await AnimationHelper.AnimatePress(s);
            NavigationHelper.ShowPage(ContainerPage,
                () => new DocumentPage(ContainerPage, _model.ChangeRange.InstanceId, _model.Key));
        }

        /// <summary>
        /// Returns true only when the model has no errors, has changes, and Save succeeds; a model
        /// with no changes yields false without saving.
        /// </summary>
        private bool SaveChanges()
        {
            var isSuccess = false;
            if (_model.HasErrors)
                return false;
            if (_model.HasChanges)
                isSuccess = _model.Save();
            return isSuccess;
        }

        /// <summary>
        /// All fields are cleared first, so errors fixed since the last call disappear. Messages
        /// whose field id is not on the card are ignored here.
        /// </summary>
        protected void ShowFieldErrors()
        {
            if (_model == null)
                return;
            foreach (var fieldValue in Fields)
            {
                fieldValue.Value.HideError();
            }
            foreach (var message in _model.Messages())
            {
                var fieldCheckMessage = message.Value;
                if (Fields.TryGetValue(message.Key, out var field))
                {
                    if (fieldCheckMessage.IsError)
                    {
                        field?.ShowError(fieldCheckMessage.FieldToolTip);
                    }
                    else
                    {
                        field?.ShowWarning(fieldCheckMessage.FieldToolTip);
                    }
                }
            }
        }

        /// <summary>
        /// Shows save errors that have no field id, or whose field is not on the card. Example:
        /// errors for field 5 (on the card) and for no field produce an alert with only the second
        /// message; if none remain, a generic hint appears.
        /// </summary>
        private void ShowNonFieldErrors()
        {
            // The && binds tighter than ||, so this returns when the model is null, or when it has
            // neither changes nor save errors.
            if (_model == null || !_model.HasChanges && !_model.HasSaveErrors)
                return;

            var saveErrors  = _model.ChangeRange.SaveErrors
                .Where(x => !x.FId.HasValue || !Fields.ContainsKey(x.FId ?? 0))
                .Select(x => x.Message);

            var errors = string.Join("\n\n", saveErrors);
            if (!string.IsNullOrEmpty(errors))
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertErrorTitle, errors,
                    null, UiResource.DisplayMessage.AlertCancelText);
            else
                ContainerPage.ShowAlert(LangHelper.T("9585#Beim Speichern sind Fehler aufgetreten, bitte überprüfen Sie die Eingaben."));
        }

        /// <summary>
        /// Walks the view definition in order: a separator opens a group, and each field goes into
        /// the open group or, before any separator, directly into the card stack.
        /// </summary>
        private void AddRecordFields(bool hasUpdatePermission)
        {
            Fields = new Dictionary<int, EntryFieldContainer>();
            _model.RefreshEvent = (source, _) =>
            {
                // Marshalled to the main thread so the refresh updates controls there, whichever
                // thread raises the event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateCard();
                    ShowFieldErrors();
                });
            };
            FieldGroupContainer currentWrapper = null;
            StackLayout currentWrapperContent = null;
            //Add all fields from current view
            foreach (var element in MobileView.Fields)
            {
                switch(element)
                {
                    case MobileSeparator groupElement:
                        StartSeparatedGroup(ref currentWrapper, ref currentWrapperContent, groupElement);
                        break;
                    case MobileField fieldElement:
                        var fieldLabel = new FieldLabel(fieldElement.Field.Name);
                        var blockFieldsUpdate = BlockFieldsUpdate();
                        var fieldEntryBar = new EntryFieldSeparatorLine
                        {
                            IsFieldUpdatingBlocked = blockFieldsUpdate
                        };
                        // Both flags come from the same rights and mode checks, so the control is
                        // read-only exactly when BlockFieldsUpdate is true.
                        var container = UiControlFactory.CreateByField(_model, fieldElement, !hasUpdatePermission || blockFieldsUpdate, fieldEntryBar);
                        var view = container as View;
                        // Focus on any field raises this card's Active event, with the card itself
                        // as sender.
                        container.FieldEntry.Active += (sender, arg) =>
                        {
                            Active?.Invoke(this, new FocusEventArgs(this, true));
                        };
                        // Fields is keyed by Field.FId, the same id UpdateCard and SetViewContents
                        // use to look entries up.
                        Fields[fieldElement.Field.FId] = container;
                        var wrapper = new LabelFieldStack(fieldLabel, view);
                        container.FieldEntry.Card = this;
                        container.FieldEntry.ParentControl = wrapper;

                        // currentWrapperContent is always set together with currentWrapper, so it
                        // is non-null here.
                        if (currentWrapper != null)
                            currentWrapperContent.Children.Add(wrapper);
                        else
                            _cardFields.Children.Add(wrapper);
                        break;
                }
            }
            //finish current content wrapper
            FinalizeSeparatedGroup(currentWrapper, currentWrapperContent);
        }

        /// <summary>
        /// Closes the previous group, then adds the new group header to the card at once; its body
        /// is attached only when the group is finalized. The ref parameters update the caller's
        /// loop state.
        /// </summary>
        private void StartSeparatedGroup(ref FieldGroupContainer currentWrapper, ref StackLayout currentWrapperContent, MobileSeparator groupElement)
        {
            FinalizeSeparatedGroup(currentWrapper, currentWrapperContent);
            //create wrapper
            currentWrapper = new FieldGroupContainer(groupElement.Name)
            {
                IsFieldsUpdatingBlocked = BlockFieldsUpdate()
            };
            _cardFields.Children.Add(currentWrapper);
            //create new content
            currentWrapperContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, UiConst.FieldGroupBottomPadding)
            };
        }

        /// <summary>
        /// Does nothing when no group is open, for example when the view starts with fields and has
        /// no separators.
        /// </summary>
        private static void FinalizeSeparatedGroup(DropDownFrame currentWrapper, StackLayout currentWrapperContent)
        {
            if (currentWrapper != null)
                currentWrapper.BodyContent = currentWrapperContent;
        }

        /// <summary>
        /// For each field on the card, it takes the value from the model, disables it if listed in
        /// DisabledFields, and shows or hides its label wrapper. This method never re-enables a
        /// field. Any exception is logged and swallowed, which can leave the card partly updated.
        /// </summary>
        private void UpdateCard()
        {
            var mobileView = DefUtils.DefView(_model.TableNo).MobileView;
            EntryFieldContainer field = null;
            try
            {
                foreach (var element in mobileView.Fields)
                {
                    switch(element)
                    {
                        case MobileField fieldElement:
                            var key = fieldElement.Field.FId;
                            // TryGetValue resets field to null for a missing id, so a value from
                            // an earlier iteration is not reused.
                            Fields?.TryGetValue(key, out field);
                            if (field != null)
                            {
                                field.FieldEntry.SetValueFromModel(_model);
                                if (_model.FieldStates.DisabledFields.Contains(key))
                                    field.FieldEntry.IsEditable = false;
                                field.FieldEntry.ParentControl.IsVisible = !_model.FieldStates.HiddenFields.Contains(key);
                            }
                            break;
                    }
                }
                // Formula-based display texts are refreshed after the plain values.
                SetViewContents();
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "Method: UpdateCard");
            }
        }

        /// <summary>
        /// On UWP, SetFocusedFieldValue runs in the background first and Save is called only after
        /// it finishes; other platforms save directly.
        /// </summary>
        public void SaveChangesSequence(SaveChangesResultContainer saveChangesResultContainer = null)
        {
            if (Device.RuntimePlatform == Device.UWP)
            {
                ContainerPage.LoadInBackground(() =>
                {
                        SetFocusedFieldValue(_model);
                }, "", () =>
                        {
                            Save(saveChangesResultContainer);
                        });
                return;
            }
            Save(saveChangesResultContainer);
        }

        /// <summary>
        /// Navigating to a card page that shares this model's change range instance continues with
        /// no prompt.
        /// </summary>
        public virtual void ShowSaveChanges(INavigatable toShow, Action continueNavigation)
        {
            if (toShow is CardPageAdapter page && page.Model.ChangeRange.InstanceId == InnerModel.ChangeRange.InstanceId)
            {
                continueNavigation();
                return;
            }

            if (Device.RuntimePlatform == Device.UWP)
            {
                SetFocusedFieldValue(_model);
                ShowMessage();
                return;
            }

            ShowMessage();

            // Yes saves if there are no errors and then continues; No discards in the background
            // and then continues; Abbrechen does nothing, so navigation stops. Without changes,
            // navigation continues at once.
            void ShowMessage()
            {
                if (_model.HasChanges)
                    AlertHelper.DisplayThreebuttonDialog(
                        LangHelper.T("4802#Warnung"),
                        LangHelper.T("8865#Sie haben ungespeicherte Änderungen. Sollen sie gespeichert werden?"),
                        LangHelper.T("636#Ja"),
                        LangHelper.T("638#Nein"),
                        LangHelper.T("358#Abbrechen"),
                        () =>
                        {
                            // With errors, the errors are shown and navigation does not continue.
                            if (_model.HasErrors)
                            {
                                ShowFieldErrors();
                                return;
                            }

                            ContainerPage.LoadInBackground(() => SaveChanges(),
                                LangHelper.T("9570#Speichere Änderungen"),
                                (res) =>
                                {
                                    if (res)
                                    {
                                        MessagingCenter.Send(_model, "Save");
                                        continueNavigation?.Invoke();
                                    }
                                    else
                                        ShowFieldErrors();
                                });
                        },
                        () =>
                        {
                            ContainerPage.LoadInBackground(() =>
                            {
                                _model?.DiscardChanges();
                            }, LangHelper.T("9930#Verwerfe Änderungen"),() =>
                            {
                                continueNavigation?.Invoke();
                            });
                        }
                    );
                else
                    continueNavigation();
            }
        }

        /// <summary>
        /// Collects every catalog entry whose card-field definition has a View formula and resolves
        /// them all in one IFilterApi call for this record and change range. Each result is matched
        /// back by field id and formula text and written to the entry's ViewText.
        /// </summary>
        private void SetViewContents()
        {
            var fieldsToParse = new List<FieldFormula>();
            var defView = DefUtils.DefView(_model.TableNo).CardView;
            foreach (var fieldValue in Fields)
            {
                if (fieldValue.Value.FieldEntry is CatalogEntry cardField)
                {
                    var field = defView.AllCardFields.FirstOrDefault(f => f.FId == cardField.Field.FId);
                    if (field?.View == null)
                    {
                        continue;
                    }

                    fieldsToParse.Add(new FieldFormula
                    {
                        IsDrawnField = false,
                        FId = cardField.Field.FId,
                        Formula = field.View
                    });
                }
            }

            // With no formulas on the card, no server call is made.
            if (!fieldsToParse.Any())
                return;

            ParsedFieldFormula[] parsedFields;
            parsedFields = CallableFactory.Call<IFilterApi>()
                .LoadParsedFieldFormels(_model.ModelRecord.Key, fieldsToParse, _model.ChangeRange.InstanceId);
            if (!fieldsToParse.Any() && (parsedFields == null || !parsedFields.Any()))
                return;

            foreach (var fieldToParse in fieldsToParse)
            {
                var res = parsedFields?.FirstOrDefault(formelval =>
                    formelval.FId == fieldToParse.FId && formelval.Formular == fieldToParse.Formula);
                if (res == null) continue;
                var cardField = Fields.FirstOrDefault(f => f.Value.FieldEntry.Field.FId == fieldToParse.FId).Value
                                    .FieldEntry as CatalogEntry;
                var defField =
                    defView.AllCardFields.FirstOrDefault(f => cardField != null && f.FId == cardField.Field.FId);
                // Re-checks the formula against the definition, so a result is applied only while
                // the definition still holds the formula that was sent.
                if (defField?.View?.ToString() != fieldToParse.Formula)
                {
                    continue;
                }

                if (cardField != null)
                {
                    cardField.ViewText = res.Result;
                }
            }
        }

        /// <summary>
        /// Stops at the first entry that reports it handled the focused value.
        /// </summary>
        private void SetFocusedFieldValue(CardModelAdapter model)
        {
            foreach (var field in Fields.Values)
            {
                if (field.FieldEntry.SetFocusedFieldValue())
                    break;
            }
        }

        /// <summary>
        /// In batch use, a non-null container collects the results, and both the "no changes" alert
        /// and the "Save" broadcast are skipped. Errors found before or after saving are moved to
        /// messages and shown on fields and in an alert.
        /// </summary>
        protected virtual void Save(SaveChangesResultContainer saveChangesResultContainer)
        {
            if (_model.HasErrors)
            {
                _model.TransferSaveFieldErrorsToMessages();
                ShowFieldErrors();
                ShowNonFieldErrors();
                return;
            }

            if (!_model.HasChanges)
            {
                if (null == saveChangesResultContainer)
                    ContainerPage.ShowAlert(LangHelper.T("8861#Es gibt keine Änderung zu speichern"));
                return;
            }

            ContainerPage.LoadInBackground(() => SaveChanges(),
                LangHelper.T("9570#Speichere Änderungen"),
                isSuccess =>
                {
                    if (isSuccess)
                    {
                        ContainerPage.Header.Title = _model.CardName;
                        saveChangesResultContainer?.AddResult(new SaveChangesResult(_model.CardName, _model.InnerRecord.Key.UniqueId , true, null));
                        if (saveChangesResultContainer == null)
                        {
                            MessagingCenter.Send(_model, "Save");
                        }

                        // A true result from the subclass hook ends the flow here, with no back
                        // navigation.
                        if (SimpleSave(saveChangesResultContainer))
                            return;
                        
                        NavigationHelper.Back(ContainerPage);

                        // After going back, a carousel page is shown only if the previous page is
                        // not already a carousel or list for this table.
                        if (NavigationHelper.IsPageWithinCarousel(ContainerPage.Previous, out var m) &&
                            m == _model.TableNo)
                        {
                            return;
                        }

                        if (NavigationHelper.IsPageWithinList(ContainerPage.Previous, out var n) && n == _model.TableNo)
                        {
                            return;
                        }

                        NavigationHelper.ShowPage(ContainerPage.Previous, CreateCarouselPage());
                    }
                    else
                    {
                        _model.TransferSaveFieldErrorsToMessages();
                        ShowFieldErrors();
                        ShowNonFieldErrors();
                    }
                });
        }

        #endregion

        #region "Events"

        /// <summary>
        /// Raised when any field on the card becomes active, with this card as sender and a focused
        /// FocusEventArgs.
        /// </summary>
        public event EventHandler<FocusEventArgs> Active;

        #endregion
    }
}
