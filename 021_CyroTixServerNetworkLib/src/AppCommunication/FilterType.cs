/*
 * The two kinds of matching a Filter can declare through FilterType.
 */
namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public enum FilterType
    {
        WildCard,
        ValueMatch
    }
}
