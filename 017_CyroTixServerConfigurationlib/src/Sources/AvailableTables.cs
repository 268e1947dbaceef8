using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using System.Collections.Generic;

namespace CyroTix.Server.Configuration.Lib.Sources
{
  /// <summary>
  /// Function to query all available tables for a no constricted input
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public delegate IEnumerable<DefDb> AvailableTables(DefTypes type);
}
