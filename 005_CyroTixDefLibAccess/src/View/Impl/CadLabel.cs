/*
 * Places a fixed multi-language text on a CAD view range, with the position, offsets, font size
 * and bright and dark colours that other text items have.
 */
using System.Diagnostics;

namespace CyroTix.DefLib.Access.View.Impl
{
    [DebuggerDisplay("Label: {X}/{Y} - {Width}/{Height}: {Text}")]
    public class CadLabel : CadTextItem
    {
        public MultiLang.MultiLangString Text { get; }

        public CadLabel(
            double x, double y, double width, double height, double xoff, double yoff, double fontSize, 
            Framework.Colors.ColorWrapper bright, Framework.Colors.ColorWrapper dark, CadViewRange cadViewRange,
            MultiLang.MultiLangString text)
            : base(x, y, width, height, xoff, yoff, fontSize, bright, dark, cadViewRange)
        {
            Text = text;
        }

        /// <summary>
        /// Always left-aligned; no constructor argument changes this.
        /// </summary>
        public override Common.Enum.HorizontalAlignment HorizontalAlignment => Common.Enum.HorizontalAlignment.Left;
    }
}
