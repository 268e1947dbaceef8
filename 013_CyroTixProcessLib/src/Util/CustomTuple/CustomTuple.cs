/*
 * Holds an ordered list of (type, value) pairs built from two parallel lists. Mismatched list
 * lengths throw ArgumentException. Values returns the internal list itself, so changes made
 * through it affect the tuple.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Util.CustomTuple
{
#pragma warning disable 693
    [Serializable]
    public class CustomTuple<A, B, C, D, E> : ICustomTuple 
    {
        private List<Tuple<Type, object>> _values = new List<Tuple<Type, object>>();

        public CustomTuple(List<Type> memberTypes, List<object> memberValues)
        {
            if (memberTypes.Count != memberValues.Count)
            {
                throw new ArgumentException();
            }
            for (int i = 0; i < memberTypes.Count; i++)
            {
                // Pairs are added in list order, so position i holds memberTypes[i] with
                // memberValues[i].
                _values.Add(new Tuple<Type, object>(memberTypes[i], memberValues[i]));
            }
        }

        public List<Tuple<Type, object>> Values
        {
            get
            {
                return _values;
            }
        }
    }
}
