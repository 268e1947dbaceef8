/*
 * Shows card records as a swipeable carousel that holds a small window of pages and widens it as
 * the user moves. Init loads the current record and its neighbours, builds up to three pages and
 * selects the current one. Each later change of CurrentPage runs UpdatePages, which treats the
 * outer ends of _downloadedCards as the frontier and adds a page two positions beyond the page
 * being left. Subclasses supply page creation and neighbour lookups, and Save and Delete messages
 * for the same table rebuild the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.Network.Lib.Callable;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card.Carousel
{
    public abstract class CarouselBase : CarouselPage, INavigatable, IDisposable
    {
        /// <summary>
        /// One link of the loaded chain: Prev or Next is null at an end of the records or on the
        /// side a link does not track.
        /// </summary>
        public class PrevCurrNextCardModelAdapterSet
        {
            public CardModelAdapter Prev;
            public CardModelAdapter Current;
            public CardModelAdapter Next;
        }

        protected bool StartInReadOnlyMode;
        /// <summary>
        /// False while Init rebuilds Children and CurrentPage, so those changes neither grow the
        /// window nor call ShowSaveChanges.
        /// </summary>
        private bool _canUpdatePages;
        private bool _isAppeared;
        protected readonly NavPage CurrentContainerPage;

        private CardModelAdapter _cardModelAdapter;
        public int TableNo
        {
            get { return _cardModelAdapter.TableNo; }
        }

        /// <summary>
        /// Ordered left to right: First().Prev and Last().Next are the next records to become pages
        /// on each side.
        /// </summary>
        private List<PrevCurrNextCardModelAdapterSet> _downloadedCards = new List<PrevCurrNextCardModelAdapterSet>();
        private INavigatable _previousPage;
        private readonly HashSet<int> _pendingIndexes = new HashSet<int>();
        /// <summary>
        /// Bumped by each Init; a delayed Android add drops itself when the value it captured no
        /// longer matches.
        /// </summary>
        private int _initGeneration;

        protected CarouselBase(NavPage current, CardModelAdapter cardModelAdapter, bool startInReadOnly = false,
            bool showSavedMessage = false)
        {
            CurrentContainerPage = current;
            StartInReadOnlyMode = startInReadOnly;
            _cardModelAdapter = cardModelAdapter;
            ItemTemplate = new DataTemplate(typeof(CardPageAdapter));
            // The first Init waits for the first appearance and shows the saved notice only when
            // showSavedMessage was set.
            Appearing += (o, e) =>
            {
                if (_isAppeared) return;
                _isAppeared = true;
                string message = null;
                if (showSavedMessage)
                {
                    message = LangHelper.T("8853#Ihre Änderungen an {0} sind erfolgreich gespeichert.", _cardModelAdapter.CardName);
                }
                Init(_cardModelAdapter, message);
            };

            // If the saved record is a loaded link's Current under a different instance, that
            // shown adapter is refreshed; if it is the same instance, nothing happens; if it is
            // not loaded, Init runs with it and the saved notice.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Save", savedModelAdapter =>
            {
                if (savedModelAdapter.TableNo != _cardModelAdapter.TableNo) return;

                string message = LangHelper.T("8853#Ihre Änderungen an {0} sind erfolgreich gespeichert.", savedModelAdapter.CardName);
                PrevCurrNextCardModelAdapterSet setOfModelAdapter = _downloadedCards.FirstOrDefault(c => c.Current.Key.UniqueId == savedModelAdapter.Key.UniqueId);
                if (setOfModelAdapter != null)
                {
                    if (!ReferenceEquals(savedModelAdapter, setOfModelAdapter.Current))
                    {
                        setOfModelAdapter.Current.UiRefresh();
                    }
                }
                else
                {
                    Init(savedModelAdapter, message);
                }
            }, null);

            // Refresh runs first so GetFirstModel sees current data; the carousel restarts at the
            // first record with a deletion notice, or goes back when none is left.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Delete", deletedModelAdapter =>
            {
                if (deletedModelAdapter.TableNo != _cardModelAdapter.TableNo) return;

                Refresh();
                CardModelAdapter first = GetFirstModel(deletedModelAdapter);
                if (first != null)
                {
                    Init(first, LangHelper.T("3423#Datensatz wurde gelöscht"));
                }
                else
                {
                    NavigationHelper.Back((INavigatable) CurrentPage, null);
                }
            }, null);
        }

        private void Init(CardModelAdapter cardModelAdapter, string message = null)
        {
            foreach (PrevCurrNextCardModelAdapterSet setOfModelAdapters in _downloadedCards)
            {
                setOfModelAdapters.Current.Dispose();
            }

            _cardModelAdapter = cardModelAdapter;
            _canUpdatePages = false;
            // The new generation and the cleared pending set make any Android add still queued for
            // the old window discard itself.
            _initGeneration++;
            _pendingIndexes.Clear();
            PrevCurrNextCardModelAdapterSet myModel = GetPrevCurrNextCardModelAdapterSet();

            List<CardModelAdapter> list = new List<CardModelAdapter>();
            if (myModel.Prev != null)
                list.Add(myModel.Prev);

            list.Add(myModel.Current);
            if (myModel.Next != null)
                list.Add(myModel.Next);

            _downloadedCards = new List<PrevCurrNextCardModelAdapterSet>
            {
                myModel
            };

            // index is 0 without a previous record, else 1; for Prev, Current and Next,
            // GetFirstLoadIndexes gives [1, 0, 2], so GetRange(0, 3) builds pages 0 to 2.
            int index = list.FindIndex(c => c.Key.UniqueId == myModel.Current.Key.UniqueId);
            List<int> ints = GetFirstLoadIndexes(list, index);

            Children.Clear();
            foreach (CardModelAdapter obj in list.GetRange(ints.Min(), ints.Count))
            {
                Children.Add(CreateNewPage(obj, list.IndexOf(obj)));
            }

            // Single relies on each page exposing through ICarouselable the index passed to
            // CreateNewPage.
            if (index != 0)
                CurrentPage =
                    Children.Single(p => ((ICarouselable) p).Index == index);

            if (message != null)
                ((NavPage) CurrentPage).ShowAlert(message);

            _canUpdatePages = true;
        }

        protected virtual PrevCurrNextCardModelAdapterSet GetPrevCurrNextCardModelAdapterSet()
        {
            var prevCurrNextSet = CallableFactory.Call<IRecordApi>().GetSetByFIdValue(
                _cardModelAdapter.ModelRecord.Key.DefDbTableNo, 999, _cardModelAdapter.ModelRecord.Key.UniqueId);
            if (prevCurrNextSet?.Current == null)
            {
                throw new Exception($"No cards found");
            }

            PrevCurrNextCardModelAdapterSet cards = new PrevCurrNextCardModelAdapterSet();
            if (prevCurrNextSet.Prev != null)
            {
                CardModelAdapter prevCardModelAdapter = CreateModel(prevCurrNextSet.Prev);
                cards.Prev = prevCardModelAdapter;
            }

            CardModelAdapter currentCardModelAdapter = CreateModel(prevCurrNextSet.Current);
            cards.Current = currentCardModelAdapter;

            if (prevCurrNextSet.Next != null)
            {
                CardModelAdapter nextCardModelAdapter = CreateModel(prevCurrNextSet.Next);
                cards.Next = nextCardModelAdapter;
            }

            return cards;
        }

        protected abstract ContentPage CreateNewPage(CardModelAdapter stateTableRreader, int index);

        protected abstract CardModelAdapter GetPrevModel(CardModelAdapter reader);
        protected abstract CardModelAdapter GetNextModel(CardModelAdapter reader);
        protected abstract CardModelAdapter GetFirstModel(CardModelAdapter reader);

        protected abstract CardModelAdapter CreateModel(CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader reader);
        protected abstract void Refresh();

        /// <summary>
        /// For a two-item list with the current record at 0 this gives [0, 1]; at the last index it
        /// gives [index, index - 1].
        /// </summary>
        private static List<int> GetFirstLoadIndexes(ICollection collection, int index)
        {
            List<int> intList = new List<int> {index};
            if (index == 0)
            {
                if (collection.Count > 1)
                    intList.Add(1);
            }
            else if (index == collection.Count - 1)
                intList.Add(index - 1);
            else
            {
                intList.Add(index - 1);
                intList.Add(index + 1);
            }

            return intList;
        }

        protected override void OnPropertyChanging(string propertyName = null)
        {
            // This runs before CurrentPage changes, so CurrentPage is still the page being left;
            // the window is extended around that page.
            if (propertyName == nameof(CurrentPage))
            {
                UpdatePages();
                if (_canUpdatePages)
                {
                    ((CardPageAdapter) CurrentPage)?.InnerView.ShowSaveChanges(null, () => { });
                }
            }

            base.OnPropertyChanging(propertyName);
        }

        private void UpdatePages()
        {
            if (!_canUpdatePages) return;

            ICarouselable carouselable = (ICarouselable) CurrentPage;
            if (carouselable == null) return;
            if (!carouselable.Index.HasValue)
            {
                throw new InvalidOperationException();
            }

            int currentIndex = carouselable.Index.Value;

            // Example: leaving page 1 after Init, rightIndex is 3; the card at 2 becomes a new
            // link's Current, its next record is fetched, and if one exists page 3 is appended.
            int rightIndex = currentIndex + 2;
            if (_downloadedCards.Last().Next != null &&
                !Children.Any(p => ((ICarouselable) p).Index == rightIndex) &&
                !_pendingIndexes.Contains(rightIndex))
            {
                CardModelAdapter lastNextModel =
                    _downloadedCards.Last().Next;
                PrevCurrNextCardModelAdapterSet nextCards = new PrevCurrNextCardModelAdapterSet
                {
                    Current = lastNextModel,
                    Next = GetNextModel(lastNextModel)
                };

                // The link is kept even when Next is null, which makes Last().Next null and ends
                // growth to the right.
                _downloadedCards.Add(nextCards);

                if (nextCards.Next != null)
                {
                    CardModelAdapter adapter = nextCards.Next;
                    AddNewPageByPlatform(adapter, rightIndex, true);
                }
            }

            // Mirror of the right side: leaving page 1 gives -1, and any record before the first
            // link is inserted as page -1 at the front.
            int leftIndex = currentIndex - 2;
            if (_downloadedCards.First().Prev != null &&
                !Children.Any(p => ((ICarouselable) p).Index == leftIndex) &&
                !_pendingIndexes.Contains(leftIndex))
            {
                CardModelAdapter firstPrevModel =
                    _downloadedCards.First().Prev;
                PrevCurrNextCardModelAdapterSet prevCards = new PrevCurrNextCardModelAdapterSet
                {
                    Current = firstPrevModel,
                    Prev = GetPrevModel(firstPrevModel)
                };

                _downloadedCards.Insert(0, prevCards);

                if (prevCards.Prev != null)
                {
                    CardModelAdapter adapter = prevCards.Prev;
                    AddNewPageByPlatform(adapter, leftIndex, false);
                }
            }
        }

        private void AddNewPageByPlatform(CardModelAdapter stateTableObjReader, int index, bool isRight)
        {
            // On Android the page is added about a second later on the main thread;
            // _pendingIndexes stops UpdatePages queuing that index again meanwhile.
            if (Device.RuntimePlatform == "Android")
            {
                int generation = _initGeneration;
                _pendingIndexes.Add(index);
                Task.Run(async () =>
                {
                    await Task.Delay(1000).ConfigureAwait(false);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (generation != _initGeneration) return;
                        _pendingIndexes.Remove(index);
                        AddPage(stateTableObjReader, index, isRight);
                    });
                });
            }
            else
            {
                AddPage(stateTableObjReader, index, isRight);
            }
        }

        private void AddPage(CardModelAdapter stateTableObjReader, int index, bool isRight)
        {
            // Appending on the right and inserting at 0 on the left keep Children in index order.
            if (isRight)
                Children.Add(CreateNewPage(stateTableObjReader, index));
            else
                Children.Insert(0, CreateNewPage(stateTableObjReader, index));
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Save");
            MessagingCenter.Unsubscribe<CardModelAdapter>(this, "Delete");
            foreach (ContentPage contentPage in Children)
                ((INavigatable)contentPage).Dispose();
        }

        INavigation INavigatable.Navigation => Navigation;

        public INavigatable Previous
        {
            get => _previousPage;
            set => _previousPage = value;
        }
        public virtual void BeforeShowNext(INavigatable toShow, Action navigate, object argument)
        {
            ((INavigatable)CurrentPage).BeforeShowNext(toShow, navigate, argument);
        }

        public Page Page => this;

        public bool BackButtonPressed()
        {
            return ((INavigatable) CurrentPage).BackButtonPressed();
        }
        /// <summary>
        /// The shown page handles back; its result decides whether the carousel consumes the press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return BackButtonPressed();
        }
    }
}
