/*
 * Exposes a view's ViewType; Enum here is the CyroTix.DefLib.Core.Enum namespace, not System.Enum.
 */
namespace CyroTix.DefLib.Core.Interfaces
{
    public interface IView
    {
        Enum.ViewType ViewType { get; }
    }
}
