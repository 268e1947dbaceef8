/*
 * Shows the value of one database field on a CAD view range, laid out like the other text items.
 */
using System.Diagnostics;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Colors;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.View.Impl
{
    [DebuggerDisplay("Value: {X}/{Y} - {Width}/{Height}: {Field.FId}")]
    public class CadValue : CadTextItem
    {
        public Field Field { get; }

        public CadValue(double x, double y, double width, double height, double xoff, double yoff, double fontSize, ColorWrapper bright,
            ColorWrapper dark, CadViewRange cadViewRange, Field field) : base(x, y, width, height, xoff, yoff, fontSize, bright, dark, cadViewRange)
        {
            Field = field;
            // The getter-only property is set once here, so an instance stays left-aligned for its
            // whole life.
            HorizontalAlignment = HorizontalAlignment.Left;
        }

        public override HorizontalAlignment HorizontalAlignment { get; }
    }
}
