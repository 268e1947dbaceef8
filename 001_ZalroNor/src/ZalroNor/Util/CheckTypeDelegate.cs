/*
 * A predicate over a Type that answers yes or no for each one.
 */
using System;

namespace ZalroNor.Util
{
    public delegate bool CheckTypeDelegate(Type t);
}
