/*
 * Feeds the transaction card carousel from a selection result rather than the server's neighbour
 * lookup. Each row becomes a card loaded through ObjCatModel from the row's table number and
 * unique id, and its row index is stored per adapter, which turns next and previous into row plus
 * or minus one. Start and reset positions come from _modelRowIndex.
 */
using System;
using System.Collections.Generic;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Selection.Common.Output;
using SelectionViewModel = CyroTix.Mobile.UI.Pages.Selection.SelectionViewModel;

namespace CyroTix.Mobile.UI.Pages.Card.Carousel.SelectionBasedCarousel
{
    public class SelectionbasedCardTransCarousel : CardTransCarouselPage
    {
        readonly SelectionViewModel _selectionViewModel;
        int _modelRowIndex;
        /// <summary>
        /// Lookups use the adapter instance as key, so only adapters created by GetModel can be
        /// passed to the neighbour methods.
        /// </summary>
        readonly Dictionary<CardModelAdapter, int> _loadedCardIndexes = new Dictionary<CardModelAdapter, int>();

        public SelectionbasedCardTransCarousel(NavPage current, TransModel model, SelectionViewModel selectionViewModel, int modelRowIndex, bool startInReadOnlyMode = false, bool showSavedMessage = false)
            : base(current, model, startInReadOnlyMode, showSavedMessage)
        {
            _selectionViewModel = selectionViewModel;
            _modelRowIndex = modelRowIndex;
        }

        /// <summary>
        /// A row equal to the loaded count first asks for more data and becomes null if none
        /// arrives; negative rows are null. Example: 50 loaded rows and row 50 with nothing more
        /// gives null.
        /// </summary>
        CardModelAdapter GetModel(int rowIndex)
        {
            if (rowIndex == _selectionViewModel.UniqueIdColumn.Values.Length)
            {
                _selectionViewModel.LoadMoreData();
            }

            if (rowIndex == _selectionViewModel.UniqueIdColumn.Values.Length)
                return null;

            if (rowIndex < 0)
                return null;

            _selectionViewModel.Result.FindUniqueOfRecord(FindUniqueOfRecordDefTypes.Lowest, rowIndex,
                out string _, out var tableNo, out var _, false);
            object uniqueIdObj = _selectionViewModel.UniqueIdColumn[rowIndex];
            Guid uniqueId;
            // A Guid in the id column is used as is; any other value is parsed from its text.
            if (uniqueIdObj is Guid guid)
                uniqueId = guid;
            else
                Guid.TryParse(uniqueIdObj?.ToString(), out uniqueId);
            string displayName = _selectionViewModel.IdColumn[rowIndex].ToString();
            CardSearchResultCell item = new CardSearchResultCell(uniqueId, displayName, tableNo, null, null);
            CardModelAdapter selectedTableReader = ObjCatModel.LoadWithUniqueIdAndCreateStack(item.TblNo, uniqueId);
            _loadedCardIndexes.Add(selectedTableReader, rowIndex);
            return selectedTableReader;
        }

        protected override CardModelAdapter GetFirstModel(CardModelAdapter reader)
        {
            if (_selectionViewModel.Result.TotalRecords == 0)
                return null;
            return GetModel(0);
        }

        protected override CardModelAdapter GetNextModel(CardModelAdapter reader)
        {
            return GetModel(_loadedCardIndexes[reader] + 1);
        }

        protected override CardModelAdapter GetPrevModel(CardModelAdapter reader)
        {
            return GetModel(_loadedCardIndexes[reader] - 1);
        }
        /// <summary>
        /// Built in the order Prev, Current, Next, so only the Next lookup can reach the end of the
        /// loaded rows and load more; starting at row 0 leaves Prev null.
        /// </summary>
        protected override PrevCurrNextCardModelAdapterSet GetPrevCurrNextCardModelAdapterSet()
        {
            var cards = new PrevCurrNextCardModelAdapterSet()
            {
                Prev = GetModel(_modelRowIndex - 1),
                Current = GetModel(_modelRowIndex),
                Next = GetModel(_modelRowIndex + 1),
            };

            return cards;
        }

        /// <summary>
        /// Refreshes the selection and moves the window's anchor back to row 0 before the base
        /// refresh.
        /// </summary>
        protected override void Refresh()
        {
            _selectionViewModel.Refresh();
            _modelRowIndex = 0;
            base.Refresh();
        }
    }
}
