 /*
  * Shows a list of cards as one page and adds a Save All workflow on top of the adapter base
  * class. The constructor subscribes to Save and Delete messages for cards of the same table. A
  * saved card already in the list gets its warning cleared and its title refreshed. A newly
  * created card is appended and the whole list is rebuilt, and a deleted one is removed before
  * rebuilding. Save All and the leave-page prompt collect changed cards from the base class's view
  * map, hand each one a shared result container, and report the combined outcome through
  * OnSaveChangeSequencesComplete, while Dispose removes both message subscriptions.
  */
 using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Controls.DropDown;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using ZalroNor.Context;
using CyroTix.Mobile.UI.Settings;
using System;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper.UI;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public class CardListView : CardListViewAdapter, IDisposable
    {
        public CardListView(CardListModelAdapter model, NavPage page, IList<int> headerFids) : base(model, page, headerFids)
        {
            page.Title = model.Title;

            // Messages from cards of other tables are ignored, and a listed card is matched by its
            // record's unique id rather than by reference.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Save", (savedModelAdapter) =>
            {
                if (savedModelAdapter.TableNo != model.TableNo)
                {
                    return;
                }
                
                var match = model.ModelList.FirstOrDefault(c => c.ModelRecord.Key.UniqueId ==
                    savedModelAdapter.Key.UniqueId);

                if (match != null)
                {
                    HideWarningSign(savedModelAdapter.InnerRecord.Key.UniqueId);
                    UpdateHeaderTitle(savedModelAdapter.InnerRecord.Key.UniqueId);
                    
                    // The message can carry a different adapter instance for the same record; the
                    // listed card's UI is then refreshed, whereas the same instance already shows
                    // its own values.
                    if (savedModelAdapter != match)
                    {
                        UpdateUi(match.ModelRecord.Key.UniqueId);
                    }
                }
                else
                {
                    // Creation saved
                    var alert = LangHelper.T("8853#Ihre Änderungen an {0} sind erfolgreich gespeichert.", savedModelAdapter.CardName);

                    // No listed card has this id, so the save came from a newly created card; it
                    // is appended and the list is rebuilt so it gets its own view and header,
                    // which also selects the first card again.
                    model.ModelList.Add(savedModelAdapter);
                    
                    DisplayPage();
                    
                    ContainerPage.ShowAlert(alert);
                }
            });

            // Removal is by unique id, and the rebuild that follows disposes the inner models of
            // the old views.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Delete", (deletedModelAdapter) =>
            {
                if (deletedModelAdapter.TableNo != model.TableNo)
                {
                    return;
                }
                
                var match = model.ModelList.FirstOrDefault(m => m.ModelRecord.Key.UniqueId == 
                deletedModelAdapter.ModelRecord.Key.UniqueId);
                
                model.ModelList.Remove(match);
                
                DisplayPage();
            });
        }

        protected override List<CustomButtonModel> GetCustomButtons(CardViewAdapter cardViewAdapter)
        {
            var buttons = base.GetCustomButtons(cardViewAdapter);

            // GetCustomButtons is sometimes called multiple times, no duplicates should show in the footer
            var isAlreadyCustomButtonModel = buttons.Count >= 2 && 
                buttons[1].Action == OnSaveAllTapped;

            if (!isAlreadyCustomButtonModel)
            {
                // Save All sits at index 1, and the check above inspects exactly that slot, so
                // both must stay in step.
                buttons.Insert(1, new CustomButtonModel(
                        LangHelper.T("9965#Alle speichern"),
                        "CyroTix.Mobile.Resources.save_all.png",
                        OnSaveAllTapped)
                );
            }

            return buttons;
        }

        /// <summary>
        /// With no unsaved changes in any card, navigation continues at once. Otherwise three
        /// callbacks are passed to the dialog. The first marks cards with errors or saves,
        /// continuing only if no change range still has changes afterwards. The second continues
        /// under the same condition without saving. The third discards each card adapter's changes
        /// in the background and then always continues.
        /// </summary>
        public override void ShowSaveChanges(INavigatable toShow, Action continueNavigation)
        {
            if (_model.ModelList.Any(model => model.HasChanges))
            {
                AlertHelper.DisplayThreebuttonDialog(
                    LangHelper.T("4802#Warnung"),
                    LangHelper.T("8865#Sie haben ungespeicherte Änderungen. Sollen sie gespeichert werden?"),                    
                    LangHelper.T("636#Ja"),
                    LangHelper.T("638#Nein"),
                    LangHelper.T("358#Abbrechen"),
                    () =>
                    {
                        if (_model.HasErrors)
                        {
                            ShowSaveErrors();
                        }
                        else
                        {
                            // SaveAll starts the saves right away and returns a wait on their
                            // completion, which LoadInBackground receives as its action.
                            ContainerPage.LoadInBackground(
                                SaveAll(),
                                LangHelper.T("9570#Speichere Änderungen"), 
                                () =>
                                {
                                    // If any card still reports changes after saving, navigation
                                    // is not continued.
                                    if (!_model.ModelList.Any(model => model.ChangeRange.HasChanges))
                                    {
                                        continueNavigation();
                                    }
                                }
                            );
                        }
                    },
                    () =>
                    {
                        if (!_model.ModelList.Any(model => model.ChangeRange.HasChanges))
                        {
                            continueNavigation();
                        }
                    },
                    () => ContainerPage.LoadInBackground(
                        () =>
                        {
                            _model?.ModelList.ForEach((model) =>
                            {
                                if (model is CardModelAdapter modelAdapter)
                                {
                                    modelAdapter.DiscardChanges();
                                }
                            });
                        },
                        LangHelper.T("9930#Verwerfe Änderungen"),
                        () => continueNavigation?.Invoke())
                );
            }
            else
            {
                continueNavigation();
            }
        }

        /// <summary>
        /// The list takes no part in a shared save sequence as a single card; SaveAll drives each
        /// sub-card's own SaveChangesSequence instead, so both container hooks stay empty.
        /// </summary>
        public override void SaveChangesSequence(SaveChangesResultContainer saveChangesResultContainer = null)
        {
        }

        public override void AddSaveErrorResult(SaveChangesResultContainer saveChangesResultContainer)
        {
        }

        protected override void UpdateFooterButtons(int rowButtonCount = 3)
        {
            // Ignores the requested count and always lays out four buttons per row, since the
            // footer carries the extra Save All button.
            base.UpdateFooterButtons(4);
        }

        /// <summary>
        /// Validation errors take precedence: cards with errors are only marked and nothing is
        /// saved. Otherwise changed cards are saved, and with no changes only a notice is shown.
        /// </summary>
        private async void OnSaveAllTapped(object sender, EventArgs eventArgs)
        {
            await AnimationHelper.AnimatePress(sender);
                        
            if (_model.HasErrors)
            {
                ShowSaveErrors();
            }
            else if(_model.ModelList.Any(model => model.ChangeRange.HasChanges))
            {
                SaveAll();
            }
            else
            {
                ContainerPage.ShowAlert(LangHelper.T("8861#Es gibt keine Änderung zu speichern"));
            }
        }

        /// <summary>
        /// Collects every card whose change range has changes and starts each one's save sequence
        /// with one shared container created for that count. The container's callback shows the
        /// combined result and completes the task. The returned Action is that task's Wait, so
        /// whoever runs it blocks until the callback has fired. Example: five cards with two
        /// changed give a container for two and two save sequences.
        /// </summary>
        private Action SaveAll()
        {
            var cardsToSave = new List<ICardView>();
            
            foreach (var kvp in _viewToFieldGroup)
            {
                var cardView = kvp.Key;

                if (cardView.InnerModel.ChangeRange.HasChanges)
                {
                    cardsToSave.Add(cardView);
                }
            }

            var completionSource = new TaskCompletionSource<object>();
            var container = new SaveChangesResultContainer(cardsToSave.Count, (saveResultContainer) =>
            {
                OnSaveChangeSequencesComplete(saveResultContainer);
                completionSource.TrySetResult(null);
            });

            foreach (var card in cardsToSave)
            {
                card.SaveChangesSequence(container);
            }

            return completionSource.Task.Wait;
        }
        /// <summary>
        /// Each card with validation errors gets a failed result in the container, so the
        /// affected cards are expanded and marked once all have reported.
        /// </summary>
        private Action ShowSaveErrors()
        {
            var cardsToSave = GetCardViewsWithErrors();

            var completionSource = new TaskCompletionSource<object>();
            var container = new SaveChangesResultContainer(cardsToSave.Count, (saveResultContainer) =>
            {
                OnSaveChangeSequencesComplete(saveResultContainer);
                completionSource.TrySetResult(null);
            });

            foreach (var card in cardsToSave)
            {
                // No save runs here: each card with errors adds a failed result built only from
                // its name and id, so the completion expands and marks those cards and shows the
                // general error notice.
                container.AddResult(new SaveChangesResult(card.InnerModel.CardName, card.InnerModel.ModelRecord.Key.UniqueId, false));
            }
            
            return completionSource.Task.Wait;
        }

        /// <summary>
        /// Only inner models that are CardModelAdapter can report errors; cards with other model
        /// types are never included.
        /// </summary>
        private List<ICardView> GetCardViewsWithErrors()
        {
            var cardViews = new List<ICardView>();

            foreach(var kvp in _viewToFieldGroup)
            {
                var cardView = kvp.Key;

                if (cardView.InnerModel is CardModelAdapter cardModel && cardModel.HasErrors)
                {
                    cardViews.Add(cardView);
                }
            }

            return cardViews;
        }

        /// <summary>
        /// Walks the results once per completed container. Any failure replaces the success notice
        /// with the error notice, and that card's group is expanded and its warning sign shown.
        /// Failures with a message are joined into one alert as card name and message, separated by
        /// a blank line. For example, failed cards A and B give "A:", its message, an empty line,
        /// then "B:" and its message.
        /// </summary>
        private void OnSaveChangeSequencesComplete(SaveChangesResultContainer saveChangesResultContainer)
        {
            // Without this, marks from an earlier attempt would stay on cards that have now saved
            // without error.
            ResetErrorStates();

            var isAlertForResult = true;
            var detailedResultBuilder = new StringBuilder();
            
            foreach(var result in saveChangesResultContainer)
            {
                if (!result.IsSuccess)
                {
                    isAlertForResult = false;

                    if (result.ErrorMessage != null)
                    {
                        if (detailedResultBuilder.Length > 0)
                        {
                            detailedResultBuilder.Append(Environment.NewLine + Environment.NewLine);
                        }
                        detailedResultBuilder.Append($"{result.CardName}:{Environment.NewLine}{result.ErrorMessage}");
                    }

                    ExpandGroup(result.CardId);
                    ShowWarningSign(result.CardId);
                }
            }

            if (isAlertForResult)
            {
                var alert = LangHelper.T("9964#All Ihre Änderungen sind erfolgreich gespeichert.");
                ContainerPage.ShowAlert(alert);
            }
            else
            {   
                // Show detailed result errors (if they exist)
                if (detailedResultBuilder.Length > 0)
                {
                    AlertHelper.DisplayAlert(
                        ContainerPage,
                        UiResource.DisplayMessage.AlertErrorTitle,
                        detailedResultBuilder.ToString(),
                        noText: UiResource.DisplayMessage.AlertCancelText);
                }
                
                var alert = LangHelper.T("9585#Beim Speichern sind Fehler aufgetreten, bitte überprüfen Sie die Eingaben.");
                ContainerPage.ShowAlert(alert);
            }
        }

        /// <summary>
        /// Clears the warning sign and recomputes the title of every card adapter, using its
        /// InnerRecord id; other model types are left untouched.
        /// </summary>
        private void ResetErrorStates()
        {
            foreach (var m in _model.ModelList)
            {
                if(m is CardModelAdapter modelAdapter)
                {
                    var cardId = modelAdapter.InnerRecord.Key.UniqueId;

                    HideWarningSign(cardId);
                    UpdateHeaderTitle(cardId);
                }
            }
        }

        /// <summary>
        /// Stops this list from reacting to Save and Delete messages once it is discarded, since
        /// both handlers refer to this list and its model.
        /// </summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Save");
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Delete");
        }
    }
}
