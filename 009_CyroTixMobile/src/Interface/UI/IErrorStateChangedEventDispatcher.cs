/*
 * Exposes an event raised with EntryFieldErrorEventArgs when an entry field's error state changes.
 */
using CyroTix.Mobile.UI.Controls;
using System;

namespace CyroTix.Mobile.Interface.UI
{
    public interface IErrorStateChangedEventDispatcher
    {
        event EventHandler<EntryFieldErrorEventArgs> ErrorStateChanged;
    }
}
