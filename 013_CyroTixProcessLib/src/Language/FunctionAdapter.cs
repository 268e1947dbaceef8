/*
 * Base class with empty notification hooks. Only ForwardNotifyPropertyChanged is virtual, so
 * subclasses can override it.
 */
using System.ComponentModel;

namespace CyroTix.Process.Lib.Language
{
    public abstract class FunctionAdapter
    {
        public void OnPropertyChanged(string property)
        {
        }

        protected virtual void ForwardNotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
