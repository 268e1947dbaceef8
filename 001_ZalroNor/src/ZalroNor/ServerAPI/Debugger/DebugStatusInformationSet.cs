using System.Collections.Generic;
using ZalroNor.Debugger;

namespace ZalroNor.ServerAPI.Debugger
{
    /// <summary>
    /// Spezielle Klasse um alle angeforderten Debug Informationen an
    /// den Client zu senden.
    /// </summary>
    [System.Serializable]
    public class DebugStatusInformationSet
    {
        /// <summary>
        /// Parameterless constructor leaves the three collections at their empty initializers and
        /// every string null.
        /// </summary>
        public DebugStatusInformationSet()
        {
        }

        /// <summary>
        /// IsGlobalDebugging and DebuggerId are not set here; they keep false and null until
        /// assigned.
        /// </summary>
        public DebugStatusInformationSet(
            string installId,
            bool isDebugging, 
            bool isSendingDebugMessages,
            bool isSendingEnvInformation,
            bool isSendingWatchInformation,
            Dictionary<string, List<int>> breakPointcollection,
            List<TableWatch> listOfWatchedEntries,
            List<string> listOfWatchedBricks,
            string dmUserName
        )
        {
            this.InstallId = installId;
            this.IsDebugModusActive = isDebugging;
            this.IsSendingDebugMessages = isSendingDebugMessages;
            this.IsSendingEnvInformation = isSendingEnvInformation;
            this.IsSendingWatchInformation = isSendingWatchInformation;
            // The three collections are stored by reference, replacing the empty defaults, so a
            // null argument leaves the property null.
            this.BreakPointcollection = breakPointcollection;
            this.ListOfWatchedEntries = listOfWatchedEntries;
            this.ListOfWatchedBricks = listOfWatchedBricks;
            // dmUserName fills UserName, not DebuggerId, although both carry the same summary.
            this.UserName = dmUserName;
        }

        /// <summary>
        /// Welcher Rechner
        /// </summary>
        public string InstallId { get; set; }
        /// <summary>
        /// Ist das Debugging überhaupt aktiv?
        /// </summary>
        public bool IsDebugModusActive { get; set; }
        /// <summary>
        /// Werden Debug Nachrichten geschickt?
        /// </summary>
        public bool IsSendingDebugMessages { get; set; }
        /// <summary>
        /// Werden Environment Informationen geschickt?
        /// </summary>
        public bool IsSendingEnvInformation { get; set; }
        /// <summary>
        /// Watch-Informationen werden gesendet
        /// </summary>
        public bool IsSendingWatchInformation { get; set; }
        /// <summary>
        /// Globales Debugging auf dem Server?
        /// </summary>
        public bool IsGlobalDebugging { get; set; }
        /// <summary>
        /// Neue Breakpoints für den Client
        /// </summary>
        public Dictionary<string, List<int>> BreakPointcollection { get; set; } = new Dictionary<string, List<int>>();
        /// <summary>
        /// Liste der zu beachtenden Entries
        /// </summary>
        public List<TableWatch> ListOfWatchedEntries { get; set; } = new List<TableWatch>();
        /// <summary>
        /// Die restlichen zu beachtenden Bricks
        /// </summary>
        public List<string> ListOfWatchedBricks { get; set; } = new List<string>();
        /// <summary>
        /// Wer ist denn gerade im Debugger drin?
        /// </summary>
        public string DebuggerId { get; set; }

        /// <summary>
        /// Wer ist denn gerade im Debugger drin?
        /// </summary>
        public string UserName { get; set; }
    }
}
