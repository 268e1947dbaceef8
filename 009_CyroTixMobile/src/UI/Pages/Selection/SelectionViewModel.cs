/*
 * Holds the state of one selection query: the search string, the current ExecutionResult, and the
 * two columns that identify each row's record. Refresh fetches the first 30 rows, filtered by the
 * search words split on spaces, and replaces Result. LoadMoreData fetches the next 30 rows after
 * those already held and merges them into Result. After each fetch, the field map is used to pick
 * the id columns, caption the visible columns with their field names, and drop hidden or unmapped
 * columns. Exceptions from either path are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.UI.Pages.Selection;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Components.Impl.Field;
using CyroTix.Selection.Common.Data;
using CyroTix.Selection.Common.Output;
using CyroTix.Selection.Common.Server;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Mobile.UI.Pages.Selection
{
    public class SelectionViewModel 
    {
        /// <summary>
        /// This is the page size for each LoadMoreData request; Refresh also uses a literal 30 for
        /// the first page.
        /// </summary>
        private const int ItemsPerLoadMoreRequest = 30;

        /// <summary>
        /// The search text is split on single spaces, so "a  b" with two spaces yields "a", "" and
        /// "b".
        /// </summary>
        public String SearchString { get; set; }

        public Guid SelectionId { get; }

        public ExecutionResult Result { get; private set; }

        /// <summary>
        /// This column is read by row index in SelectionView to get a record's id.
        /// </summary>
        public DataColumnSurrogate IdColumn { get; private set; }

        public DataColumnSurrogate UniqueIdColumn { get; private set; }
        
        public SelectionViewModel(Guid selectionId)
        {
            SelectionId = selectionId;
        }


        /// <summary>
        /// The first loop picks the id columns by FId and by a column name that contains
        /// "{main}_0_{trans}_0_0_{FId}". For example, main table 12 and trans table 40 give
        /// "12_0_40_0_0_999" for the unique id. The second loop keeps only columns whose field-map
        /// entry exists and is not marked invisible, and sets each caption to the field name.
        /// </summary>
        private void SetColumnNames()
        {
            var mainTable = Result.SelectionComponentTypeInfo.GetMainTable();
            var transTable = Result.SelectionComponentTypeInfo.GetTransTable();
            List<DataColumnSurrogate> dataColumnInMobile = new List<DataColumnSurrogate>();


            foreach (FieldMapEntry item in Result.Fieldmap)
            {
                if (item.FId == 999 && item.ColumnName.Contains($"{mainTable}_0_{transTable}_0_0_{999}"))
                {
                    // The lookup result is assigned without a null check. IdColumn below, by
                    // contrast, keeps its previous value when the lookup returns null.
                    UniqueIdColumn = Result.DataTableSurrogate.GetColumnByName(item.ColumnName);
                }

                else if (item.FId == 5 && item.ColumnName.Contains($"{mainTable}_0_{transTable}_0_0_{5}") ||
                    item.FId == 6 && item.ColumnName.Contains($"{mainTable}_0_{transTable}_0_0_{6}"))
                {
                    // Either field 5 or field 6 can supply the id. When both match, the one that
                    // comes later in the field map wins.
                    DataColumnSurrogate idColumn = Result.DataTableSurrogate.GetColumnByName(item.ColumnName);
                    if(idColumn != null)
                        IdColumn = idColumn;
                }
            }

            foreach (var item in Result.DataTableSurrogate.DataColumnSurrogates)
            {
                FieldMapEntry entry = Result.Fieldmap.GetEntryByColumnName(item.ColumnName);
                if (entry != null && !entry.IsUnvisible)
                {
                    item.Caption = (string)entry.GetField().Name;
                    dataColumnInMobile.Add(item);
                }
            }
            // The kept columns are sorted by ColumnIndex, so indexes 3, 1, 2 end up as 1, 2, 3.
            // IdColumn and UniqueIdColumn keep their references even if those columns were dropped
            // as hidden.
            Result.DataTableSurrogate.DataColumnSurrogates = dataColumnInMobile.OrderBy(item => item?.ColumnIndex).ToArray();
            
        }

        /// <summary>
        /// Prepares a newly fetched page the same way as the first result, then merges its table
        /// into Result and its id columns into IdColumn and UniqueIdColumn. This needs an earlier
        /// successful Refresh, because Result and both columns are dereferenced here.
        /// </summary>
        private void SetColumnNames(ExecutionResult executionResult)
        {
            var mainTable = executionResult.SelectionComponentTypeInfo.GetMainTable();
            var transTable = executionResult.SelectionComponentTypeInfo.GetTransTable();
            List<DataColumnSurrogate> dataColumnInMobile = new List<DataColumnSurrogate>();

            DataColumnSurrogate idColumn = null;
            DataColumnSurrogate uniqueIdColumn = null;
            foreach (FieldMapEntry item in executionResult.Fieldmap)
            {
                if (item.FId == 999 && item.ColumnName.Contains($"{mainTable}_0_{transTable}_0_0_{999}"))
                {
                    uniqueIdColumn = executionResult.DataTableSurrogate.GetColumnByName(item.ColumnName);
                }

                else if (item.FId == 5 && item.ColumnName.Contains($"{mainTable}_0_{transTable}_0_0_{5}") ||
                    item.FId == 6 && item.ColumnName.Contains($"{mainTable}_0_{transTable}_0_0_{6}"))
                {
                    idColumn = executionResult.DataTableSurrogate.GetColumnByName(item.ColumnName);
                }
            }

            foreach (DataColumnSurrogate item in executionResult.DataTableSurrogate.DataColumnSurrogates)
            {
                FieldMapEntry entry = executionResult.Fieldmap.GetEntryByColumnName(item.ColumnName);
                if (entry != null && !entry.IsUnvisible)
                {
                    item.Caption = (string)entry.GetField().Name;
                    dataColumnInMobile.Add(item);
                }
            }
            executionResult.DataTableSurrogate.DataColumnSurrogates = dataColumnInMobile.OrderBy(item => item?.ColumnIndex).ToArray();
            this.Result.Merge(executionResult);
            UniqueIdColumn.Merge(uniqueIdColumn);
            IdColumn.Merge(idColumn);
        }

        public void Refresh()
        {
            try
            {
                // A null list, rather than an empty one, means no text filter.
                List<string> textFilterList = null;
                if (!string.IsNullOrEmpty(SearchString))
                {
                    textFilterList = SearchString.Split(' ').ToList();
                }

                // Result is replaced here, not merged; only the first 30 rows are requested.
                Result = CallableFactory.Call<ISelectionApi>()
                    .GetSelectionResult(SelectionId, new PagingSettings(10000, 0)
                    {
                        PageSize = 30
                    }, textFilterList);
                // This runs only if the call succeeded. If this step throws, Result already holds
                // the new result.
                SetColumnNames();
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to refresh selection, Method: Refresh",
                    LogCategories.None);
            }
        }

        internal void LoadMoreData()
        {
            try
            {
                List<string> textFilterList = null;
                if (!string.IsNullOrEmpty(SearchString))
                {
                    textFilterList = SearchString.Split(' ').ToList();
                }

                // Skip equals the number of rows already loaded. For example, after 30 + 30 rows
                // the request skips 60 and asks for 30 more. If Result is still null, the
                // exception is logged below.
                var temp = CallableFactory.Call<ISelectionApi>()
                    .GetSelectionResult(SelectionId, new PagingSettings(10000, 0)
                    {
                        PageSize = ItemsPerLoadMoreRequest,
                        Skip = Result.DataTableSurrogate.RecordCount
                    }, textFilterList);

                SetColumnNames(temp);

            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to refresh selection, Method: Refresh",
                    LogCategories.None);
            }
        }
    }
}
