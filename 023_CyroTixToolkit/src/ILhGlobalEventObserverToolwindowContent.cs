/*
 * Combines global event observation and disposal with calls that load and save configuration.
 */
using System;

namespace CyroTix.Toolkit
{
    public interface ILhGlobalEventObserverToolwindowContent : IGlobalEventObserver, IDisposable
    {
        void ConfigLoad();

        void ConfigSave();
    }
}
