/*
 * Implements ISettingsApi through IProxy.FakeInvoke, reading either one value by section, key,
 * default and application name, or a whole section as a string dictionary.
 */
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib
{
    public class SettingsApiMockUp : ISettingsApi
    {
        private IProxy _proxy;
        public SettingsApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }
        public string ReadSettingsValue(string section, string k, string defaultValue, string appName)
        {
            // defaultValue is passed to the proxy as the third argument; this method does not fall
            // back to it locally.
            return (string) _proxy.FakeInvoke("ReadSettingsValue",section,k, defaultValue, appName);
        }

        public Dictionary<string, string> ReadSection(string section, string appName)
        {
            return (Dictionary<string, string>)_proxy.FakeInvoke("ReadSection",section, appName);
        }
    }
}
