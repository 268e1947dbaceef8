/*
 * Direction of a type mapping: RemoteToLocal (0) or LocalToRemote (1).
 */
namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
    public enum TypeMappingDirection
    {
        RemoteToLocal,
        LocalToRemote
    }
}
