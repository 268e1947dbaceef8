/*
 * Ribbon group wrapper for the catalog group, whose attribute names its WPF type and web control.
 * The constructor throws InvalidCastException unless the core group is a RibbonGroupCatalogs.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[RibbonGroup(
		WpfRibbonType = "CyroTix.UI.RibbonMenu.MainAppKatalogGroup, cyrotix.wpf.ui",
		WebRibbonType = "RibbonCatalogUserControl"
	)]
	[LanronoSerializable]
	public class RibbonGroupCatalogs : RibbonGroup
	{
		public RibbonGroupCatalogs(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupCatalogs))
			{
				throw new InvalidCastException();
			}
		}

		public override RibbonGroup Clone()
		{
			return new RibbonGroupCatalogs(RibbonGroupBase);
		}
	}
}
