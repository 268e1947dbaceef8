/*
 * Declares session payload storage: objects set and read by string key, removed singly or by key
 * prefix, or cleared all at once.
 */
using CyroTix.Server.Network.Lib.Attributes;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Diese Interface beinhaltet alle API-Methoden zur Session-Verwaltung
    /// </summary>
    public interface ISessionApi
    {
        #region ************************Session*************************
        void ClearPayloads();

        void ClearSessionPayloadsWithPrefix(string prefix);

        void SetSessionPayload(string key, object value);

        object GetSessionPayload(string key);

        void RemoveSessionPayload(string key);
        #endregion
    }
}
