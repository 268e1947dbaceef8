using System.Xml.Serialization;
using CyroTix.DefLib.Core.View.Ribbon.Impl;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View.Ribbon
{
	/// <summary>
	/// Stored ribbon group; the derived class names what the group shows.
	/// </summary>
	[LanronoSerializable]
	[XmlInclude(typeof(RibbonGroupObject))]
	[XmlInclude(typeof(RibbonGroupCatalogs))]
	[XmlInclude(typeof(RibbonGroupExtrasRights))]
	[XmlInclude(typeof(RibbonGroupExtrasDesign))]
	[XmlInclude(typeof(RibbonGroupMandator))]
	[XmlInclude(typeof(RibbonGroupExtrasData))]
	[XmlInclude(typeof(RibbonGroupCustom))]
	[XmlInclude(typeof(RibbonGroupExtrasUserSettings))]
	public abstract class RibbonGroup
	{
		/// <summary>
		/// A new derived group must also get an XmlInclude on this class, or the serializer cannot
		/// read or write it.
		/// </summary>
		public MultiLangString Name { get; set; }

		public MultiLangString Shortcut { get; set; }

		[XmlAttribute]
		public string Icon { get; set; }
	}
}
