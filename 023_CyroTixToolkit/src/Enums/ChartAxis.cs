namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Axis of a chart a selection field is shown on (shown as "SelectionChartAxis" in bricks).
    /// No code of this program names a member: values are only stored and passed on as numbers.
    /// </summary>
    public enum ChartAxis
    {
    }
}
