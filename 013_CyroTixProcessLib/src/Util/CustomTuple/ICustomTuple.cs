/*
 * Holds an ordered list of type and value pairs for a custom tuple.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Util.CustomTuple
{
    public interface ICustomTuple
    {
        List<Tuple<Type, object>> Values { get; }
    }
}
