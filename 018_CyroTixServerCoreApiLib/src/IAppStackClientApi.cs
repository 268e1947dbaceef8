using System;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Server.CoreApi.Lib
{
	/// <summary>
	/// The Api is the Whole CyroTix Site Api, which contains Functions that are only allowed to be called by the Appstack Client.
	/// </summary>
	/// <remarks>
	/// Does NOT have a cachelevel. Method itself might change.
	/// </remarks>
	public interface IAppStackClientApi
    {
        /// <summary>
        /// This function empties the TaskCache of the CyroTix Server. 
        /// If a given task is still running, it's not canceled. Instead, when it finishes executing, it will result in an Exception.
        /// Warning!!! This method needs to be performed when a CyroTix.Server is being reset, otherwise the clients will be invalid.
        /// </summary>
        /// <remarks>
        /// Calls <see cref="IAppStackApi.RefreshScriptCache" /> and <see cref="ICoreApi.EmptyCache" />.
        /// Needed so Appstack can enforce script cache refresh when the underlying server may not change its version
        /// (e.g. when working in snapshots)
        /// </remarks>
        void RefreshScriptCache(string installId);

        /// <summary>
        /// Empties all server caches using CacheType.All. Use with caution!
        /// </summary>
        void EmptyCache(BrickFunctionTypes type = BrickFunctionTypes.All);

        /// <summary>
        /// <para>
        /// Empties the SVO server cache for given database. Use with caution!
        /// </para>
        /// <para>
        /// Can be used to deliberately reload the SVO cache from the database.
        /// </para>
        /// </summary>
        void ClearSvoCache();
    }
}
