/*
 * Wraps a core ribbon by creating one RibbonTab per core tab, in the same order. The core ribbon
 * itself is held in a field marked LanronoNonSerialized.
 */
using System.Collections.Generic;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Ribbon
{
	[LanronoSerializable]
	public class Ribbon
	{
		[LanronoNonSerialized]
		private Core.View.Ribbon.Ribbon _ribbonBase;
		public Core.View.Ribbon.Ribbon RibbonBase { get => _ribbonBase; set => _ribbonBase = value; }

		public Ribbon(Core.View.Ribbon.Ribbon ribbonBase)
		{
			RibbonBase = ribbonBase;
			RibbonTabs = new List<RibbonTab>();
			var tabs = RibbonBase.RibbonTabs;
			foreach (var core in tabs)
			{
				RibbonTabs.Add(new RibbonTab(core));
			}
		}
		
		public List<RibbonTab> RibbonTabs { get; }
	}
}
