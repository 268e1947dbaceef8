/*
 * Callback that returns the DefView for a def world name and a table number.
 */
namespace CyroTix.DefLib.Core.View
{
    public delegate DefView RequestDefView(string defWorldName, int tableNo);
}
