using System.Linq;

using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables {
  /// <summary>
  /// A object having the DbChange key instalced for integration of
  /// SaveChangeRangeResult-objects into the local state of the client.
  /// </summary>
  public class SaveChangeRangeResult {
    /// <summary>
    /// Creates a new instance.
    /// </summary>
    /// <param name="cr">
    /// A <see cref="ChangeRangeAdapter"/> representing the minimum change 
    /// range to catch all changes of one table changed (or all changed) 
    /// during the request.
    /// </param>
    /// <param name="state">
    /// The result values from the save request.
    /// </param>
    public SaveChangeRangeResult(
      ChangeRangeAdapter cr,
      IReaderState<ApiCallResult> state
    ) {
      // Both values are stored as given, without null checks, and cannot be replaced afterwards.
      ChangeRange = cr;
      Status = state;
    }

    /// <summary>
    /// The minimum change range to catch all changes of one table changed
    /// (or all changed) during the request.
    /// </summary>
    public ChangeRangeAdapter ChangeRange { get; }

    /// <summary>
    /// Gets the result values from the save request.
    /// </summary>
    public IReaderState<ApiCallResult> Status { get; }
  }
}
