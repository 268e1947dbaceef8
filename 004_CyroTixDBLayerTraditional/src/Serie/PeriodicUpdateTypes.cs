/*
 * Lists three periodic update kinds: single, series and counter.
 */
namespace CyroTix.DBLayer.Traditional.Serie
{
    public enum PeriodicUpdateTypes
    {
        Single,
        Serie,
        Counter
    }
}
