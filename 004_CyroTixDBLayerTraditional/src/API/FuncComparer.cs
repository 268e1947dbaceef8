/*
 * Adapts a delegate to IComparer<IRecord>: its result is turned into an int by Helper.ReturnToInt
 * and then reduced to -1, 0 or 1.
 */
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using ZalroNor.Util;
using System;
using System.Collections.Generic;

namespace CyroTix.DBLayer.Traditional.API
{
    public class FuncComparer : IComparer<IRecord>
    {
        readonly Func<IRecord, IRecord, object> _comparer;

        public FuncComparer(Func<IRecord, IRecord, object> comparer)
        {
            _comparer = comparer;
        }

        public int Compare(IRecord x, IRecord y)
        {
            int retVal = Helper.ReturnToInt(_comparer(x, y));

            // Only the sign is kept, so a converted result of 42 returns 1 and -7 returns -1.
            if (retVal < 0)
                return -1;
            else if (retVal > 0)
                return 1;
            else
                return 0;
        }
    }
}
