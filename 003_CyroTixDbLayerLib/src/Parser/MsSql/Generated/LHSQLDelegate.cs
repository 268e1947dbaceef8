using System;

namespace CyroTix.DbLayer.Lib.Parser.MsSql.Generated
{
    /// <summary>
    /// Delegate, der zum Parsen des LHSQLs verwendet wird, 
    /// </summary>
    public delegate object LHSQLDelegate(params object[] args);
}
