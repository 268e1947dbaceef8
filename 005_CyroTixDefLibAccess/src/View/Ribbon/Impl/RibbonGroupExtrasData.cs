/*
 * Ribbon group wrapper for the extras data group. The constructor throws InvalidCastException
 * unless the core group is a RibbonGroupExtrasData, and Clone wraps the same core group again.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[LanronoSerializable]
	[RibbonGroup(
		WpfRibbonType = "CyroTix.UI.RibbonMenu.MainAppExtrasData, cyrotix.wpf.ui",
		WebRibbonType = "RibbonExtrasUserControl"
	)]
	public class RibbonGroupExtrasData : RibbonGroup
	{
		public RibbonGroupExtrasData(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupExtrasData))
			{
				throw new InvalidCastException();
			}
		}

		public override RibbonGroup Clone()
		{
			return new RibbonGroupExtrasData(RibbonGroupBase);
		}
	}
}
