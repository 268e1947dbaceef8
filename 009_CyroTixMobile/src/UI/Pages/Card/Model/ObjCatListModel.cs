/*
 * Builds a card list for one table, turning each StateTableObjCatReader in the records into an
 * ObjCatModel.
 */
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
    public class ObjCatListModel : CardListModelAdapter
    {
        /// <summary>
        /// The table number is taken from the first record, so the list must hold at least one.
        /// </summary>
        public ObjCatListModel(IList<IRecord> recordList) : base(recordList[0].Key.DefDbTableNo, recordList) { }

        public override string Title => DefUtils.DefDb(TableNo).Name;

        public override IList<ICardModel> BuildModels(IList<IRecord> recordList)
        {
            var list = new List<ICardModel>();
            foreach (var record in recordList)
            {
                // Records of any other type are skipped, so ModelList may be shorter than the
                // input.
                if (record is StateTableObjCatReader rec)
                {
                    list.Add(new ObjCatModel(rec));
                }
            }
            return list;
        }
    }
}
