using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Attributes;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// The Api is the Whole Appstack Api, which contains Functions that are only allowed to be called by the Appstack Client.
    /// </summary>
    public interface IAppStackApi
    {
        /// <summary>
        /// This function empties the TaskCache of the CyroTix Server. 
        /// If a given task is still running, it's not canceled. Instead, when it finishes executing, it will result in an Exception.
        /// Warning!!! This method needs to be performed when a CyroTix.Server is being reset, otherwise the clients will be invalid.
        /// </summary>      
        void RefreshScriptCache(string installId);
    }
}
