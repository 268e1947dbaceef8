/*
 * Enumerates whether an entry field error occurred or was cleared.
 */
using CyroTix.Mobile.Interface.UI;

namespace CyroTix.Mobile.UI.Controls
{
    public enum EntryFieldErrorEventType
    {
        ErrorOccurred,
        ErrorCleared,
    }
}
