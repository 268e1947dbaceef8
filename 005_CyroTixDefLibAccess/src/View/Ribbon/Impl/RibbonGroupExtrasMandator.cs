/*
 * Ribbon group wrapper whose core counterpart is named RibbonGroupMandator, not
 * RibbonGroupExtrasMandator. The constructor throws InvalidCastException for any other core type,
 * and Clone wraps the same core group again.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[RibbonGroup(
		WpfRibbonType = "CyroTix.UI.RibbonMenu.MainAppExtrasSettings, cyrotix.wpf.ui",
		WebRibbonType = "RibbonMandatorControl"
	)]
	[LanronoSerializable]
	public class RibbonGroupExtrasMandator : RibbonGroup
	{
		public RibbonGroupExtrasMandator(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupMandator))
			{
				throw new InvalidCastException();
			}
		}

		public override RibbonGroup Clone()
		{
			return new RibbonGroupExtrasMandator(RibbonGroupBase);
		}
	}
}
