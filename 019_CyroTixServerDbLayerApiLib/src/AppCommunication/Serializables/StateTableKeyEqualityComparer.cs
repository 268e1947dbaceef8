/*
 * Equality comparer that treats two StateTableKey objects as equal when both are null, or when
 * both are non-null and share UniqueId and DefDbTableNo.
 */
using System.Collections.Generic;

using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables {
  /// <summary>
  /// Implements equality between <see cref="StateTableKey"/> objects.
  /// </summary>
  public class StateTableKeyEqualityComparer : 
    IEqualityComparer<StateTableKey> 
  {
    /// <inheritdoc />
    public bool Equals(StateTableKey x, StateTableKey y) {
      if (x == null && y == null) {
        return true;
      }

      // Exactly one is null here, since the both-null case returned above.
      if (x == null || y == null) {
        return false;
      }

      if (x.UniqueId != y.UniqueId) {
        return false;
      }

      if (x.DefDbTableNo != y.DefDbTableNo) {
        return false;
      }

      return true;
    }

    /// <inheritdoc />
    public int GetHashCode(StateTableKey obj)
      => obj.GetHashCode();
  }
}
