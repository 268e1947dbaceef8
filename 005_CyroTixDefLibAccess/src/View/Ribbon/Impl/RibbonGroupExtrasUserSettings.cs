/*
 * Ribbon group wrapper for the extras user settings group. The constructor throws
 * InvalidCastException unless the core group is a RibbonGroupExtrasUserSettings, and Clone wraps
 * the same core group again.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[LanronoSerializable]
	[RibbonGroup(
		WpfRibbonType = "CyroTix.UI.RibbonMenu.MainAppExtrasUserSettings, cyrotix.wpf.ui",
		WebRibbonType = "RibbonUserSettingsControl"
	)]
	public class RibbonGroupExtrasUserSettings : RibbonGroup
	{
		public RibbonGroupExtrasUserSettings(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupExtrasUserSettings))
			{
				throw new InvalidCastException();
			}
		}

		public override RibbonGroup Clone()
		{
			return new RibbonGroupExtrasUserSettings(RibbonGroupBase);
		}
	}
}
