/*
 * Immutable base for items placed in a CAD view. Subclasses pass position, size, a bright and a
 * dark colour and the view range to the protected constructor, and every property is get-only
 * afterwards.
 */
using CyroTix.Framework.Colors;

namespace CyroTix.DefLib.Access.View.Impl
{
	public abstract class CadItem
	{
		public double X { get; }
		public double Y { get; }
		public double Width { get; }
		public double Height { get; }

		public CadViewRange CadViewRange { get; }

		protected CadItem(double x, double y, double width, double height, ColorWrapper bright, ColorWrapper dark, CadViewRange cadViewRange)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
			CadViewRange = cadViewRange;
			Bright = bright;
			Dark = dark;
		}

		public ColorWrapper Bright { get; }
		public ColorWrapper Dark { get; }
	}
}
