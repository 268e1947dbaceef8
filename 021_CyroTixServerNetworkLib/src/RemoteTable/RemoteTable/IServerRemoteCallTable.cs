namespace CyroTix.Server.Network.Lib.RemoteTable.RemoteTable
{
    /// <summary>
    /// Call table of the apis a client may call on the server (resolved via unity by the proxies and the dispatcher).
    /// </summary>
    public interface IServerRemoteCallTable : IRemoteCallTable
    {
    }
}
