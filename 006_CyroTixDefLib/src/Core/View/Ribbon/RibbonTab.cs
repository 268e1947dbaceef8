using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View.Ribbon
{
	/// <summary>
	/// One stored ribbon tab with its groups in display order.
	/// </summary>
	[LanronoSerializable]
	public class RibbonTab
	{
		public RibbonTab()
		{
			RibbonGroups = new List<RibbonGroup>();
		}

		public MultiLangString Name { get; set; }

		public MultiLangString Shortcut { get; set; }

		[XmlAttribute]
		[DefaultValue(false)]
		public bool IsCustomButtonTab { get; set; }

		public List<RibbonGroup> RibbonGroups { get; set; }
	}
}
