using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;

namespace CyroTix.Server.Configuration.Lib.Sources
{
  /// <summary>
  /// Supplies the item lists for selection editors. MemberType gives the type of a named member,
  /// and Items builds the list for one install.
  /// </summary>
  public interface IConfigListSource
  {
    /// <param name="memberName"> Property name of the member</param>
    /// <returns></returns>
    Type MemberType(string memberName);

    /// <summary>
    ///   Asynchronous processing of the Source for the default view of the selection editor and creation of the selector.
    /// </summary>
    /// <param name="installId"> </param>
    /// <param name="orderBy"></param>
    /// <param name="arguments">
    ///   The "Constraints" property of the corresponding property (selector) component of the dynamic
    ///   configurator form
    /// </param>
    /// <param name="indexer"></param>
    /// <param name="availableTables"></param>
    /// <param name="constraints">
    ///   Constraints for a cascading dropdown. Not the same as Constraints attribute. Cascading dropdown
    ///   use the same Constraints property of the definition, but the custom class SourceTargetConstraint must be used.
    /// </param>
    /// <returns>List as list</returns>
    List<SourceItemAdapter> Items(
      string installId,
      string orderBy,
      Dictionary<string, string> arguments,
      object[] indexer,
      AvailableTables availableTables,
      Dictionary<string, string> constraints = null);
  }
}
