namespace CyroTix.Server.Network.Lib.RemoteTable
{
    /// <summary>
    /// Call table of the apis the server may call on a client (app communication).
    /// </summary>
    public interface IClientRemoteCallTable : IRemoteCallTable
    {
    }
}
