/*
 * Implements IProcessLogApi by passing every call to the proxy's FakeInvoke, with the method name
 * as a string and the same arguments in the same order. Methods that return a value cast the
 * object the proxy gives back. Nothing is stored here, so the results are whatever the proxy
 * produces for each name.
 */
using System.Collections.Generic;
using CyroTix.Package.ProcessLog;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Package.Server
{
    public class ProcessLogApiMockUp: IProcessLogApi
    {
        private IProxy _proxy;
        public ProcessLogApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public List<ProcessLogItem> GetLogItems(string installId)
        {
            // The cast throws if the proxy returns another type; a null result comes back as null.
            return (List<ProcessLogItem>) _proxy.FakeInvoke("GetLogItems", installId);
        }

        public void AddLogItem(string installId, ProcessLogItem logItem)
        {
            _proxy.FakeInvoke("AddLogItem", installId, logItem);
        }

        public void RemoveLogItem(string installId, ProcessLogItem logItem)
        {
            _proxy.FakeInvoke("RemoveLogItem", installId, logItem);
        }

        public void RemoveLogItems(string installId, List<ProcessLogItem> logItems)
        {
            _proxy.FakeInvoke("RemoveLogItems", installId, logItems);
        }

        public void RemoveLogItemsForPath(string path, bool removeUserItems = false)
        {
            // removeUserItems is always passed on, so the proxy receives the default false as a
            // second argument.
            _proxy.FakeInvoke("RemoveLogItemsForPath", path, removeUserItems);
        }

        public void ReplaceLogItem(ProcessLogItem oldLogItem, ProcessLogItem newLogItem)
        {
            _proxy.FakeInvoke("ReplaceLogItem", oldLogItem, newLogItem);
        }

        public bool LogItemsExists(string installId)
        {
            // Unboxing to bool throws if the proxy returns null or a value that is not a bool.
            return (bool) _proxy.FakeInvoke("LogItemsExists", installId);
        }

        public bool CheckLogItem(string installId, string path)
        {
            return (bool) _proxy.FakeInvoke("CheckLogItem", installId, path);
        }

        public bool CheckCriticalLogItem(string path)
        {
            return (bool)_proxy.FakeInvoke("CheckCriticalLogItem", path);
        }

        public void ResetLogItems(string installId)
        {
            _proxy.FakeInvoke("ResetLogItems", installId);
        }
    } 
}
