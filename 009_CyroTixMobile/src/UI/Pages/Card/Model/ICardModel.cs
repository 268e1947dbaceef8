/*
 * Describes a disposable card model tied to a change range and a record, with a table number and a
 * card name. It exposes error and change flags, and calls to mark the content changed and to
 * refresh the UI.
 */
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using System;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
    public interface ICardModel : IDisposable
    {
        ChangeRangeAdapter ChangeRange { get; }
        Guid ChangeRangeId { get; }
        IRecord ModelRecord { get; }
        int TableNo { get; }
        string CardName { get; }

        bool HasErrors { get; }
        bool HasSaveErrors { get; }
        bool HasChanges { get; }

        void SetCardContentChanged();
        void UiRefresh();
    }
}
