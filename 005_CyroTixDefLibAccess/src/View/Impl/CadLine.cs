/*
 * Draws a line on a CAD view range from a box and two colours, and reads its boldness and
 * direction from the base line definition it wraps.
 */
using System.Diagnostics;
using CyroTix.Framework.Colors;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.View.Impl
{
    [DebuggerDisplay("Line: {X}/{Y} - {Width}/{Height}")]
    public class CadLine : CadItem
    {
        public Core.View.CadLine CadLinebase { get; }

        public CadLine(double x, double y, double width, double height, ColorWrapper bright, ColorWrapper dark,
            CadViewRange cadViewRange, Core.View.CadLine cadLinebase) :
            base(x, y, width, height, bright, dark, cadViewRange)
        {
            CadLinebase = cadLinebase;
        }

        public bool Bold => CadLinebase.Bold;
        /// <summary>
        /// False for every orientation other than Vertical.
        /// </summary>
        public bool IsVertical => CadLinebase.Orientation == CardLineOrientation.Vertical;
    }
}
