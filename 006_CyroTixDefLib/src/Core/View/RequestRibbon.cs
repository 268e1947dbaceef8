/*
 * Callback that returns the Ribbon for a def world name.
 */
namespace CyroTix.DefLib.Core.View
{
    public delegate Ribbon.Ribbon RequestRibbon(string defWorldName);
}
