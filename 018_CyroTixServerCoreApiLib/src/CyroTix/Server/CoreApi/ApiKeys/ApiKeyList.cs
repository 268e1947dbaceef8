using System;
using System.Collections.Generic;

namespace CyroTix.Server.CoreApi.ApiKeys
{
    /// <summary>
    /// The API keys kept in the server file (read and written by the admin api and the server settings).
    /// </summary>
    [Serializable]
    public class ApiKeyList : List<string>
    {
    }
}
