/*
 * Turns a record list into UTransModel cards for the first record's table, skipping entries that
 * are not utrans readers.
 */
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
	public class UTransListModel : CardListModelAdapter
	{
		/// <summary>
		/// The list must not be empty, since its table number is taken from the first record.
		/// </summary>
		public UTransListModel(IList<IRecord> recordList) 
			: base(recordList[0].Key.DefDbTableNo, recordList)
		{ }


		public override string Title => DefUtils.DefDb(this.TableNo).Name;


		public override IList<ICardModel> BuildModels(IList<IRecord> recordList)
		{
			var modelList = new List<ICardModel>();
			foreach (var rec1 in recordList)
			{
				if (rec1 is StateTableUTransReader rec)
				{
					modelList.Add(new UTransModel(rec));
				}
			}

			return modelList;
		}
	}
}
