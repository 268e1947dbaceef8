/*
 * Groups several card models built from a list of records and lets one of them, Current, stand for
 * the whole group. Record, change-range and change members forward to Current, while error checks
 * and disposal cover every model in ModelList. Subclasses choose which records become models
 * through BuildModels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
    public abstract class CardListModelAdapter : ICardModel
    {
        public abstract IList<ICardModel> BuildModels(IList<IRecord> recordList);

        public abstract string Title { get; }

        /// <summary>
        /// BuildModels runs inside this constructor, before any derived constructor body, so it can
        /// rely only on its argument. With an empty result Current stays null, and the members that
        /// forward to Current then throw.
        /// </summary>
        protected CardListModelAdapter(int tableNo, IList<IRecord> recordList)
        {
            TableNo = tableNo;
            ModelList = BuildModels(recordList);
            if (ModelList.Count > 0)
            {
                Current = ModelList[0];
            }
        }

        public ChangeRangeAdapter ChangeRange => Current.ChangeRange;
        public ICardModel Current { get; set; }

        public void SetCurrentByRecord(IRecord rec)
        {
            foreach (var model in ModelList)
            {
                // Compares references, so only the same record instance matches; with no match
                // Current is left unchanged.
                if (model.ModelRecord == rec)
                {
                    Current = model;
                    break;
                }
            }
        }

        public IList<ICardModel> ModelList { get; }
        public IRecord ModelRecord => Current.ModelRecord;
        public int TableNo { get; }
        public string CardName => CardNameFormatter.GetFormattedCardName(DefUtils.DefDb(TableNo).Name);
        public bool HasErrors => ModelList.Any(model => model.HasErrors);
        public bool HasSaveErrors => ModelList.Any(model => model.HasSaveErrors);
        public bool HasChanges => Current.HasChanges;
        public Guid ChangeRangeId => Current.ChangeRangeId;
        public void Dispose()
        {
            foreach (var model in ModelList)
            {
                model.Dispose();
            }
        }

        public void SetCardContentChanged()
        {
            Current.SetCardContentChanged();
        }

        public void UiRefresh()
        {
        }
    }
}
