/*
 * Runs a global search and reshapes the returned table for display; GlobalSearchPage only hosts a
 * GlobalSearchView. The view model holds the query and three scope flags, all true by default.
 * Refresh fills Result and then calls SetColumnNames, which sets the three column properties, so
 * read them only after a Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Toolkit.Serialization;
using CyroTix.Mobile.UI.Controls;
using CyroTix.MultiLang;
using Xamarin.Forms;
using CyroTix.Framework.Logging;

namespace CyroTix.Mobile.UI.Pages.GlobalSearch
{
	public class GlobalSearchPage : NavPage
	{
		public GlobalSearchPage(NavPage previousPage)
		{
			BuildPage(previousPage, () => new GlobalSearchView(this), LangHelper.T("4211#Globale Suche"));
		}

		public override string PageName => "GlobalSearch";
	}

	public class GlobalSearchPageViewModel
	{
		public string SearchString { get; set; }
		public bool SearchForObjects { get; set; }
		public bool SearchForCatalogues { get; set; }
		public bool SearchForTranses { get; set; }

		public DataColumnSurrogate TblNumbers { get; private set; }
		public DataColumnSurrogate Ids { get; private set; }
		public DataColumnSurrogate UniueIds { get; private set; }

		public DataTableSurrogate Result { get; set; }


		public GlobalSearchPageViewModel()
		{
			SearchForObjects = true;
			SearchForCatalogues = true;
			SearchForTranses = true;
		}

		/// <summary>
		/// Takes column 0 out as UniueIds and keeps position 4 as Ids, picked before sorting. The
		/// other columns, without duplicates and sorted by ColumnIndex, then have their first three
		/// moved to the end: sorted [a,b,c,d,e] becomes [d,e,a,b,c], with TblNumbers = a. This
		/// needs at least three columns after the first.
		/// </summary>
		private void SetColumnNames()
		{
			List<DataColumnSurrogate> t = new List<DataColumnSurrogate>();

			if (Result.DataColumnSurrogates == null || Result.DataColumnSurrogates.Length == 0) return;

			for (int i = 0; i < Result.DataColumnSurrogates?.Length; i++)
			{
				var item = Result.DataColumnSurrogates[i];
				if (i == 0) UniueIds = item;
				else
				{
					if (i == 4) Ids = item;
					if (!t.Contains(item)) t.Add(item);
				}
			}
			t = t.OrderBy(item => item?.ColumnIndex).ToList();

			TblNumbers = t[0];
			t.Insert(t.Count, t[0]);
			t.Insert(t.Count, t[1]);
			t.Insert(t.Count, t[2]);
			t.RemoveRange(0, 3);

			Result.DataColumnSurrogates = t.ToArray();
		}

		public void Refresh()
		{
			try
			{
				// An empty query skips the server call; on an empty column list the column
				// properties keep their previous values.
				Result = string.IsNullOrEmpty(SearchString) ? new DataTableSurrogate() : CallableFactory.Call<ISearchApi>().GlobalSearchMobile(SearchString, SearchForObjects, SearchForCatalogues, SearchForTranses, 10, CallSource.Client);
				if (Result == null) Result = new DataTableSurrogate();
				SetColumnNames();
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex);
				throw;
			}
		}
	}
}
