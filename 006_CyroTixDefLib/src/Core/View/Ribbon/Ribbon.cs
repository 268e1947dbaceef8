using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View.Ribbon
{
	/// <summary>
	/// Stored ribbon of a definition world: its tabs in display order and the hash over them.
	/// </summary>
	[LanronoSerializable]
	public class Ribbon
	{
		public Ribbon()
		{
			RibbonTabs = new List<RibbonTab>();
		}

		public List<RibbonTab> RibbonTabs { get; set; }

		[DefaultValue((string) null)]
		public string Hash { get; set; }
	}
}
