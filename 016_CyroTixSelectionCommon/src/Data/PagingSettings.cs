using System;

namespace CyroTix.Selection.Common.Data
{
	/// <summary>
	/// Paging of a selection result: how many rows to skip, how many to return (PageSize), the
	/// current page and the total number of rows.
	/// </summary>
	[Serializable]
	public class PagingSettings
	{
		public PagingSettings() { }

		public PagingSettings(int totalCount, int currentPage)
		{
			TotalCount = totalCount;
			CurrentPage = currentPage;
		}

		public int TotalCount { get; set; }
		public int CurrentPage { get; set; }
		public int PageSize { get; set; }
		public int Skip { get; set; }
	}
}
