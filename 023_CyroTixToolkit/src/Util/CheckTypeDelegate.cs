/*
 * Declares a delegate signature that tests a Type and returns a bool.
 */
using System;

namespace CyroTix.Toolkit.Util
{
    public delegate bool CheckTypeDelegate(Type t);
}
