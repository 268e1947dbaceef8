/*
 * Implements IUiRecordingApi through IProxy.FakeInvoke. Recordings are loaded, saved, deleted,
 * listed and checked by package id and recording name, and each result is cast to the declared
 * type.
 */
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib
{
    public class UiRecordingApiMockUp : IUiRecordingApi
    {
        private IProxy _proxy;
        public UiRecordingApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }
        public string[] LoadUiRecording(int packageId, string recordingName)
        {
            // The result comes back as a string array.
            return (string[])_proxy.FakeInvoke("LoadUiRecording",packageId, recordingName);
        }

        public bool SaveUiRecording(int packageId, string recordingName, string content)
        {
            // The bool-returning members unbox the result, so a null answer from the proxy throws.
            return (bool)_proxy.FakeInvoke("SaveUiRecording",packageId, recordingName, content);
        }

        public bool DeleteUiRecording(int packageId, string recordingName)
        {
            return (bool)_proxy.FakeInvoke("DeleteUiRecording",packageId, recordingName);
        }

        public IList<string> GetUiRecordList(int package)
        {
            // The single argument is named package rather than packageId; the cast accepts any
            // IList<string> implementation.
            return (IList<string>)_proxy.FakeInvoke("GetUiRecordList",package);
        }

        public bool ExistsUiRecording(int packageId, string recordingName)
        {
            return (bool)_proxy.FakeInvoke("ExistsUiRecording",packageId, recordingName);
        }

        
    }
}
