/*
 * Orders records by a list of FieldOrder keys, tried in turn until one differs. Each key looks up
 * its field in each record's DefDb. The two values are read through StateTableAccess and compared
 * with the field's ValueComparer, with the sign flipped for descending keys.
 */
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Vfm.Common.StateTables;
using System.Collections.Generic;

namespace CyroTix.DBLayer.Traditional.API
{
    public class FieldOrderComparer : IComparer<IRecord>
    {
        readonly IAppContext _env;
        readonly FieldOrder[] _orderBy;

        public FieldOrderComparer(IAppContext env, params FieldOrder[] orderBy)
        {
            _env = env;
            _orderBy = orderBy;
        }

        public int Compare(IRecord x, IRecord y)
        {
            // A null record or null key sorts first, and two such records compare as 0.
            if (x == null || x.Key == null)
                return (y == null || y.Key == null) ? 0 : -1;

            DefDb dbX = x.Key.DefDb();

            if (y == null || y.Key == null)
                return 1;

            DefDb dbY = y.Key.DefDb();

            // Keys are tried in their given order. A null key, or a field absent from both
            // records, is skipped, and if no key differs the records compare as 0.
            foreach (FieldOrder orderElem in _orderBy)
            {
                if (orderElem == null)
                    continue;

                Field fieldX = dbX.FieldsFId(orderElem.FId);
                Field fieldY = dbY.FieldsFId(orderElem.FId);

                if (fieldX == null && fieldY == null)
                    continue;

                // A record lacking the field sorts last when the key is ascending or undefined,
                // and first when it is descending. For example, with Descending true and fieldX
                // null, the result is -1.
                if (orderElem.Descending != null)
                {
                    if (fieldX == null)
                    {
                        if (orderElem.Descending == false)
                            return 1;
                        else
                            return -1;
                    }

                    if (fieldY == null)
                    {
                        if (orderElem.Descending == false)
                            return -1;
                        else
                            return 1;
                    }
                }
                else
                {
                    if (fieldX == null)
                        return 1;

                    if (fieldY == null)
                        return -1;
                }

                object valX = StateTableAccess.GetFieldValue<object>(_env, orderElem.FId, x);
                object valY = StateTableAccess.GetFieldValue<object>(_env, orderElem.FId, y);

                // The comparer of x's field is applied to both values. A nonzero result such as 3
                // becomes -3 when Descending is true and is returned unchanged when the direction
                // is false or undefined.
                if (fieldX.ValueComparer(valX, valY) != 0)
                {
                    if (orderElem.Descending != null)
                        return fieldX.ValueComparer(valX, valY) * ((bool)orderElem.Descending ? -1 : 1);
                    else
                        return fieldX.ValueComparer(valX, valY);
                }
            }
            return 0;
        }
    }
}
