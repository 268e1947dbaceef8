using System.Xml.Serialization;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View.Ribbon
{
	/// <summary>
	/// Stored size of a ribbon group at one priority.
	/// </summary>
	[LanronoSerializable]
	public class Variant
	{
		[XmlAttribute]
		public int Priority { get; set; }

		[XmlAttribute]
		public VariantSizes Size { get; set; }
	}
}
