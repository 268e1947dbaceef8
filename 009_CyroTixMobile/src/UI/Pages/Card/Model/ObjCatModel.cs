/*
 * Wraps an object-category record as a card model, steps to neighbouring object-category records
 * and opens transaction children. All lookups go through the IRecordApi callable. A missing
 * neighbour or child falls back to the current record or to a new transaction. Static factories
 * build models from a new record, an existing reader or a field lookup. Only the new-record path
 * creates its own change range.
 */
using System;

using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
  public class ObjCatModel: CardModelAdapter
  {
    /// <summary>
    /// The public constructor passes no change range, so models built through it, including Next
    /// and Prev results, carry none.
    /// </summary>
    public ObjCatModel(StateTableReader record): base(null, record, 0) {}
    protected ObjCatModel(ChangeRangeAdapter changeRange, StateTableReader record): base(changeRange, record, 0) {}
    
    /// <summary>
    /// The add button is enabled only while the wrapped record is new.
    /// </summary>
    public override bool IsEnabledAddButton => IsNew;
    
    public override int  ObjCatTableNo => TableNo;
    public override int? TransTableNo  => null;
    
    /// <summary>
    /// This cast throws InvalidCastException if the wrapped reader is not a StateTableObjCatReader,
    /// which the constructors do not check.
    /// </summary>
    public StateTableObjCatReader Record => (StateTableObjCatReader)_record;

    public CardModelAdapter DeleteModel { get; set; }

    public override string CardName => CardNameFormatter.GetFormattedCardName(Key.DefDb().Singular,
                                                                              Value<string>(FKenns.ObjCatName));

    public override string PagingInformation => "";

    public TransModel GetChildToShow(int transTableNo)
    {
      // The choice follows the transaction table definition's FirstShown setting, and any value
      // other than First or Last throws.
      return DefUtils.DefDb(transTableNo).FirstShown switch
      {
        FirstShown.First => GetFirstChild(transTableNo),
        FirstShown.Last  => GetLastChild(transTableNo),
        _                => throw new ArgumentException("FirstShown has an unhandled value"),
      };
    }

    private TransModel GetFirstChild(int transTableNo)
    {
      var firstChild = CallableFactory.Call<IRecordApi>()
                                      .GetFirstTransChild(transTableNo, Record.Key);
      // An existing first child starts at position 1. Without children, a new transaction under
      // this record is returned instead.
      return firstChild != null ? new TransModel(firstChild, 1) : TransModel.CreateNewTrans(transTableNo, Record);
    }

    private TransModel GetLastChild(int transTableNo)
    {
      var lastChild = CallableFactory.Call<IRecordApi>()
                                     .GetLastTransChild(transTableNo, Record.Key);
      if (lastChild != null) {
        var tmodel = new TransModel(lastChild, 0);
        // The model is built at position 0 and then moved to TotalCount, so with seven children it
        // shows the seventh of seven.
        tmodel.Position = tmodel.TotalCount;
        return tmodel;
      }

      return TransModel.CreateNewTrans(transTableNo, Record);
    }

    public ObjCatModel New() { return null; }

    public ObjCatModel Next()
    {
      var rec = CallableFactory.Call<IRecordApi>()
                               .GetNextObjCat(Record.Key);
      // At the end of the sequence the API returns null and the current record is wrapped again,
      // so Next never yields null.
      return new ObjCatModel(rec ?? Record);
    }

    public ObjCatModel Prev()
    {
      var rec = CallableFactory.Call<IRecordApi>()
                               .GetPrevObjCat(Record.Key);
      // As with Next, a null from the API keeps the current record.
      return new ObjCatModel(rec ?? Record);
    }

    public static ObjCatModel CreateWithNewRecord(int objCatTableNo)
    {
      var changeRange = new MobileClientChangeRange();
      var rec         = StateTableAccess.CreateObjCat(changeRange, null, null, objCatTableNo);
      return new ObjCatModel(changeRange, rec);
    }

    public static ObjCatModel CreateWithExistingRecord(StateTableObjCatReader rec, ChangeRangeAdapter cr = null) { return new ObjCatModel(cr, rec); }

    public static CardModelAdapter LoadWithFIdAndSearchValue(int tblNo, int fieldId, object searchValue)
    {
      return new ObjCatModel(CallableFactory.Call<IRecordApi>()
                                            .GetRecordByFIdValue(tblNo, fieldId, searchValue));
    }

    public static CardModelAdapter LoadWithUniqueIdAndCreateStack(int             objCatTblNo,
                                                                  Guid            recordId,
                                                                  ChangeRangeAdapter cr = null)
    {
      var rec = CallableFactory.Call<IRecordApi>()
                               .GetRecordByFIdValue(objCatTblNo, (int)FKenns.UniqueId, recordId);
      // A unique-id lookup may return a transaction, which becomes a TransModel without the change
      // range. Anything else is cast to an object-category reader.
      return rec switch
      {
        StateTableTransReader trans => new TransModel(trans, 0),
        _                           => new ObjCatModel(cr, (StateTableObjCatReader)rec),
      };
    }

    public static CardModelAdapter LoadWithVisibleIdAndCreateStack(int objCatTblNo, string visibleId)
    {
      return new ObjCatModel(CallableFactory.Call<IRecordApi>()
                                            .GetRecordByFIdValue(objCatTblNo, 5, visibleId));
    }
  }
}
