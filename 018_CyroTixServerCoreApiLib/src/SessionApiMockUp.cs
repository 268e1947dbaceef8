/*
 * Implements ISessionApi by forwarding each call, under the method's own name, to
 * IProxy.FakeInvoke. Session payloads are set, read, removed and cleared by string key through the
 * proxy.
 */
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib
{
    public class SessionApiMockUp : ISessionApi
    {
        private IProxy _proxy;
        public SessionApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }
        public void ClearPayloads()
        {
            // No parameters, so an explicit empty argument array is sent.
            _proxy.FakeInvoke("ClearPayloads",new object[0]);
        }

        public void ClearSessionPayloadsWithPrefix(string prefix)
        {
            _proxy.FakeInvoke("ClearSessionPayloadsWithPrefix",prefix);
        }

        public void SetSessionPayload(string key, object value)
        {
            _proxy.FakeInvoke("SetSessionPayload",key,value);
        }

        public object GetSessionPayload(string key)
        {
            // Returned without a cast, so the caller must cast the payload to whatever type it
            // stored.
            return _proxy.FakeInvoke("GetSessionPayload",key);
        }

        public void RemoveSessionPayload(string key)
        {
            _proxy.FakeInvoke("RemoveSessionPayload",key);
        }
        
        
    }
}
