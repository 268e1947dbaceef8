using System.Collections.Generic;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Recordings are addressed by package id and recording name.
    /// </summary>
    public interface IUiRecordingApi
    {
        /// <summary>
        /// Loads a ui recording for a named recording of a specific framework package
        /// </summary>
        string[] LoadUiRecording(int packageId, string recordingName);

        /// <summary>
        /// Save and delete report their result as a bool.
        /// </summary>
        bool SaveUiRecording(int packageId, string recordingName, string content);

        bool DeleteUiRecording(int packageId, string recordingName);

        /// <summary>
        /// Takes only a package id and lists its recordings.
        /// </summary>
        IList<string> GetUiRecordList(int package);

        bool ExistsUiRecording(int packageId, string recordingName);
    }
}
