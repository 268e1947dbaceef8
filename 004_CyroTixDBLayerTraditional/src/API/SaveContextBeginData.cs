/*
 * Groups two change-range adapters, named current and outer, with a per-key option table into one
 * object; the constructor stores its arguments unchanged in public, writable fields.
 */
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using System.Collections.Generic;

namespace CyroTix.DBLayer.Traditional.API
{
    public class SaveContextBeginData
    {
        public ChangeRangeAdapter Current;
        public ChangeRangeAdapter Outer;
        /// <summary>
        /// Each GlobalKey maps to its own table of option names and values.
        /// </summary>
        public Dictionary<GlobalKey, Dictionary<string, object>> Options;

        public SaveContextBeginData(ChangeRangeAdapter current, ChangeRangeAdapter outer, Dictionary<GlobalKey, Dictionary<string, object>> options)
        {
            Current = current;
            Outer = outer;
            Options = options;
        }
    }
}
