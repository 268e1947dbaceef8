/*
 * Base for CAD items that draw text. To the item's box and colours it adds a text offset inside
 * the box and a font size, and each subclass must say how its text is aligned.
 */
using CyroTix.Framework.Colors;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.View.Impl
{
    public abstract class CadTextItem : CadItem
    {
        public abstract HorizontalAlignment HorizontalAlignment { get; }

        public double Xoffset { get; }
        public double Yoffset { get; }
        public double FontSize { get; }

        protected CadTextItem(double x, double y, double width, double height, double xoff, double yoff, double fontSize, ColorWrapper bright,
            ColorWrapper dark, CadViewRange cadViewRange) : base(x, y, width, height, bright, dark, cadViewRange)
        {
            Xoffset = xoff;
            Yoffset = yoff;
            FontSize = fontSize;
        }
    }
}
