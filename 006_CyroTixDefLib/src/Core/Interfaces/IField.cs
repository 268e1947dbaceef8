/*
 * Minimal read-only access to a field id.
 */
namespace CyroTix.DefLib.Core.Interfaces
{
    public interface IField
    {
        int FId { get; }
    }
}
