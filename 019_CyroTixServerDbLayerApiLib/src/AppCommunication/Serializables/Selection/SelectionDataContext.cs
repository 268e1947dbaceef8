/*
 * Selection data context that only carries the initial table number; both session ids and every
 * option lookup return null regardless of arguments.
 */
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;

#pragma warning disable CS1591
namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Selection {
  public class SelectionDataContext : IDataContext {
    public SelectionDataContext(int initTableTblNr) {
      InitTableTblNr = initTableTblNr;
    }

    public int InitTableTblNr { get; private set; }
    public string UpdateSessionId => null;
    public string InsertSessionId => null;

    public object GetOptionValue(string optionId, int defNo) => null;
  }
}
#pragma warning restore CS1591
