/*
 * Builds an ordered list of SQL parameters from single arguments, from other sets merged in order,
 * or from a dictionary; a null dictionary gives an empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Db.Connectionlib.SQL
{
    [Serializable]
    public sealed class SqlArgSet : List<SqlArg>
    {
        public SqlArgSet(params SqlArg[] args)
        {
            AddRange(args);
        }

        /// <summary>
        /// argBase goes first, then each set in the order given; duplicate keys are kept side by
        /// side, not merged.
        /// </summary>
        public SqlArgSet(SqlArgSet argBase, params SqlArgSet[] sets)
        {
            AddRange(argBase);

            foreach (var set in sets)
                AddRange(set);
        }

        public SqlArgSet(IDictionary<string, object> args)
        {
            if (args != null)
                AddRange(args.Select(x => new SqlArg(x.Key, x.Value)));
        }

        public SqlArgSet()
        {
        }
    }
}
