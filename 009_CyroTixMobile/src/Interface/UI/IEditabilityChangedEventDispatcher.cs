/*
 * Exposes an event that carries the new editability state as a bool.
 */
using System;

namespace CyroTix.Mobile.Interface.UI
{
    public interface IEditabilityChangedEventDispatcher
    {
        event EventHandler<bool> EditablityStateChanged;
    }
}
