/*
 * Ribbon group wrapper for the extras design group. The constructor throws InvalidCastException
 * unless the core group is a RibbonGroupExtrasDesign, and Clone wraps the same core group again.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[LanronoSerializable]
	[RibbonGroup(
		WpfRibbonType = "CyroTix.UI.RibbonMenu.MainAppExtrasDesignGroup, cyrotix.wpf.ui",
		WebRibbonType = "RibbonDesignUserControl"
	)]
	public class RibbonGroupExtrasDesign : RibbonGroup
	{
		public RibbonGroupExtrasDesign(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupExtrasDesign))
			{
				throw new InvalidCastException();
			}
		}

		public override RibbonGroup Clone()
		{
			return new RibbonGroupExtrasDesign(RibbonGroupBase);
		}
	}
}
