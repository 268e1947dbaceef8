using System;

namespace CyroTix.Mobile.Model.Event
{
    /// <summary>
    /// Customizes the EventArgs to handle the OldValue
    /// from the parameter
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public T OldValue { get; }
        public T NewValue { get; }

        /// <summary>
        /// Both values are stored as given and are read-only afterwards. Null or equal values are
        /// accepted.
        /// </summary>
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
