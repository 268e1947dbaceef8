/*
 * Ribbon group wrapper for an object group that also carries a table number and a visibility flag.
 * It throws InvalidCastException unless the core group is a RibbonGroupObject.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon.Impl
{
	[LanronoSerializable]
	[RibbonGroup(
		WpfRibbonType = "CyroTix.UI.RibbonMenu.ObjectGroup, cyrotix.wpf.ui",
		WebRibbonType = "RibbonObjectUserControl"
	)]
	public class RibbonGroupObject : RibbonGroup
	{
		public RibbonGroupObject(Core.View.Ribbon.RibbonGroup ribbonGroupBase) : base(ribbonGroupBase)
		{
			if (!(ribbonGroupBase is Core.View.Ribbon.Impl.RibbonGroupObject))
			{
				throw new InvalidCastException();
			}

			// Both values are copied once here, so later changes on the core group are not seen
			// through this wrapper.
			TableNo = ((Core.View.Ribbon.Impl.RibbonGroupObject)RibbonGroupBase).TableNo;
			IsVisible = ((Core.View.Ribbon.Impl.RibbonGroupObject)RibbonGroupBase).IsVisible;
		}
		
		public int TableNo { get; }
		
		public bool IsVisible { get; }

		public override RibbonGroup Clone()
		{
			return new RibbonGroupObject(RibbonGroupBase);
		}
	}
}
