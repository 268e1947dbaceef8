/*
 * Base for pages that show several card models at once, stacking each card's view in a collapsible
 * group inside one vertical layout. DisplayPage rebuilds the views from the list model. A card
 * becomes the current one when its header is tapped, when it raises Active, or as the first entry
 * after a rebuild. SelectSubView then highlights it, syncs the page model's current record, shows
 * the card and refreshes the footer. Members taking a card id search the view map by record unique
 * id, so derived classes can expand, mark or retitle a single card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.DropDown;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Xamarin.Forms;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Mobile.Helper.UI;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using ZalroNor.Context;
using CyroTix.Toolkit.Consts;
using static CyroTix.Mobile.UI.Settings.UiConst;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// This class implements the logic and navigation between
    /// IContentViews, that are of type CardViewAdapter. The cards
    /// must be provided as a CardListModelAdapter.
    /// </summary>
    public abstract class CardListViewAdapter : ContentView, IContentView, ICardView
    {
        /// <summary>
        /// Vertical stack holding one collapsible wrapper per card; it is the page's content.
        /// </summary>
        private readonly StackLayout _viewLayout;
        protected readonly CardListModelAdapter _model;
        private readonly IList<int> _headerFids;
        /// <summary>
        /// Selected card; it stays null until a first card is selected, so GetControl and
        /// ExtendedRuleContext need a selection before they are called.
        /// </summary>
        protected ICardView CurrentActiveView;

        public event EventHandler<FocusEventArgs> Active;

        public abstract void SaveChangesSequence(SaveChangesResultContainer saveChangesResultContainer = null);
        public abstract void AddSaveErrorResult(SaveChangesResultContainer saveChangesResultContainer);
        public abstract void ShowSaveChanges(INavigatable toShow, Action continueNavigation);

        /// <summary>
        /// True only until the first card is shown, so only that first DisplayPage call on a sub
        /// view asks it to subscribe to search bar events.
        /// </summary>
        private bool _subscribeToSerachBarEvents = true;

        /// <summary>
        /// Maps each card view to the wrapper that shows it; it is rebuilt on every DisplayPage and
        /// serves every lookup by card id.
        /// </summary>
        protected readonly Dictionary<ICardView, FieldGroupContainer> _viewToFieldGroup =
            new Dictionary<ICardView, FieldGroupContainer>();

        /// <summary>
        /// Builds the layout; the protected constructor chains here so the layout exists before the
        /// fields are set.
        /// </summary>
        private CardListViewAdapter()
        {
            _viewLayout = new StackLayout()
            {
                Spacing = 8,
                BackgroundColor = UiConst.GroupGapColor,
                Padding = new Thickness(0, 8, 0, 8)
            };
            
            Content = _viewLayout;
        }

        protected CardListViewAdapter(CardListModelAdapter model, NavPage containerPage, IList<int> headerFids) : this()
        {
            _model = model;
            ContainerPage = containerPage;
            _headerFids = headerFids;
        }

        public NavPage ContainerPage { get; set; }


        /// <summary>
        /// Returns a new empty list on every read, so the list page adds no buttons of its own.
        /// </summary>
        public List<CustomButtonModel> StaticButtons {
            get
            {
                return new List<CustomButtonModel>();
            }
        }

        public ICardModel InnerModel
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// Forwarded to the selected card.
        /// </summary>
        public IFieldControl GetControl(int fId)
        {
            return CurrentActiveView.GetControl(fId);
        }

        /// <summary>
        /// Adds the selected card's change range and record to the rule context under their rule
        /// argument names.
        /// </summary>
        public void ExtendedRuleContext(IAppContext env)
        {
            env.Add(CurrentActiveView.InnerModel.ChangeRange, RuleArgNames.ChangeRange);
            env.Add(CurrentActiveView.InnerModel.ModelRecord, RuleArgNames.CurrentRecord);
        }

        public void CustomMenu()
        {
            CurrentActiveView?.CustomMenu();
        }

        /// <summary>
        /// Disposes the inner models of the current views, clears layout and map, then creates one
        /// view per card model according to its type and wraps it in a collapsed group before
        /// selecting the first card. Any other model type throws NotSupportedException.
        /// </summary>
        public void DisplayPage(bool subscribeToSerachBarEvents = true)
        {
            // Dispose all old under the hood ICardModels (but not per Record given as param)
            foreach (var kvp in _viewToFieldGroup) {
                kvp.Key.InnerModel.Dispose();
            }

            _viewLayout.Children.Clear();
            _viewToFieldGroup.Clear();

            // Regenerate the new views with the updated model
            foreach (var cardModel in _model.ModelList)
            {
                CardViewAdapter subView;

                // Each supported type gets its own view class with a white background and a bottom
                // padding of 8.
                if (cardModel is ObjCatModel objCatModel)
                {
                    var objCatView = new CardObjCatView(objCatModel, ContainerPage, false);
                    objCatView.Content.BackgroundColor = Color.White;
                    objCatView.Padding = new Thickness(0, 0, 0, 8);
                    subView = objCatView;
                }
                else if (cardModel is TransModel transModel)
                {
                    var transView = new CardTransView(transModel, ContainerPage, false);
                    transView.Content.BackgroundColor = Color.White;
                    transView.Padding = new Thickness(0, 0, 0, 8);
                    subView = transView;
                }
                else if (cardModel is UTransModel uTransModel)
                {
                    var uTransView = new CardUTransView(uTransModel, ContainerPage, false);
                    uTransView.Content.BackgroundColor = Color.White;
                    uTransView.Padding = new Thickness(0, 0, 0, 8);
                    subView = uTransView;
                }
                else
                {
                    throw new NotSupportedException($"models of type: {cardModel.GetType()} are not supported in listview yet");
                }

                subView.Active += SubView_Active;

                var subViewWrapper = new FieldGroupContainer(GetTitle(cardModel),
                    new DropDownFrameHeader(new CardListViewFieldGroupHeaderContent()));

                subViewWrapper.Header.SetCollapseSwitch();
                // Tapping a header both toggles its collapsed state and makes that card the
                // selected one.
                subViewWrapper.Header.HeaderTappedEventHandler = (s, e) =>
                {
                    subViewWrapper.Header.Toggle();

                    SelectSubView(subView);
                };

                _viewToFieldGroup[subView] = subViewWrapper;

                subViewWrapper.BodyContent = subView;

                // Groups start collapsed; ExpandGroup opens single ones later.
                subViewWrapper.IsCollapsed = true;

                _viewLayout.Children.Add(subViewWrapper);
            }

            // CurrentActiveView still refers to a view from before the rebuild, which is not among
            // the new views, so the first new card always passes the re-selection check in
            // SelectSubView.
            ActivateFirstCard();
        }

        /// <summary>
        /// Recomputes the header title of the card with this id; an unknown id yields the default
        /// pair, whose null wrapper makes this a no-op.
        /// </summary>
        protected void UpdateHeaderTitle(Guid cardId)
        {
            var match = _viewToFieldGroup.FirstOrDefault(kvp => kvp.Key.InnerModel.ModelRecord.Key.UniqueId == cardId);

            if (match.Value != null)
            {
                match.Value.Title = GetTitle(match.Key.InnerModel);
            }
        }

        /// <summary>
        /// Asks the matching card's model to refresh its UI; with no match nothing happens.
        /// </summary>
        protected void UpdateUi(Guid cardId)
        {
            var match = _viewToFieldGroup.FirstOrDefault(kvp => kvp.Key.InnerModel.ModelRecord.Key.UniqueId == cardId);

            if (match.Value != null)
            {
                match.Key.InnerModel.UiRefresh();
            }
        }

        /// <summary>
        ///     Creates the heading for the header from the fids in _HeaderFids. If there is no heading for the header 
        ///     (determind bei _HeaderFids) then CardName is used.
        /// </summary>
        private string GetTitle(ICardModel m)
        {
            // With header fids 10 and 20, values "Smith" and "42" give "Smith • 42". A null or
            // empty value is skipped, so an empty value and "42" give "42". If no fid yields text,
            // the card name is used.
            var title = string.Empty;
                
            if (_headerFids == null ||!_headerFids.Any())
            {
                title = m.CardName;
            }
            else
            {
                // Field values are read through the reader retrieved from the card's record key.
                StateTableReader reader = m.ModelRecord.Key.Retrieve();
                foreach(int fid in _headerFids)
                {
                    var val = reader.Value<object>(null, fid, null);
                    if(val != null && val.ToString() != string.Empty)
                    {
                        if(title == string.Empty)
                        {
                            title += val.ToString();
                        }
                        else
                        {
                            title = title + " • " + val;
                        }
                    }
                }
            }

            return !string.IsNullOrEmpty(title) ? title : m.CardName;
        }

        /// <summary>
        /// Selects the first entry the map enumerates, if there is one.
        /// </summary>
        private void ActivateFirstCard()
        {
            if (_viewToFieldGroup.Count > 0)
            {
                var firstFieldGroupKey = _viewToFieldGroup.First().Key;
                SelectSubView(firstFieldGroupKey);
            }
        }

        /// <summary>
        /// When a sub view raises Active, the event is passed on with this list as the focused
        /// element and the sender card becomes selected; senders that are not card views are
        /// ignored.
        /// </summary>
        private void SubView_Active(object sender, FocusEventArgs e)
        {
            var activeView = sender as ICardView;
            var activeSubView = activeView as View;

            if (activeView == null || activeSubView == null)
            {
                return;
            }

            Active?.Invoke(sender, new FocusEventArgs(this, true));

            SelectSubView(activeView);
        }

        /// <summary>
        /// Re-selecting the current card does nothing. Otherwise the highlight moves and the new
        /// card is recorded and shown, and the footer is rebuilt for it. The search bar
        /// subscription is requested only on the first call.
        /// </summary>
        private void SelectSubView(ICardView activeView)
        {
            if (CurrentActiveView == activeView)
            {
                return;
            }

            UpdateSubviewWrapperHighlightedStates(CurrentActiveView, activeView);
            CurrentActiveView = activeView;

            // Keeps the list model's current record in step with the selected card, but only when
            // the page is a card page holding a list model.
            if (ContainerPage is CardPageAdapter cardPage)
            {
                if (cardPage.Model is CardListModelAdapter listModel)
                {
                    listModel.SetCurrentByRecord(activeView.InnerModel.ModelRecord);
                }
            }

            activeView.DisplayPage(_subscribeToSerachBarEvents);
            _subscribeToSerachBarEvents = false;

            UpdateFooterButtons();
        }

        /// <summary>
        /// Updates the page's footer buttons according to
        /// <c>CustomButtonModel</c>s returned by 
        /// <c>GetCustomButtons</c> method call.
        /// </summary>
        /// <param name="rowButtonCount">Defaults to 3 buttons
        /// per row.</param>
        protected virtual void UpdateFooterButtons(int rowButtonCount = 3)
        {
            // Only CardViewAdapter cards provide footer buttons; otherwise the footer is left as
            // it is.
            if (CurrentActiveView is CardViewAdapter activeView)
            {
                var buttons = GetCustomButtons(activeView);
                ContainerPage.UpdateFooter(buttons, rowButtonCount);
            }
        }

        /// <summary>
        /// Produces a list of View (the top stack) footer buttons which are available for
        /// the specified CardViewAdapter.
        /// </summary>
        /// <returns>A list of CustomButtonModel models to be transformed in general footer
        /// template buttons.</returns>
        protected virtual List<CustomButtonModel> GetCustomButtons(CardViewAdapter cardViewAdapter)
        {
            return cardViewAdapter.StaticButtons;
        }

        /// <summary>
        /// Expands corresponding header body group to display a group with specified
        /// <c>cardId</c>
        /// </summary>
        /// <param name="cardId">Corresponding model's card Uid represented by the model to
        /// expand</param>
        protected void ExpandGroup(Guid cardId)
        {
            // Only the first group whose card has this id is expanded.
            foreach(var kvp in _viewToFieldGroup)
            {
                if (kvp.Key.InnerModel.ModelRecord.Key.UniqueId == cardId)
                {
                    kvp.Value.IsCollapsed = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Determines the header's body group which contains the
        /// corresponding card id and show warning sign.
        /// </summary>
        /// <param name="cardId">Card Uid represented by the corresponding model</param>
        protected void ShowWarningSign(Guid cardId)
        {
            UpdateWarningSignState(cardId, isVisible: true);
        }

        /// <summary>
        /// Determines the header's body group which contains the
        /// corresponding card id and hides warning sign.
        /// </summary>
        /// <param name="cardId">Card Uid represented by the corresponding model</param>
        protected void HideWarningSign(Guid cardId)
        {
            UpdateWarningSignState(cardId, isVisible: false);
        }

        /// <summary>
        /// Toggles the error image on the first card with this id, provided its header content is
        /// the list's own header type.
        /// </summary>
        private void UpdateWarningSignState(Guid cardId, bool isVisible)
        {
            foreach (var kvp in _viewToFieldGroup)
            {
                if (kvp.Key.InnerModel.ModelRecord.Key.UniqueId == cardId)
                {
                    if (kvp.Value.Header.Content is CardListViewFieldGroupHeaderContent contentContainer)
                    {
                        contentContainer.IsErrorImageVisible = isVisible;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Lowlights the previous card's wrapper if it is still in the map, then highlights the new
        /// one's.
        /// </summary>
        private void UpdateSubviewWrapperHighlightedStates(ICardView currentlyActiveView, ICardView activatingView)
        {
            if (currentlyActiveView != null &&
                _viewToFieldGroup.TryGetValue(currentlyActiveView, out var activeWrapper))
            {
                activeWrapper.LowLight();
            }

            if (_viewToFieldGroup.TryGetValue(activatingView, out var newFieldGroupWrapper))
            {
                newFieldGroupWrapper.Highlight();
            }
        }
    }


}
