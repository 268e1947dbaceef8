using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View.Ribbon.Impl
{
	/// <summary>
	/// Group for one object table.
	/// </summary>
	[LanronoSerializable]
	public class RibbonGroupObject : RibbonGroup
	{
		public RibbonGroupObject()
		{
			IsVisible = true;
		}

		[XmlAttribute]
		public int TableNo { get; set; }

		[XmlAttribute]
		[DefaultValue(true)]
		public bool IsVisible { get; set; }
	}

	/// <summary>Group listing the catalogs.</summary>
	[LanronoSerializable]
	public class RibbonGroupCatalogs : RibbonGroup
	{
	}

	/// <summary>Extras group for rights.</summary>
	[LanronoSerializable]
	public class RibbonGroupExtrasRights : RibbonGroup
	{
	}

	/// <summary>Extras group for the design.</summary>
	[LanronoSerializable]
	public class RibbonGroupExtrasDesign : RibbonGroup
	{
	}

	/// <summary>Extras group for mandators.</summary>
	[LanronoSerializable]
	public class RibbonGroupMandator : RibbonGroup
	{
	}

	/// <summary>Extras group for data.</summary>
	[LanronoSerializable]
	public class RibbonGroupExtrasData : RibbonGroup
	{
	}

	/// <summary>Group with user-defined buttons.</summary>
	[LanronoSerializable]
	public class RibbonGroupCustom : RibbonGroup
	{
	}

	/// <summary>Extras group for user settings.</summary>
	[LanronoSerializable]
	public class RibbonGroupExtrasUserSettings : RibbonGroup
	{
	}
}
