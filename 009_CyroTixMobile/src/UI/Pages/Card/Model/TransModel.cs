/*
 * Builds card models for trans records on mobile card pages. TransListModel turns a record list
 * into TransModel cards numbered from zero, skipping entries that are not trans readers.
 * TransModel wraps one record with an optional change range and reads its parent record for paging
 * totals. It asks the server record API for neighbouring trans records or the first utrans child,
 * and falls back to a new record or template built in a fresh MobileClientChangeRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
	public class TransListModel : CardListModelAdapter
	{
		/// <summary>
		/// The table number is taken from the first record, so the list must hold at least one
		/// record.
		/// </summary>
		public TransListModel(IList<IRecord> recordList) 
			: base(recordList[0].Key.DefDbTableNo, recordList)
		{ }


		public override string Title => DefUtils.DefDb(this.TableNo).Name;

		public override IList<ICardModel> BuildModels(IList<IRecord> recordList)
		{
			int position = 0;
			var modelList = new List<ICardModel>();
			foreach (var rec1 in recordList)
			{
				// Position only advances for matching records, so the numbering stays contiguous.
				if (rec1 is StateTableTransReader rec)
				{
					modelList.Add(new TransModel(rec, position++));
				}
			}

			return modelList;
		}
	}

	public class TransModel : CardModelAdapter
	{
		public TransModel(StateTableReader rec, int position)
			: base(null, rec, position)
		{ }

		public TransModel(ChangeRangeAdapter changeRange, StateTableReader record, int position = 0)
			: base(changeRange, record, position)
		{ }


		public override bool IsEnabledAddButton => true;

		public StateTableTransReader Record => (StateTableTransReader)this._record;

		public StateTableObjCatReader ParentRecord => this.Record.Parent(_changeRange, null);

		public override string CardName => CardNameFormatter.GetFormattedCardName(Key.DefDb().Singular, IsNew ? $"384#Neu".T() : this.Value<string>(FKenns.TransId));

		/// <summary>
		/// New cards and position 0 show no paging text; position 3 with a total of 7 gives
		/// "(3/7)".
		/// </summary>
		public override string PagingInformation => IsNew || Position == 0 ? "" : $"({Position}/{TotalCount})";

		/// <summary>
		/// The total comes from the parent column at SpeedUpColumnOffset plus this table number, or
		/// 0 if missing, and is never below Position: a stored 2 at position 5 gives 5.
		/// </summary>
		public int TotalCount => Math.Max(this.ParentRecord.ValueType<int>(_changeRange, FKenns.SpeedUpColumnOffset + TableNo, null) ?? 0, Position);


		public override int ObjCatTableNo => this.ParentRecord.Key.DefDbTableNo;

		public override int? TransTableNo => TableNo;


		public ObjCatModel GetParent() => new ObjCatModel((StateTableReader)ParentRecord);

		/// <summary>
		/// An existing first utrans child from the server sets the flag to true; otherwise an empty
		/// template is returned with the flag false.
		/// </summary>
		public UTransModel GetFirstChild(int utransTableNo, out bool openTransPageInReadOnlyMode)
		{
			var uTrans =
				CallableFactory.Call<IRecordApi>().GetFirstUTransOfTrans(Record.Key.DefDbTableNo, Record.Key.UniqueId, utransTableNo) as StateTableUTransReader;

			if (uTrans != null)
			{
				openTransPageInReadOnlyMode = true;
				return new UTransModel(uTrans);
			}

			openTransPageInReadOnlyMode = false;
			return this.CreateNewUTransTemplate(utransTableNo);
		}

		/// <summary>
		/// The new card is placed one past the total, so a total of 7 gives position 8.
		/// </summary>
		public TransModel New() => CreateNewTrans(TableNo, ParentRecord, TotalCount + 1);

		public TransModel Next()
		{
			var result = CallableFactory.Call<IRecordApi>().GetNextTransChildAndPosition(Record.Key, ParentRecord.Key);
			// With no next record under the same parent, a new trans for that parent is returned
			// instead.
			if (result.Record == null)
			{
				return this.New();
			}

			return new TransModel(result.Record ?? Record, result.Position);
		}

		public TransModel Prev()
		{
			// Same fallback as Next when there is no previous record.
			var result = CallableFactory.Call<IRecordApi>().GetPrevTransChildAndPosition(Record.Key, ParentRecord.Key);
			if (result.Record == null)
			{
				return this.New();
			}

			return new TransModel(result.Record ?? Record, result.Position);
		}


		internal static TransModel CreateNewTrans(int transTblNo, StateTableObjCatReader record, int position = 0)
		{
			// The change range created here is passed into the model together with the record
			// built in it.
			var changeRange = new MobileClientChangeRange();
			var newTrans = StateTableAccess.CreateTransRecord(changeRange, null, null, transTblNo, record);
			return new TransModel(changeRange, newTrans, position);
		}

		public UTransModel CreateNewUTransTemplate(int? utransTblNo)
		{
			// A missing table number or a missing record yields null rather than a template.
			if (utransTblNo == null)
			{
				return null;
			}

			var transRec = this.Record;
			if (transRec == null)
			{
				return null;
			}

			var changeRange = new MobileClientChangeRange();
			// The parent is read into the new change range before the template is built; the
			// return value is not used.
			transRec.Parent(changeRange, null);

			return new UTransModel(
				new StateTableUTransTemplate(DefUtils.DefDb(utransTblNo.Value), null, transRec, null),
				changeRange);
		}
	}
}
