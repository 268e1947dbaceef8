/*
 * Generic base for literal values. It stores one T, reports changes through FunctionAdapter's two
 * hooks, and prints the value as text.
 */
using System;
using System.ComponentModel;
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public abstract class FunctionValueAdapter<T> : FunctionAdapter, IFunctionLiteralAdapter
    {
        protected FunctionValueAdapter() { }

        /// <summary>
        /// Sets the field directly, so no change notification runs.
        /// </summary>
        internal FunctionValueAdapter(T value)
        {
            _value = value;
        }

        public string FirstArgumentAsString
        {
            get
            {
                // Unlike ToString, there is no null check here: a null reference value throws.
                return _value.ToString();
            }
        }

        private T _value;
        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Equal values are skipped only when the current value is non-null. For example, a
                // null string set to null still assigns and notifies, while false set to false
                // returns early.
                if (_value != null && _value.Equals(value))
                {
                    return;
                }
                _value = value;
                OnPropertyChanged("Value");
                ForwardNotifyPropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        /// <summary>
        /// String representation of the value.
        /// </summary>
        /// <returns>The value as string, empty when no value is set</returns>
        public override string ToString()
        {
            if (_value == null)
                return "";

            return _value.ToString();
        }
    }
}
