/*
 * Ribbon group wrapper for the extras rights group, the only group here whose attribute also sets
 * GlobalRight. The constructor throws InvalidCastException unless the core group is a
 * RibbonGroupExtrasRights.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[RibbonGroup(
		GlobalRight = "UseRightManagement",
		WpfRibbonType = "CyroTix.UI.RibbonMenu.MainAppExtrasRightsGroup, cyrotix.wpf.ui",
		WebRibbonType = "RibbonRightsControl"
	)]
	[LanronoSerializable]
	public class RibbonGroupExtrasRights : RibbonGroup
	{
		public RibbonGroupExtrasRights(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupExtrasRights))
			{
				throw new InvalidCastException();
			}
		}

		public override RibbonGroup Clone()
		{
			return new RibbonGroupExtrasRights(RibbonGroupBase);
		}
	}
}
