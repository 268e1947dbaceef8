/*
 * Callback contract for receiving a global event type together with an untyped argument.
 */
using CyroTix.Toolkit.Enums;

namespace CyroTix.Toolkit
{
    public interface IGlobalEventObserver
    {
        void OnGlobalEventRaised(GlobalEventTypes eventType, object arg);
    }
}
