/*
 * Ribbon group wrapper for custom groups, sharing its web control name with RibbonGroupObject. It
 * accepts a null core group, which leaves Name, Shortcut and Icon unset. Any core type other than
 * RibbonGroupCustom throws InvalidCastException.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[RibbonGroup(
		WpfRibbonType = "CyroTix.UI.RibbonMenu.CustomGroup, cyrotix.wpf.ui",
		WebRibbonType = "RibbonObjectUserControl"
	)]
	[LanronoSerializable]
	public class RibbonGroupCustom : RibbonGroup
	{
		public RibbonGroupCustom(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (ribbonGroupBase == null)
			{
				return;
			}

			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupCustom))
			{
				throw new InvalidCastException();
			}
		}

		public override RibbonGroup Clone()
		{
			return new RibbonGroupCustom(RibbonGroupBase);
		}
	}
}
